/*
 * Displays an image scaled by a zoom factor in a user-drawn area with its own vertical and
 * horizontal scroll bars, and supports panning, drag-to-zoom selection and right-to-left layout.
 * Two ImageViewArea rectangles hold the shared state. viewArea is the visible region left after
 * the scroll bars. imageArea is the zoomed image's size and its offset from that region, negative
 * when scrolled and positive when centered. Changes to the image, zoom or control size run through
 * InitImageAreaSize, SetZoomFactorFit and UpdateScrollBars, which sizes the bars and calls
 * UpdateControls to lay them out and place the image before a repaint. Scroll value changes shift
 * imageArea by their difference from the last recorded value, and OnPaint maps imageArea back to a
 * source rectangle of image pixels.
 */
using Obnevio.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.IO;

namespace Obnevio.QuickFields.Processes.PDF.UI
{
    /// <summary>
    /// A control for viewing and interacting with images.
    /// </summary>
    public class ImageControl : RtlUserControl
    {
        #region Class Fields
        /// <summary>
        /// Keys for the cursors dictionary. Select is shown in select mode. NotMoving is shown in
        /// pan mode while idle, and Moving while the left button drags a pan.
        /// </summary>
        private enum ImageControlCursorKey { Default = 0, Select, Moving, NotMoving };

        /// <summary>
        /// The visible part of the control: the control size minus any visible scroll bars.
        /// UpdateControls sets its size and location, and its Resize event keeps right-to-left
        /// images anchored.
        /// </summary>
        private ImageViewArea viewArea;
        /// <summary>
        /// The zoomed image. Its Size is the image size times zoomFactor, and its Location is its
        /// offset from the view's top-left, negative by the scroll amount when scrolled.
        /// </summary>
        private ImageViewArea imageArea;
        private Dictionary<ImageControlCursorKey, Cursor> cursors = new Dictionary<ImageControlCursorKey, Cursor>();

        /// <summary>
        /// Last seen view width and scroll values. The Resize and ValueChanged handlers move
        /// imageArea by the difference from these instead of recomputing its position, so they are
        /// updated after every shift.
        /// </summary>
        private int previousViewAreaWidth;
        private int previousVScrollValue;
        private int previousHScrollValue;
        /// <summary>
        /// At 1.0 one image pixel is drawn per screen pixel. zoomFactorFit is the largest factor at
        /// which the whole image fits the control, and SetZoomFactorFit recomputes it.
        /// </summary>
        private double zoomFactor = 1.0;
        private double zoomFactorFit = 1.0;

        private bool centerImage;

        private Image image;

        /// <summary>
        /// Mouse position and scroll values captured when a pan starts. OnMouseMove offsets from
        /// these originals, not from the previous move, so the image keeps tracking the pointer.
        /// </summary>
        private Point panStartingLocation;
        private int panInitialHorzScrollValue;
        private int panInitialVertScrollValue;
        /// <summary>
        /// Offset between control coordinates and zoomed image coordinates. OnPaint computes it,
        /// and it is passed to paint and mouse-down subscribers so they can map points onto the
        /// image.
        /// </summary>
        private Point imageTopLeft;
        private ImageControlMode mode;
        private Point previousMouseMoveLocation = Point.Empty;
        /// <summary>
        /// The raw drag rectangle, anchored at the mouse-down point, whose width or height may be
        /// negative. actualDragZoomArea is its normalized, view-clipped form; OnPaint computes it
        /// and DoDragZoom consumes it.
        /// </summary>
        private Rectangle dragZoomArea;
        private Rectangle actualDragZoomArea;
        /// <summary>
        /// dragging is true from a select-mode mouse-down that no subscriber handled until the next
        /// left mouse-up. zooming suppresses painting while DoDragZoom changes the zoom and scroll
        /// values one after another.
        /// </summary>
        private bool dragging, zooming;
        /// <summary>
        /// Set at the end of the constructor. OnResize checks it because setting Width and Height
        /// in the constructor raises a resize before viewArea exists.
        /// </summary>
        private bool initialized;

        private IContainer components = null;
        private RtlPanel uxCorner;
        private VerticalScrollBar uxVScrollBar;
        private HorizontalScrollBar uxHScrollBar;
        #endregion

        #region Class Events
        /// <summary>
        /// Fires when the image has changed.
        /// </summary>
        public event EventHandler ImageChanged;

        /// <summary>
        /// Fires when the zoom factor has changed.
        /// </summary>
        public event EventHandler<ChangedEventArgs<double>> ZoomFactorChanged;

        /// <summary>
        /// Fires when the view area has painted.
        /// </summary>
        public event EventHandler<ImageControlPaintEventArgs> ImagePaint;

        /// <summary>
        /// Fires when the mouse button is pressed down in select mode.
        /// </summary>
        public event EventHandler<ImageControlMouseEventArgs> MouseDownSelectMode;

        /// <summary>
        /// Fires when the Ctrl+A was pressed.
        /// </summary>
        public event EventHandler<EventArgs> SelectAll;

        /// <summary>
        /// Fires when the mouse button is pressed down in pan mode.
        /// </summary>
        public event EventHandler<ImageControlMouseEventArgs> MouseDownPanMode;
        #endregion

        #region Class Properties
        // AllowDrop is not supported by default for controls that internally host other controls,
        // so allow these internal controls to receive drops.
        /// <summary>
        /// Gets or sets a value indicating whether the control can accept data that the user drags and drops onto it.
        /// </summary>
        public override bool AllowDrop
        {
            get => base.AllowDrop;
            set
            {
                base.AllowDrop = value;
                // The hosted scroll bars and corner panel always get AllowDrop set to true.
                // AttachEvents forwards their drag events to this control's own drag handling.
                this.uxVScrollBar.AllowDrop = true;
                this.uxHScrollBar.AllowDrop = true;
                this.uxCorner.AllowDrop = true;
            }
        }

