/*
 * A layout element that draws one ImageSource scaled to the space its parent offers. The static
 * constructor borrows Stretch and StretchDirection from Viewbox so that changing either one
 * re-measures the element. It also registers the bubbling ImageFailed event and installs a sealed
 * default style. Measure and arrange both call MeasureArrangeHelper, which reads the source's
 * natural size and multiplies it by the per-axis factors from ComputeScaleFactor. OnRender then
 * stretches the image over the resulting RenderSize inside a DrawingGroup, and Dispose later
 * empties that group and drops the source.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;

namespace Obnevio.QuickFields.DocumentModule.Views
{
    /// <summary>
    /// Reports the exception raised while reading the image of a DocumentImage.
    /// </summary>
    public sealed class ExceptionRoutedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Set once by the constructor and never null, so handlers can read ErrorException without
        /// checking.
        /// </summary>
        private Exception _errorException;

        internal ExceptionRoutedEventArgs(RoutedEvent routedEvent, object sender, Exception errorException) : base(routedEvent, sender)
        {
            // Rejecting null here guarantees that every raised ImageFailed event carries a real
            // exception.
            if (errorException == null)
            {
                throw new ArgumentNullException("errorException");
            }
            _errorException = errorException;
        }

        public Exception ErrorException
        {
            get { return _errorException; }
        }
    }

    public class DocumentImage : FrameworkElement
    {
        #region Members

        /// <summary>
        /// The DrawingGroup built by the latest OnRender; Dispose uses its being non-null to tell
        /// whether anything has been drawn yet.
        /// </summary>
        DrawingGroup grouper;
        /// <summary>
        /// The context of the latest render pass, dropped again by Dispose.
        /// </summary>
        DrawingContext drawingContext;

        #endregion

        #region Constructor

        static DocumentImage()
        {
            // AddOwner reuses Viewbox's registered properties instead of registering new ones;
            // this type's defaults and layout flags are set by the overrides below.
            StretchProperty = Viewbox.StretchProperty.AddOwner(typeof(DocumentImage));
            StretchDirectionProperty = Viewbox.StretchDirectionProperty.AddOwner(typeof(DocumentImage));
            // Bubble routing lets a container above the image handle failures for all images
            // inside it.
            ImageFailedEvent = EventManager.RegisterRoutedEvent("ImageFailed", RoutingStrategy.Bubble, typeof(EventHandler<ExceptionRoutedEventArgs>), typeof(DocumentImage));

            // The style becomes the default value of Style for this type, so any DocumentImage
            // given no style of its own still renders left to right.
            Style defaultStyle = CreateDefaultStyles();
            StyleProperty.OverrideMetadata(typeof(DocumentImage), new FrameworkPropertyMetadata(defaultStyle));

            // AffectsMeasure makes a change of Stretch or StretchDirection re-run MeasureOverride,
            // so the scale is recomputed; the defaults are Uniform and Both.
            StretchProperty.OverrideMetadata(typeof(DocumentImage), new FrameworkPropertyMetadata(Stretch.Uniform, FrameworkPropertyMetadataOptions.AffectsMeasure));
            StretchDirectionProperty.OverrideMetadata(typeof(DocumentImage), new FrameworkPropertyMetadata(StretchDirection.Both, FrameworkPropertyMetadataOptions.AffectsMeasure));
        }

        /// <summary>
        /// Creates the default style for the DocumentImage class.
        /// </summary>
        /// <returns>The new default style.</returns>
        static Style CreateDefaultStyles()
        {
            Style style = new Style(typeof(DocumentImage), null);
            style.Setters.Add(new Setter { Property = FlowDirectionProperty, Value = FlowDirection.LeftToRight });

            // A sealed style can no longer be changed, which lets every instance share this one
            // object.
            style.Seal();
            return style;
        }

        #endregion

        #region Public Methods and Properties
        /// <summary>
        /// A plain property that nothing in this class reads during layout or rendering.
        /// </summary>
        public int PageNumber { get; set; }

        /// <summary>
        /// A plain CLR property rather than a dependency property, so setting it does not by itself
        /// invalidate layout or rendering; the new image shows after the next measure and render
        /// pass.
        /// </summary>
        public ImageSource Source
        { get; set; }

        public Stretch Stretch
        {
            get { return (Stretch)GetValue(StretchProperty); }
            set { SetValue(StretchProperty, value); }
        }

        public StretchDirection StretchDirection
        {
            get { return (StretchDirection)GetValue(StretchDirectionProperty); }
            set { SetValue(StretchDirectionProperty, value); }
        }

        /// <summary>
        /// ImageFailed is an event that reports a failure to successfully
        /// decode and display the image from the given Source.
        /// </summary>
        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed
        {
            // Handlers are stored by the routed-event system under ImageFailedEvent, so they also
            // receive failures that bubble up from nested DocumentImage elements.
            add { AddHandler(ImageFailedEvent, value); }
            remove { RemoveHandler(ImageFailedEvent, value); }
        }

        /// <summary>
        /// Acts only once something has been rendered. It empties the drawing and clears Source,
        /// and InvalidateVisual schedules an OnRender that returns early because Source is null,
        /// which leaves the element blank.
        /// </summary>
        public void Dispose()
        {
            if (grouper != null)
            {
                grouper.Children.Clear();
                grouper = null;
                drawingContext = null;
                Source = null;
                InvalidateVisual();
            }
        }
        #endregion

        #region FrameworkElement Method Overrides
        protected override Size MeasureOverride(Size constraint)
        {
            return MeasureArrangeHelper(constraint);
        }

        /// <summary>
        /// Arrange uses the same computation as measure, so the arranged size is the scaled image
        /// size rather than the whole arrangeSize offered.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            return MeasureArrangeHelper(arrangeSize);
        }

        protected override void OnRender(DrawingContext dc)
        {
            var source = Source;
            // Without a source nothing is drawn, and grouper keeps whatever the previous render
            // left.
            if (source == null) return;

            //register draw context for drawing updates
            drawingContext = dc;

            DrawingGroup g = new DrawingGroup();
            // The Rect starts at 0,0 and takes RenderSize, so the image fills exactly the scaled
            // size produced by MeasureArrangeHelper.
            g.Children.Add(new ImageDrawing(source, new Rect { Size = RenderSize }));
            grouper = g;
            dc.DrawDrawing(g);
        }
        #endregion

        #region Private Methods and Properties
        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Example: a 200x100 image with 400x400 available under Uniform and Both gives scales 2
        /// and 4, the minimum 2 is used, and the result is 400x200.
        /// </summary>
        Size MeasureArrangeHelper(Size inputSize)
        {
            ImageSource image = Source;
            Size srcSize = new Size();

            if (image != null)
            {
                try
                {
                    // If reading the size throws, srcSize stays at 0x0 and the failure is reported
                    // through ImageFailed instead of escaping from layout.
                    srcSize = new Size(image.Width, image.Height);
                }
                catch (Exception ex)
                {
                    RaiseEvent(new ExceptionRoutedEventArgs(ImageFailedEvent, this, ex));
                }

            }

            // With no source or a failed read, the content is 0x0, so the returned size is 0x0
            // whatever the scale factors are.
            var returnValue = ComputeScaleFactor(inputSize, srcSize, Stretch, StretchDirection);
            return new Size(srcSize.Width * returnValue.Width, srcSize.Height * returnValue.Height);

        }
        #endregion

        #region Stetch Features
        /// <summary>
        /// The spacing between 1.0 and the next larger double.
        /// </summary>
        internal const double DBL_EPSILON = 2.220446049250313E-16;

        /// <summary>
        /// IsZero - helper function.
        /// </summary>
        internal static bool IsZero(double value)
        {
            // Ten epsilons of tolerance treat tiny content sizes as zero, so the division below
            // never yields huge or infinite scales.
            return Math.Abs(value) < DBL_EPSILON * 10;
        }

        /// <summary>
        /// Helper method that returns the amount of scaling applied to the content, 
        /// given the available and content size, the Stretch mode and the StretchDirection.
        /// </summary>
        internal static Size ComputeScaleFactor(Size availableSize, Size contentSize, Stretch stretch, StretchDirection stretchDirection)
        {
            // Both scales start at 1, so Stretch.None, or both axes being unconstrained, leaves
            // the content at its natural size.
            double scaleX = 1.0;
            double scaleY = 1.0;

            // Compute scaling factors for both axes
            bool isConstrainedWidth = !double.IsPositiveInfinity(availableSize.Width);
            // An infinite available size means the axis is unconstrained, as inside a
            // ScrollViewer.
            bool isConstrainedHeight = !double.IsPositiveInfinity(availableSize.Height);

            if ((stretch == Stretch.Uniform || stretch == Stretch.UniformToFill || stretch == Stretch.Fill))
            {
                if (isConstrainedWidth || isConstrainedHeight)
                {
                    // A zero content dimension gives a scale of 0 rather than dividing by zero.
                    scaleX = IsZero(contentSize.Width) ? 0.0 : availableSize.Width / contentSize.Width;
                    scaleY = IsZero(contentSize.Height) ? 0.0 : availableSize.Height / contentSize.Height;

                    // When only one axis is constrained, its scale is copied to the other to keep
                    // the aspect ratio, even under Fill. Example: available 300 by infinity and
                    // content 150x100 give scaleX 2, then scaleY 2, and a size of 300x200.
                    if (!isConstrainedWidth) scaleX = scaleY;
                    else if (!isConstrainedHeight) scaleY = scaleX;
                    else
                    {
                        // Fill has no case here, so with both axes constrained it keeps
                        // independent scales and distorts the aspect ratio.
                        switch (stretch)
                        {
                            // The smaller factor makes the whole image fit inside the available
                            // box.
                            case Stretch.Uniform:
                                // Find minimum scale that we use for both axes
                                double minscale = scaleX < scaleY ? scaleX : scaleY;
                                scaleX = scaleY = minscale;
                                break;

                            // The larger factor fills the box and overflows one axis. Example:
                            // 400x400 available with 200x100 content gives max(2, 4) = 4 and a
                            // size of 800x400.
                            case Stretch.UniformToFill:
                                // Find maximum scale that we use for both axes
                                double maxscale = scaleX > scaleY ? scaleX : scaleY;
                                scaleX = scaleY = maxscale;
                                break;
                        }
                    }
                    // Apply stretch direction by clamping scale to <= 1 or >= 1
                    switch (stretchDirection)
                    {
                        // UpOnly never shrinks: a 0.5 scale becomes 1, so the image keeps its
                        // natural size.
                        case StretchDirection.UpOnly:
                            if (scaleX < 1.0) scaleX = 1.0;
                            if (scaleY < 1.0) scaleY = 1.0;
                            break;

                        // DownOnly never enlarges: a scale of 2 becomes 1.
                        case StretchDirection.DownOnly:
                            if (scaleX > 1.0) scaleX = 1.0;
                            if (scaleY > 1.0) scaleY = 1.0;
                            break;

                        case StretchDirection.Both:
                            break;
                    }
                }
            }

            return new Size(scaleX, scaleY);
        }
        #endregion

        #region Dependency Properties
        /// <summary>
        /// Assigned in the static constructor, which runs before any instance is created.
        /// </summary>
        public static readonly DependencyProperty StretchProperty;
        public static readonly DependencyProperty StretchDirectionProperty;
        #endregion

        #region Routed Events
        public static readonly RoutedEvent ImageFailedEvent;
        #endregion
    }
}