        /// <summary>
        /// Gets or sets the image that is displayed on the control.
        /// </summary>
        public Image Image
        {
            get
            {
                return this.image;
            }

            set
            {
                // Assigning the same instance again does nothing. Assigning null still raises the
                // change, and OnImageChanged then substitutes a placeholder bitmap.
                if (!ReferenceEquals(this.image, value))
                {
                    this.image = value;
                    this.OnImageChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets the zoom factor of the image.
        /// </summary>
        [Browsable(false)]
        public double ZoomFactor
        {
            get => this.zoomFactor;
            set
            {
                // Any differing value is taken as given. OnZoomFactorChenged then rebuilds
                // imageArea and the scroll bars from it.
                if (this.zoomFactor != value)
                {
                    double oldZoomFactor = this.zoomFactor;
                    this.zoomFactor = value;
                    this.OnZoomFactorChenged(new ChangedEventArgs<double>(oldZoomFactor, zoomFactor));
                }
            }
        }

        /// <summary>
        /// Gets the zoom factor of the image required to view the entire image.
        /// </summary>
        [Browsable(false)]
        public double ZoomFactorFit
        {
            get => this.zoomFactorFit;
        }

        /// <summary>
        /// Gets or sets whether the image will be centered on the control.
        /// </summary>
        public bool CenterImage
        {
            [DebuggerStepThrough]
            get
            {
                return this.centerImage;
            }
            [DebuggerStepThrough]
            set
            {
                // This only repaints. A centered position is applied when UpdateControls next
                // runs, such as after a resize or a zoom change.
                if (this.centerImage != value)
                {
                    this.centerImage = value;
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// Gets the current mode the control is in.
        /// The mode can be set using the SetControlMode method.
        /// </summary>
        public ImageControlMode ControlMode
        {
            get => this.mode;
        }

        /// <summary>
        /// Gets the maximum valid scroll value for the vertical scroll bar.
        /// </summary>
        protected int VScrollMax
        {
            get
            {
                // Highest Value that still shows a full page. For example, Maximum 999 with
                // LargeChange 300 gives 700.
                return this.uxVScrollBar.Maximum - this.uxVScrollBar.LargeChange + 1;
            }
        }

        /// <summary>
        /// Gets the maximum valid scroll value for the horizontal scroll bar.
        /// </summary>
        protected int HScrollMax
        {
            get
            {
                return this.uxHScrollBar.Maximum - this.uxHScrollBar.LargeChange + 1;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructs ImageControl.
        /// </summary>
        public ImageControl()
        {
            // Must run first, because it creates the scroll bars and corner panel that the lines
            // below read.
            this.InitializeComponent();

            this.Width = 180;
            this.Height = 160;

            // The control draws everything itself in OnPaint, double-buffered so scrolling and
            // panning do not flicker.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer, true);


            // The view starts out covering the whole control, and the image area stays empty until
            // an image is set.
            this.viewArea = new ImageViewArea(0, 0, this.Width, this.Height);
            this.imageArea = new ImageViewArea(0, 0, 0, 0);

            // Seeding the previous values lets the first Resize or ValueChanged compute its delta
            // from the current state.
            this.previousViewAreaWidth = this.viewArea.Width;
            this.previousVScrollValue = this.uxVScrollBar.Value;
            this.previousHScrollValue = this.uxHScrollBar.Value;

            this.InitControlCursors();
            this.Cursor = this.cursors[ImageControlCursorKey.Default];

            // Subscribed only after the areas and bars exist. DetachEvents undoes this during
            // Dispose.
            this.AttachEvents();

            this.initialized = true;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Sets the mode the control will be in.
        /// </summary>
        public void SetControlMode(ImageControlMode mode)
        {
            this.mode = mode;

            // Each mode shows its idle cursor. Pan mode switches to the Moving cursor only while
            // the left button is down.
            switch (this.mode)
            {
                case ImageControlMode.PanMode:
                    this.Cursor = this.cursors[ImageControlCursorKey.NotMoving];
                    break;
                case ImageControlMode.SelectMode:
                    this.Cursor = this.cursors[ImageControlCursorKey.Select];
                    break;
                default:
                    this.Cursor = this.cursors[ImageControlCursorKey.Default];
                    break;
            }
        }
        #endregion

        #region Protected Methods
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // Skipped during construction. Afterwards the view takes the full control size, the
            // fit factor is recomputed, and UpdateScrollBars shrinks the view again for any bars
            // still needed.
            if (this.initialized)
            {
                this.viewArea.Size = new Size(this.Width, this.Height);

                this.SetZoomFactorFit();
                this.UpdateScrollBars();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (this.Image != null)
            {
                // Nothing is drawn while DoDragZoom is partway through its update, so half-updated
                // zoom and scroll values never reach the screen.
                if (!zooming)
                {
                    int x = 0;
                    int y = 0;
                    int width;
                    int height;

                    // Source origin in image pixels: a negative offset is the scrolled distance in
                    // zoomed pixels, which is divided by the zoom and rounded. For example, an
                    // offset of -300 at zoom 2 starts at image pixel 150.
                    if (this.imageArea.Location.X < 0)
                        x = (int)((-1 * this.imageArea.Location.X) / this.zoomFactor + 0.5);

                    if (this.imageArea.Location.Y < 0)
                        y = (int)((-1 * this.imageArea.Location.Y) / this.zoomFactor + 0.5);

                    // The destination extent is the smaller of the zoomed image and the view.
                    // Dividing it by the zoom gives the matching source extent, so a 400-pixel
                    // view at zoom 2 reads 200 image pixels.
                    width = this.imageArea.Width < this.viewArea.Width ? this.imageArea.Width : this.viewArea.Width;

                    height = this.imageArea.Height < this.viewArea.Height ? this.imageArea.Height : this.viewArea.Height;

                    width = (int)(width / this.zoomFactor + 0.5);

                    height = (int)(height / this.zoomFactor + 0.5);

                    Rectangle srcRect = new Rectangle(x, y, width, height);

                    // Drawing starts at the image's own offset only when that dimension is smaller
                    // than the view and CenterImage is on. Otherwise it starts at the view's left
                    // or top edge.
                    int viewX = this.imageArea.Width < this.viewArea.Width ? (this.CenterImage ? this.imageArea.Location.X : 0) : 0;
                    int viewY = this.imageArea.Height < this.viewArea.Height ? (this.CenterImage ? this.imageArea.Location.Y : 0) : 0;

                    int viewWidth = this.imageArea.Width < this.viewArea.Width ? this.imageArea.Width : this.viewArea.Width;
                    int viewHeight = this.imageArea.Height < this.viewArea.Height ? this.imageArea.Height : this.viewArea.Height;

                    Rectangle viewRect = new Rectangle(viewX, viewY, viewWidth, viewHeight);

                    // DrawImage scales srcRect onto viewRect, and that scaling is what applies the
                    // zoom.
                    e.Graphics.DrawImage(this.Image, viewRect, srcRect, GraphicsUnit.Pixel);

                    // imageTopLeft is the scrolled distance minus the drawing offset, so adding it
                    // to a control point gives zoomed image coordinates. With the image centered
                    // at 50, it is -50.
                    this.imageTopLeft.X = this.imageArea.Location.X < 0 ? (int)(-1 * this.imageArea.Location.X + 0.5) : 0;
                    this.imageTopLeft.Y = this.imageArea.Location.Y < 0 ? (int)(-1 * this.imageArea.Location.Y + 0.5) : 0;

                    this.imageTopLeft.X -= viewX;
                    this.imageTopLeft.Y -= viewY;

                    if (this.ImagePaint != null)
                        this.ImagePaint(this, new ImageControlPaintEventArgs(e.Graphics, this.imageTopLeft));

                    // The dashed rectangle is clipped to the drawn image. DoDragZoom later uses
                    // this clipped result, not the raw drag.
                    if (this.dragging)
                    {
                        this.actualDragZoomArea = this.MakeCorrectRectangle(this.dragZoomArea, viewRect);

                        using (Pen pen = new Pen(Color.Black, 1f))
                        {
                            pen.DashStyle = DashStyle.Dash;
                            e.Graphics.DrawRectangle(pen, this.actualDragZoomArea);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Normalizes a rectangle with negative width or height, then clips it to maxRect. For
        /// example, X 50 with width -20 becomes X 30 with width 20, and clipping against a right
        /// edge of 40 then leaves width 10.
        /// </summary>
        private Rectangle MakeCorrectRectangle(Rectangle oldRect, Rectangle maxRect)
        {
            Rectangle newRect = new Rectangle();

            newRect.X = oldRect.Width > 0 ? oldRect.Left : oldRect.Right;
            newRect.Y = oldRect.Height > 0 ? oldRect.Top : oldRect.Bottom;
            newRect.Height = Math.Abs(oldRect.Height);
            newRect.Width = Math.Abs(oldRect.Width);

            // Clipping the left edge keeps the right edge fixed: the width is taken from the old
            // right edge before X moves to the boundary.
            if (newRect.Left < maxRect.Left)
            {
                newRect.Width = newRect.Right - maxRect.Left;
                newRect.X = maxRect.Left;
            }

            if (newRect.Right > maxRect.Right)
            {
                newRect.Width = maxRect.Right - newRect.Left;
            }

            if (newRect.Top < maxRect.Top)
            {
                newRect.Height = newRect.Bottom - maxRect.Top;
                newRect.Y = maxRect.Top;
            }

            if (newRect.Bottom > maxRect.Bottom)
            {
                newRect.Height = maxRect.Bottom - newRect.Top;
            }

            return newRect;
        }

        /// <summary>
        /// DetachEvents runs whether or not disposing is true, and it checks each field for null
        /// itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            this.DetachEvents();

            base.Dispose(disposing);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// viewArea.Resize keeps right-to-left images anchored, the ValueChanged handlers move the
        /// image, and the drag handlers pass drags over the child controls to this control.
        /// </summary>
        private void AttachEvents()
        {
            this.viewArea.Resize += this.ViewArea_Resize;
            this.uxVScrollBar.DragOver += this.Control_DragOver;
            this.uxVScrollBar.QueryContinueDrag += this.Control_QueryContinueDrag;
            this.uxVScrollBar.ValueChanged += this.VScrollBar_ValueChanged;
            this.uxHScrollBar.DragOver += this.Control_DragOver;
            this.uxHScrollBar.QueryContinueDrag += this.Control_QueryContinueDrag;
            this.uxHScrollBar.ValueChanged += this.HScrollBar_ValueChanged;
            this.uxCorner.DragOver += this.Control_DragOver;
        }

        private void DetachEvents()
        {
            if (this.viewArea != null)
            {
                this.viewArea.Resize -= this.ViewArea_Resize;
            }

            if (this.uxVScrollBar != null)
            {
                this.uxVScrollBar.DragOver -= this.Control_DragOver;
                this.uxVScrollBar.QueryContinueDrag -= this.Control_QueryContinueDrag;
                this.uxVScrollBar.ValueChanged -= this.VScrollBar_ValueChanged;
            }

            if (this.uxHScrollBar != null)
            {
                this.uxHScrollBar.DragOver -= this.Control_DragOver;
                this.uxHScrollBar.QueryContinueDrag -= this.Control_QueryContinueDrag;
                this.uxHScrollBar.ValueChanged -= this.HScrollBar_ValueChanged;
            }

            if (this.uxCorner != null)
            {
                this.uxCorner.DragOver -= this.Control_DragOver;
            }
        }

        /// <summary>
        /// Raises this control's own DragOver for a drag over a child, so subscribers of this
        /// control see it too.
        /// </summary>
        private void Control_DragOver(object sender, DragEventArgs e)
        {
            this.OnDragOver(e);
        }

        private void Control_DragDrop(object sender, DragEventArgs e)
        {
            this.OnDragDrop(e);
        }

        private void Control_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            this.OnQueryContinueDrag(e);
        }

        /// <summary>
        /// Fires when the image has changed.
        /// </summary>
        protected virtual void OnImageChanged(EventArgs e)
        {
            // A null image is replaced with the imageNull resource. After any assignment Image is
            // therefore non-null, and the null checks elsewhere matter only before the first one.
            if (this.image == null)
            {
                this.image = Resources.imageNull.ToBitmap();
            }

            // The area size uses the current zoom, which is kept across image changes; the fit
            // factor is only recomputed, not applied. Subscribers are notified before the bars and
            // layout update.
            this.InitImageAreaSize();
            this.SetZoomFactorFit();

            if (this.ImageChanged != null)
                this.ImageChanged(this, e);

            this.UpdateScrollBars();
        }

        // only invoked when the zoom factor is changed not when the image has changed
        /// <summary>
        /// Fires when the zoom factor has changed.
        /// </summary>
        protected virtual void OnZoomFactorChenged(ChangedEventArgs<double> e)
        {
            // The fit factor is not recomputed here because it depends only on the image and the
            // control size.
            this.InitImageAreaSize();

            if (this.ZoomFactorChanged != null)
                this.ZoomFactorChanged(this, e);

            this.UpdateScrollBars();
        }

        /// <summary>
        /// Fires when the RightToLeft property value has changed.
        /// </summary>
        protected override void OnRightToLeftChanged(EventArgs e)
        {
            base.OnRightToLeftChanged(e);

            this.UpdateControls();

            // In right-to-left layout the horizontal value counts from the image's right edge. A
            // 1000-pixel image in a 400-pixel view at value 0 therefore sits at X -600, with its
            // right edge at the view's right side.
            if (this.Image != null && this.RightToLeft == RightToLeft.Yes)
                this.imageArea.Location = new Point(this.viewArea.Width - this.imageArea.Width + this.uxHScrollBar.Value, -1 * this.uxVScrollBar.Value);
            else
                this.imageArea.Location = new Point(-1 * this.uxHScrollBar.Value, -1 * this.uxVScrollBar.Value);
        }

        /// <summary>
        /// Fires when the Visible property value has changed.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            // Showing or hiding the control re-runs the scroll bar sizing and layout.
            this.UpdateScrollBars();
        }

        /// <summary>
        /// Fires when the mouse button is pressed down in one of the modes.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // The mode handler runs only when an image is set. The base handler always runs, so
            // MouseDown subscribers are notified in every mode.
            if (this.Image != null)
            {
                switch (this.mode)
                {
                    case ImageControlMode.None:
                        //do nothing
                        break;
                    case ImageControlMode.PanMode:
                        this.OnMouseDownPanMode(e);
                        break;
                    case ImageControlMode.SelectMode:
                        this.OnMouseDownSelectMode(e);
                        break;
                    default:
                        break;
                }
            }

            base.OnMouseDown(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Ctrl+A raises SelectAll with the key arguments, then repaints so that changes made
            // by handlers show.
            if (e.Control && e.KeyCode == Keys.A)
            {
                if (this.SelectAll != null)
                    this.SelectAll(this, e);
                this.Refresh();
            }

            base.OnKeyDown(e);
        }

        /// <summary>
        /// Called when the mouse button is pressed down in pan mode.
        /// </summary>
        protected virtual void OnMouseDownPanMode(MouseEventArgs e)
        {
            // Only the left button starts a pan: it switches to the Moving cursor and captures the
            // start state, with a hidden bar counting as 0. MouseDownPanMode is raised for every
            // button.
            if (e.Button == MouseButtons.Left)
            {
                this.Cursor = this.cursors[ImageControlCursorKey.Moving];

                this.panStartingLocation = e.Location;
                this.panInitialHorzScrollValue = this.uxHScrollBar.Visible ? this.uxHScrollBar.Value : 0;
                this.panInitialVertScrollValue = this.uxVScrollBar.Visible ? this.uxVScrollBar.Value : 0;
            }

            if (this.MouseDownPanMode != null)
            {
                this.MouseDownPanMode(this, new ImageControlMouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta, this.imageTopLeft));
            }
        }

        /// <summary>
        /// Called when the mouse button is pressed down in select mode.
        /// </summary>
        protected virtual void OnMouseDownSelectMode(MouseEventArgs e)
        {
            // Subscribers can set Handled to claim the click. Otherwise a zero-size drag rectangle
            // starts at the pointer and grows in OnMouseMove.
            ImageControlMouseEventArgs eventArgs = new ImageControlMouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta, this.imageTopLeft);

            if (this.MouseDownSelectMode != null)
                this.MouseDownSelectMode(this, eventArgs);

            if (!eventArgs.Handled)
            {
                this.dragZoomArea = new Rectangle(e.X, e.Y, 0, 0);
                this.dragging = true;
            }
            else
            {
                this.dragging = false;
            }
            this.Refresh();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // In pan mode a left release only restores the idle cursor. A select-mode drag
                // applies its zoom.
                if (this.mode == ImageControlMode.PanMode)
                {
                    this.Cursor = this.cursors[ImageControlCursorKey.NotMoving];
                }
                else if (this.dragging)
                {
                    this.DoDragZoom();
                }
            }

            base.OnMouseUp(e);
        }

        /// <summary>
        /// Turns the last painted drag rectangle into a zoom where the rectangle's longer side
        /// fills the control's matching dimension, capped at 4. For example, a 100 by 50 rectangle
        /// on a 400-pixel-wide control at zoom 1 gives 400 / 100 = 4. Only a zoom-in is applied;
        /// any other result just ends the drag.
        /// </summary>
        private void DoDragZoom()
        {
            // Cleared first so that later paints stop drawing the dashed rectangle.
            this.dragging = false;

            // A click without movement, or a rectangle clipped down to nothing, has zero size and
            // produces no zoom.
            if (this.actualDragZoomArea.Height > 0 && this.actualDragZoomArea.Width > 0)
            {
                double factor;
                double scale;
                double newOffset;

                if (this.actualDragZoomArea.Width > this.actualDragZoomArea.Height)
                {
                    factor = (this.Width * this.zoomFactor) / this.actualDragZoomArea.Width;
                }
                else
                {
                    factor = (this.Height * this.zoomFactor) / this.actualDragZoomArea.Height;
                }

                if (factor > 4)
                {
                    factor = 4;
                }

                // scale converts distances in the current zoomed pixels into the new zoomed
                // pixels.
                double curZoom = this.ZoomFactor;
                scale = factor / curZoom;

                if (scale > 1)
                {
                    // viewX and viewY are where the image starts in the view: the centered offset
                    // when the image is smaller, otherwise imageArea's negative scrolled offset.
                    // Subtracting them from the rectangle's corner and multiplying by scale gives
                    // the new scroll position. For example, corner 50 with the image at -200 and
                    // scale 2 gives 500.
                    int viewX = this.imageArea.Width < this.viewArea.Width ? (this.CenterImage ? this.imageArea.Location.X : 0) : this.imageArea.X;
                    int viewY = this.imageArea.Height < this.viewArea.Height ? (this.CenterImage ? this.imageArea.Location.Y : 0) : this.imageArea.Y;

                    int x = Math.Max((int)((this.actualDragZoomArea.X - viewX) * scale), 0);
                    int y = Math.Max((int)((this.actualDragZoomArea.Y - viewY) * scale), 0);

                    // Painting is suppressed during the steps below. imageArea is first realigned
                    // to the current scroll values, so the following size and value changes start
                    // from a consistent position.
                    this.zooming = true;
                    this.imageArea.Location = new Point(-1 * this.uxHScrollBar.Value, -1 * this.uxVScrollBar.Value);

                    // Setting ZoomFactor resizes imageArea and the scroll bars, so the new
                    // maximums are in place before the target values are clamped to them.
                    this.ZoomFactor = factor;

                    this.uxHScrollBar.Value = x > this.uxHScrollBar.MaximumScrollValue ? this.uxHScrollBar.MaximumScrollValue : x;
                    this.uxVScrollBar.Value = y > this.uxVScrollBar.MaximumScrollValue ? this.uxVScrollBar.MaximumScrollValue : y;
                    this.zooming = false;
                }
            }

            // Invalidating removes the dashed rectangle even when no zoom took place.
            this.Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Repeated move messages at the same point are ignored. The stored location is updated
            // even when no button is down.
            if (e.Location != this.previousMouseMoveLocation)
            {
                if (e.Button == MouseButtons.Left && this.Image != null)
                {
                    //do not allow panning in no mode because the entire image is visible
                    if (this.mode == ImageControlMode.PanMode)
                    {
                        if (this.uxVScrollBar.Visible)
                        {
                            // Moving the pointer 40 pixels up from the start scrolls 40 pixels
                            // further down, so the image follows the pointer. The bar is given the
                            // original value plus the total offset.
                            int vertDelta = this.panStartingLocation.Y - e.Y;
                            this.uxVScrollBar.ScrollTo(this.panInitialVertScrollValue + vertDelta);
                        }

                        if (this.uxHScrollBar.Visible)
                        {
                            int horzDelta;

                            //mimic the algorithem inside a scroll bar's OnMouseMove method
                            if (this.RightToLeft == RightToLeft.No)
                                horzDelta = this.panStartingLocation.X - e.X;
                            else
                                horzDelta = e.X - this.panStartingLocation.X;

                            this.uxHScrollBar.ScrollTo(this.panInitialHorzScrollValue + horzDelta);
                        }
                    }
                    else if (this.dragging)
                    {
                        // The rectangle stays anchored at the mouse-down point. Its width or
                        // height goes negative when the pointer moves left of or above that point,
                        // and MakeCorrectRectangle normalizes it during paint.
                        this.dragZoomArea.Height = e.Y - this.dragZoomArea.Top;

                        this.dragZoomArea.Width = e.X - this.dragZoomArea.Left;
                        this.dragging = true;
                        this.Invalidate();
                    }
                }

                this.previousMouseMoveLocation = e.Location;
            }

            base.OnMouseMove(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // The cast relies on WinForms passing HandledMouseEventArgs for wheel messages. Turns
            // that are already handled, or made with Ctrl held, are left to the base handler.
            if (!((HandledMouseEventArgs)e).Handled && Control.ModifierKeys != Keys.Control)
            {
                // Each notch scrolls a tenth of a page, negated because a positive delta means
                // rolling away from the user. For example, one notch with LargeChange 500 scrolls
                // by -50. The vertical bar takes priority over the horizontal one.
                int numNotches = e.Delta / SystemInformation.MouseWheelScrollDelta;

                if (this.uxVScrollBar.IsVisible)
                {
                    this.uxVScrollBar.Scroll(-1 * numNotches * this.uxVScrollBar.LargeChange / 10);
                    ((HandledMouseEventArgs)e).Handled = true;
                }
                else if (this.uxHScrollBar.IsVisible)
                {
                    this.uxHScrollBar.Scroll(-1 * numNotches * this.uxHScrollBar.LargeChange / 10);
                    ((HandledMouseEventArgs)e).Handled = true;
                }
            }

            base.OnMouseWheel(e);
        }

        /// <summary>
        /// Initializes the control's cursors.
        /// </summary>
        protected virtual void InitControlCursors()
        {
            // Arrow is the default cursor. The other three are built from cursor resource bytes
            // through a memory stream.
            this.cursors.Add(ImageControlCursorKey.Default, Cursors.Arrow);

            using (MemoryStream mem = new MemoryStream(Resources.handOpenCur))
            {
                this.cursors.Add(ImageControlCursorKey.NotMoving, new Cursor(mem));
            }

            using (MemoryStream mem = new MemoryStream(Resources.handCloseCur))
            {
                this.cursors.Add(ImageControlCursorKey.Moving, new Cursor(mem));
            }

            using (MemoryStream mem = new MemoryStream(Resources.selectCur))
            {
                this.cursors.Add(ImageControlCursorKey.Select, new Cursor(mem));
            }
        }

        /// <summary>
        /// Initializes the size of the image area.  This method should be called whenever the image or zoom factor is changed.
        /// </summary>
        private void InitImageAreaSize()
        {
            if (this.Image != null)
            {
                // Dimensions are rounded to the nearest pixel, so an 851-pixel-wide image at zoom
                // 0.5 becomes 426 pixels.
                int width = (int)(this.Image.Width * this.zoomFactor + 0.5);
                int height = (int)(this.Image.Height * this.zoomFactor + 0.5);
                this.imageArea.Size = new Size(width, height);

                // At the fit zoom the view is reset to the full control size. UpdateScrollBars
                // then shrinks it again if bars are still needed.
                if (this.zoomFactor == this.zoomFactorFit)
                    this.viewArea.Size = new Size(this.Width, this.Height);
            }
        }

        /// <summary>
        /// Scrolls the scroll bar in the specified orientation by the specified amount.
        /// </summary>
        private void Scroll(int scrollAmount, ScrollOrientation orientation)
        {
            // The chosen bar does the scrolling, and its ValueChanged handler then moves the
            // image.
            if (orientation == ScrollOrientation.HorizontalScroll)
            {
                this.uxHScrollBar.Scroll(scrollAmount);
            }
            else
            {
                this.uxVScrollBar.Scroll(scrollAmount);
            }
        }

        /// <summary>
        /// Updates the values and visibility of the scroll bars. This method should be called whenever the image,
        /// zoom factor, or view area is changed.
        /// </summary>
        private void UpdateScrollBars()
        {
            // Sizing uses the full control size rather than viewArea, because viewArea depends on
            // which bars this method decides to show.
            int viewWidth = this.Width;
            int viewHeight = this.Height;
            int imageWidth;
            int imageHeight;
            bool enableHorz;
            bool enableVert;

            if (viewWidth > 0 && viewHeight > 0 && this.Image != null)
            {
                imageWidth = this.imageArea.Width;
                imageHeight = this.imageArea.Height;

                // Showing one bar takes space from the other dimension, so each test is repeated
                // without that space. For example, with a 400 by 300 control, a 17-pixel vertical
                // bar and a 390 by 320 image, the vertical bar is needed because 320 > 300. That
                // leaves 383 pixels of width, so the horizontal bar is needed too.
                enableHorz = imageWidth > viewWidth;
                enableVert = imageHeight > viewHeight;

                if (enableHorz)
                    enableVert = imageHeight > viewHeight - this.uxHScrollBar.Height;

                if (enableVert)
                    enableHorz = imageWidth > viewWidth - this.uxVScrollBar.Width;

                this.SuspendLayout();

                // LargeChange is the visible extent and Maximum is the last image pixel, so the
                // highest value is the image size minus the visible extent: 1000 minus 383 gives
                // 617. The current value is clamped to that after a shrink.
                this.uxHScrollBar.Width = viewWidth - (enableVert ? this.uxVScrollBar.Width : 0);
                this.uxHScrollBar.LargeChange = viewWidth - (enableVert ? this.uxVScrollBar.Width : 0);
                this.uxHScrollBar.Maximum = imageWidth - 1;
                this.uxHScrollBar.Visible = enableHorz;
                if (enableHorz)
                    this.uxHScrollBar.Value = Math.Min(this.uxHScrollBar.Value, this.uxHScrollBar.MaximumScrollValue);

                this.uxVScrollBar.Height = viewHeight - (enableHorz ? this.uxHScrollBar.Height : 0);
                this.uxVScrollBar.LargeChange = viewHeight - (enableHorz ? this.uxHScrollBar.Height : 0);
                this.uxVScrollBar.Maximum = imageHeight - 1;
                this.uxVScrollBar.Visible = enableVert;
                if (enableVert)
                    this.uxVScrollBar.Value = Math.Min(this.uxVScrollBar.Value, this.uxVScrollBar.MaximumScrollValue);

                this.ResumeLayout();
            }
            else
            {
                // With no image, or with a control of zero width or height, both bars are hidden.
                this.uxVScrollBar.Visible = false;
                this.uxHScrollBar.Visible = false;
            }

            // Layout and repaint follow in every case, including when the bars are hidden.
            this.UpdateControls();
            this.Refresh();
        }

        /// <summary>
        /// Updates the layout and visibility of the scroll bars and the Point where the image is placed.
        /// </summary>
        private void UpdateControls()
        {
            if (this.Image != null)
            {
                // In right-to-left layout the vertical bar is anchored to the left edge instead of
                // the right.
                if (this.RightToLeft == RightToLeft.Yes)
                    this.uxVScrollBar.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
                else
                    this.uxVScrollBar.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;


                // Four layouts follow, one for each combination of visible bars. Each sets the
                // view's size and location, places the bars and corner panel, and recenters the
                // image where CenterImage applies. The size guards keep the view from getting a
                // negative size when the control is smaller than a bar.
                if (!this.uxVScrollBar.Visible && !this.uxHScrollBar.Visible)
                {
                    this.uxCorner.Visible = false;
                    this.viewArea.Size = new Size(this.Width, this.Height);
                    this.viewArea.Location = new Point(0, 0);

                    if (this.CenterImage)
                    {
                        int imageAreaX = this.imageArea.Location.X;
                        int imageAreaY = this.imageArea.Location.Y;

                        // Centering places a 300-pixel image in a 400-pixel view at 50. A
                        // dimension larger than the view keeps its current position.
                        if (this.imageArea.Width <= this.viewArea.Width)
                            imageAreaX = (this.viewArea.Width - this.imageArea.Width) / 2;

                        if (this.imageArea.Height <= this.viewArea.Height)
                            imageAreaY = (this.viewArea.Height - this.imageArea.Height) / 2;

                        this.imageArea.Location = new Point(imageAreaX, imageAreaY);
                    }
                }
                else if (this.uxVScrollBar.Visible && !this.uxHScrollBar.Visible)
                {
                    if (this.Width >= this.uxVScrollBar.Width)
                    {
                        this.uxCorner.Visible = false;
                        this.uxVScrollBar.Height = this.Height;
                        this.viewArea.Size = new Size(this.Width - this.uxVScrollBar.Width, this.Height);

                        // In right-to-left layout the bar sits on the left and the view starts
                        // just after it.
                        if (this.RightToLeft == RightToLeft.Yes)
                        {
                            this.viewArea.Location = new Point(this.uxVScrollBar.Width, 0);
                            this.uxVScrollBar.Location = new Point(0, 0);
                        }
                        else
                        {
                            this.viewArea.Location = new Point(0, 0);
                            this.uxVScrollBar.Location = new Point(this.Width - this.uxVScrollBar.Width, 0);
                        }

                        // The image is centered only horizontally here; its vertical position
                        // follows the scroll value.
                        if (this.CenterImage && this.imageArea.Height >= this.viewArea.Height)
                        {
                            int imageAreaX = this.imageArea.Location.X;

                            if (this.imageArea.Width < this.viewArea.Width)
                                imageAreaX = (this.viewArea.Width - this.imageArea.Width) / 2;

                            this.imageArea.Location = new Point(imageAreaX, -1 * this.uxVScrollBar.Value);
                        }
                    }
                }
                else if (!this.uxVScrollBar.Visible && this.uxHScrollBar.Visible)
                {
                    if (this.Height >= this.uxHScrollBar.Height)
                    {
                        this.uxCorner.Visible = false;
                        this.uxHScrollBar.Width = this.Width;
                        this.uxHScrollBar.Location = new Point(0, this.Height - this.uxHScrollBar.Height);
                        this.viewArea.Size = new Size(this.Width, this.Height - this.uxHScrollBar.Height);
                        this.viewArea.Location = new Point(0, 0);

                        // The image is centered only vertically here; its horizontal position
                        // follows the scroll value.
                        if (this.CenterImage && this.imageArea.Width >= this.viewArea.Width)
                        {
                            int imageAreaY = this.imageArea.Location.Y;

                            if (this.imageArea.Height < this.viewArea.Height)
                                imageAreaY = (this.viewArea.Height - this.imageArea.Height) / 2;

                            this.imageArea.Location = new Point(-1 * this.uxHScrollBar.Value, imageAreaY);
                        }
                    }
                }
                else
                {
                    if (this.Width >= this.uxVScrollBar.Width && this.Height >= this.uxHScrollBar.Height)
                    {
                        this.uxCorner.Visible = true;
                        this.viewArea.Size = new Size(this.Width - this.uxVScrollBar.Width, this.Height - this.uxHScrollBar.Height);
                        this.uxVScrollBar.Height = this.Height - this.uxHScrollBar.Height;
                        this.uxHScrollBar.Width = this.Width - this.uxVScrollBar.Width;

                        if (this.RightToLeft == RightToLeft.Yes)
                        {
                            this.viewArea.Location = new Point(this.uxVScrollBar.Width, 0);
                            this.uxVScrollBar.Location = new Point(0, 0);
                            this.uxHScrollBar.Location = new Point(this.uxVScrollBar.Width, this.Height - this.uxHScrollBar.Height);
                        }
                        else
                        {
                            this.viewArea.Location = new Point(0, 0);
                            this.uxVScrollBar.Location = new Point(this.Width - this.uxVScrollBar.Width, 0);
                            this.uxHScrollBar.Location = new Point(0, this.Height - this.uxHScrollBar.Height);
                        }

                        // The corner panel fills the square where the two bars meet, at the
                        // vertical bar's X and the horizontal bar's Y.
                        this.uxCorner.Location = new Point(this.uxVScrollBar.Location.X, this.uxHScrollBar.Location.Y);

                        if (this.CenterImage && this.imageArea.Width >= this.viewArea.Width && this.imageArea.Height >= this.viewArea.Height)
                        {
                            // With both bars visible, only scrolled positions apply. In
                            // right-to-left layout the horizontal value counts from the right
                            // edge, as in OnRightToLeftChanged.
                            if (this.RightToLeft == RightToLeft.Yes)
                                this.imageArea.Location = new Point(this.uxHScrollBar.Value - (this.imageArea.Width - this.viewArea.Width), -1 * this.uxVScrollBar.Value);
                            else
                                this.imageArea.Location = new Point(-1 * this.uxHScrollBar.Value, -1 * this.uxVScrollBar.Value);
                        }
                    }
                }
            }
        }

        private void SetZoomFactorFit()
        {
            if (this.Image != null && this.Width > 0 && this.Height > 0)
            {
                // Takes the smaller ratio so that both dimensions fit: a 400 by 300 control and an
                // 800 by 1000 image give 0.5 and 0.3, so the fit is 0.3. A control with no size
                // leaves the previous factor unchanged.
                double wZoom = this.Width / (double)this.Image.Width;
                double hZoom = this.Height / (double)this.Image.Height;
                this.zoomFactorFit = wZoom < hZoom ? wZoom : hZoom;
            }
        }

        /// <summary>
        /// Fires when viewArea has been resized.
        /// </summary>
        private void ViewArea_Resize(object sender, EventArgs e)
        {
            // In right-to-left layout the image shifts by the view's width change, so its right
            // edge keeps its distance from the view's right side.
            if (this.Image != null && this.RightToLeft == RightToLeft.Yes)
            {
                int change = this.viewArea.Width - this.previousViewAreaWidth;
                this.imageArea.Location = new Point(this.imageArea.Location.X + change, this.imageArea.Location.Y);
            }

            this.previousViewAreaWidth = this.viewArea.Width;
        }

        /// <summary>
        /// Fires when the value of the vertical scroll bar has changed.
        /// </summary>
        private void VScrollBar_ValueChanged(object sender, EventArgs e)
        {
            // The image moves opposite to the scroll, so a value change from 100 to 130 moves it
            // up 30 pixels.
            int change = this.uxVScrollBar.Value - this.previousVScrollValue;
            this.imageArea.Location = new Point(this.imageArea.Location.X, this.imageArea.Location.Y - change);
            previousVScrollValue = this.uxVScrollBar.Value;
            this.Refresh();
        }

        /// <summary>
        /// Fires when the value of the horizontal scroll bar has changed.
        /// </summary>
        private void HScrollBar_ValueChanged(object sender, EventArgs e)
        {
            int change = this.uxHScrollBar.Value - this.previousHScrollValue;

            // In right-to-left layout a larger value moves the image right, because the value
            // counts from the right edge.
            if (this.RightToLeft == RightToLeft.Yes)
                this.imageArea.Location = new Point(this.imageArea.Location.X + change, this.imageArea.Location.Y);
            else
                this.imageArea.Location = new Point(this.imageArea.Location.X - change, this.imageArea.Location.Y);

            this.previousHScrollValue = this.uxHScrollBar.Value;

            this.Refresh();
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Creates the two scroll bars and the corner panel, applies their layout resources and
        /// adds them as child controls. Their visibility is then managed by UpdateScrollBars and
        /// UpdateControls.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resourceManager = new ComponentResourceManager(typeof(ImageControl));
            this.uxCorner = new RtlPanel();
            this.uxVScrollBar = new VerticalScrollBar();
            this.uxHScrollBar = new HorizontalScrollBar();
            this.SuspendLayout();
            // 
            // uxCorner
            // 
            resourceManager.ApplyResources(this.uxCorner, "uxCorner");
            this.uxCorner.BackColor = SystemColors.Control;
            this.uxCorner.Name = "uxCorner";
            this.uxCorner.RightToLeftLayout = false;
            // 
            // uxVScrollBar
            // 
            resourceManager.ApplyResources(this.uxVScrollBar, "uxVScrollBar");
            this.uxVScrollBar.CaptureInputKeys = false;
            this.uxVScrollBar.HideWhenNotNeeded = false;
            this.uxVScrollBar.Name = "uxVScrollBar";
            this.uxVScrollBar.UseCumulativeScroll = false;
            // 
            // uxHScrollBar
            // 
            resourceManager.ApplyResources(this.uxHScrollBar, "uxHScrollBar");
            this.uxHScrollBar.CaptureInputKeys = false;
            this.uxHScrollBar.HideWhenNotNeeded = false;
            this.uxHScrollBar.Name = "uxHScrollBar";
            this.uxHScrollBar.UseCumulativeScroll = false;
            // 
            // ImageControl
            // 
            this.BackColor = SystemColors.Control;
            this.Controls.Add(this.uxHScrollBar);
            this.Controls.Add(this.uxVScrollBar);
            this.Controls.Add(this.uxCorner);
            this.DoubleBuffered = true;
            this.ForeColor = SystemColors.Control;
            this.Name = "ImageControl";
            resourceManager.ApplyResources(this, "$this");
            this.ResumeLayout(false);
        }
        #endregion

        #region Private Classes
        /// <summary>
        /// Represents an area within the control.
        /// </summary>
        private class ImageViewArea
        {
            #region Class Fields
            /// <summary>
            /// A plain integer rectangle. Only size changes raise Resize; location changes raise
            /// nothing.
            /// </summary>
            private int x, y, width, height;
            #endregion

            #region Class Events
            public event EventHandler Resize;
            #endregion

            #region Class Properties
            /// <summary>
            /// Gets or sets the location of the area.
            /// </summary>
            public Point Location
            {
                get
                {
                    return new Point(this.x, this.y);
                }

                set
                {
                    this.ChangeLocation(value);
                }
            }

            /// <summary>
            /// Gets or sets the size of the area.
            /// </summary>
            public Size Size
            {
                get
                {
                    return new Size(this.width, this.height);
                }

                set
                {
                    this.ChangeSize(value);
                }
            }

            /// <summary>
            /// Gets the X coordinate of the area.
            /// </summary>
            public int X
            {
                get
                {
                    return this.x;
                }
            }

            /// <summary>
            /// Gets the Y coordinate of the area.
            /// </summary>
            public int Y
            {
                get
                {
                    return this.y;
                }
            }

            /// <summary>
            /// Gets the width of the area.
            /// </summary>
            public int Width
            {
                get
                {
                    return this.width;
                }
            }

            /// <summary>
            /// Gets the height of the area.
            /// </summary>
            public int Height
            {
                get
                {
                    return this.height;
                }
            }
            #endregion

            #region Constructor
            /// <summary>
            /// Constructs ImageViewArea.
            /// </summary>
            public ImageViewArea(int x, int y, int width, int height)
            {
                // Set during construction, before any handler can be attached.
                this.ChangeSize(width, height);
                this.ChangeLocation(x, y);
            }
            #endregion

            #region Class Methods
            private void ChangeSize(Size newSize)
            {
                this.ChangeSize(newSize.Width, newSize.Height);
            }

            private void ChangeSize(int width, int height)
            {
                // Resize fires only when the width or height actually changes.
                if (this.width != width || this.height != height)
                {
                    this.width = width;
                    this.height = height;
                    this.OnResize(EventArgs.Empty);
                }
            }

            private void ChangeLocation(Point newLoc)
            {
                this.ChangeLocation(newLoc.X, newLoc.Y);
            }

            private void ChangeLocation(int x, int y)
            {
                // The new location is stored without raising any event.
                if (this.x != x || this.y != y)
                {
                    this.x = x;
                    this.y = y;
                }
            }

            private void OnResize(EventArgs e)
            {
                if (this.Resize != null)
                    this.Resize(this, e);
            }
            #endregion
        }
        #endregion
    }
}
