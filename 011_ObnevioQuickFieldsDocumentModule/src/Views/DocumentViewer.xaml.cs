/*
 * Hosts a WPF DocumentViewer that shows the current document's page images as a fixed document and
 * keeps it in step with the view model. Show requests from ShowDocumentCommand reach ShowDocument.
 * For a new document it starts a 200 ms load timer, and LoadDocument then builds a MyDocument from
 * the image files. Otherwise it rotates, refreshes or moves to a page. Zoom requests come through
 * UpdateZoomCommand, which stays suspended until the paginator reports its pages loaded; a
 * productivity zoom draws a dashed rectangle on the page and queues a scroll offset that a 20 ms
 * timer applies later. Scrolling reports the page at the viewer's center back through the page
 * selection command, gated by the shared fields initialScrollComplete, pageChangingFromScroll and
 * zoomPageNumber.
 */
using System;
using System.Linq;
using System.Media;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Microsoft.Practices.Prism.Commands;
using Obnevio.QuickFields.Controls;
using Obnevio.QuickFields.DocumentModule.ViewModels;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Models;

namespace Obnevio.QuickFields.DocumentModule.Views
{
    /// <summary>
    /// Interaction logic for DocumentViewer.xaml
    /// </summary>
    public partial class DocumentViewer : UserControl
    {
        /// <summary>
        /// Supplies the commands, the current document and page, and receives zoom values back; set
        /// once in the constructor.
        /// </summary>
        private readonly SingleDocumentViewModel singleDocumentViewModel;

        private DispatcherTimer loadDelayTimer;     // Used to delay loading the doc contents when the document changes
        // (For cases where the user is clicking on multiple docs in quick succession (move down the list using arrow keys), 
        // This prevents doc viewer from loading every single doc in the list)

        private DispatcherTimer scrollDelayTimer;   // Used to delay calling GotoPage when contents of the doc change
        // (Delays the scroll to current page on the Document Viewer so that the user isn't always trying to lock focus back on the current page)

        // Used to delay calling offsetDelayTimer in zoom functions
        // (Offsets the scroll to center on current point when a zoom to a value occurs)
        private DispatcherTimer offsetDelayTimer;
        //Used to help with the productivity scrolling
        private void offsetDelayTimer_Tick(object sender, EventArgs e)
        {
            // Stopped while the work runs and restarted in finally, so polling every 20 ms goes on
            // even when applying an offset throws; it pauses only while ShowDocument waits for a
            // new document's pages, until DocumentViewer_PagesLoaded starts it again.
            offsetDelayTimer.Stop();
            try
            {
                // Only the oldest queued region is applied and the rest are discarded, so several
                // zoom requests within one 20 ms window lead to a single scroll.
                if (zoomRegions.Count > 0)
                {
                    ZoomRegion Region = zoomRegions.Dequeue();
                    zoomRegions.Clear();
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Kept as the fallback if the page cannot be read, for example when
                        // zoomPageNumber is 0 and the page index would be -1.
                        double x = Viewer.HorizontalOffset;
                        try
                        {
                            FixedPage Page = ((FixedDocument)Viewer.Document).Pages[zoomPageNumber - 1].Child;
                            double scale = Viewer.Zoom / 100;
                            double w = Page.Width * scale;
                            // Offset at which the page's left edge sits when it is centered in the
                            // scroll extent; e.g. extent 2000 and page width 800 at zoom 150 give
                            // w 1200 and x 400, and the region's X offset is added to that.
                            x = (scroller.ExtentWidth - w) / 2;
                        }
                        catch
                        { }
                        scroller.ScrollToHorizontalOffset(x + Region.Offset.X);
                        // The vertical offset is added to the viewer's current vertical position
                        // instead of being computed from the extent.
                        scroller.ScrollToVerticalOffset(Viewer.VerticalOffset + Region.Offset.Y);
                    });
                }
            }
            catch (Exception exc)
            {
                exc.HandleApplicationException();
            }
            finally
            {
                offsetDelayTimer.Start();
            }
        }

        /// <summary>
        /// Scroll target queued by a productivity zoom: Offset is the field's pixel offset at the
        /// new scale and Percent holds that scale as a fraction (1.5 for 150%); only Offset is read
        /// when the region is applied.
        /// </summary>
        private class ZoomRegion
        {
            public Point Offset { get; private set; }
            public double Percent { get; private set; }

            public ZoomRegion(Point offset, double percent)
            {
                Offset = offset;
                Percent = percent;
            }
        }

        /// <summary>
        /// Filled only by the productivity branch of UpdateZoom and drained by
        /// offsetDelayTimer_Tick.
        /// </summary>
        private Queue<ZoomRegion> zoomRegions = new Queue<ZoomRegion>();

        /// <summary>
        /// The ScrollViewer inside the viewer's template, found by walking the visual tree when the
        /// viewer loads or its page views change; null until then.
        /// </summary>
        private ScrollViewer scroller;

        public DocumentViewer(SingleDocumentViewModel singleDocumentViewModel)
        {
            this.singleDocumentViewModel = singleDocumentViewModel;

            // Initialize the delayed loading mechanism
            loadDelayTimer = new DispatcherTimer();
            // A new document waits 200 ms; LoadDelayTimer_Tick stops the timer and loads whatever
            // currentDocument is at that moment, so documents passed over in between are never
            // loaded.
            loadDelayTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);
            loadDelayTimer.Tick += LoadDelayTimer_Tick;

            scrollDelayTimer = new DispatcherTimer();
            // After a load, waits 200 ms before moving to the current page and turning on scroll
            // feedback through initialScrollComplete.
            scrollDelayTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);
            scrollDelayTimer.Tick += ScrollDelayTimer_Tick;

            offsetDelayTimer = new DispatcherTimer();
            // Unlike the other two timers this one is started at once and keeps running, polling
            // zoomRegions every 20 ms.
            offsetDelayTimer.Interval = new TimeSpan(0, 0, 0, 0, 20);
            offsetDelayTimer.Tick += offsetDelayTimer_Tick;
            offsetDelayTimer.Start();

            // Must run before the Viewer and the named overlay elements are used below.
            InitializeComponent();

            this.singleDocumentViewModel.ShowDocumentCommand.RegisterCommand(new DelegateCommand<ShowDocumentCommandArgs>(ShowDocument));

            // Zoom requests are held until DocumentViewer_PagesLoaded resumes execution, since
            // productivity zoom reads FixedPage sizes and adds rectangles to page children.
            this.singleDocumentViewModel.UpdateZoomCommand.SuspendExecution();
            this.singleDocumentViewModel.UpdateZoomCommand.RegisterCommand(new DelegateCommand<DocumentZoom>(UpdateZoom));

            // Kept so that scroll and zoom code can report the selected 1-based page number back
            // to the view model.
            pageSelectionCommand = singleDocumentViewModel.PageSelectedCommand;

            Viewer.Loaded += new RoutedEventHandler(Viewer_Loaded);
            Viewer.Unloaded += new RoutedEventHandler(Viewer_Unloaded);
            Viewer.PageViewsChanged += new EventHandler(Viewer_PageViewsChanged);
            Viewer.SizeChanged += new SizeChangedEventHandler(Viewer_SizeChanged);

            // LayoutUpdated keeps retrying to hide the find toolbar until its host is present in
            // the template.
            Viewer.LayoutUpdated += new EventHandler(Viewer_LayoutUpdated);
            // force initialization, there may not be an update
            ShowDocument(new ShowDocumentCommandArgs(this.singleDocumentViewModel.CurrentDocument, this.singleDocumentViewModel.CurrentPageNumber, false, false, false));

        }
        /// <summary>
        /// Ctrl with the mouse wheel zooms instead of scrolling: a positive delta zooms in, zero or
        /// negative zooms out, and the event is marked handled so the viewer does not scroll as
        /// well.
        /// </summary>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            base.OnPreviewMouseWheel(e);

            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                e.Handled = true;

                ICommand cmd = (e.Delta > 0) ? singleDocumentViewModel.ZoomInCommand : singleDocumentViewModel.ZoomOutCommand;
                if (cmd.CanExecute(null))
                    cmd.Execute(null);
            }
        }

        /// <summary>
        /// Ctrl with plus or minus, on the main keyboard or the keypad, zooms; the key is marked
        /// handled even when the command cannot run, so it goes no further.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && (e.Key == Key.Add || e.Key == Key.OemPlus))
            {
                e.Handled = true;

                if (singleDocumentViewModel.ZoomInCommand.CanExecute())
                    singleDocumentViewModel.ZoomInCommand.Execute();
            }
            else if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && (e.Key == Key.Subtract || e.Key == Key.OemMinus))
            {
                e.Handled = true;
                
                if (singleDocumentViewModel.ZoomOutCommand.CanExecute())
                    singleDocumentViewModel.ZoomOutCommand.Execute();
            }
        }


        #region Update Content/Scroll Position
        /// <summary>
        /// Updates the content of a page when it changes (rotated)
        /// </summary>
        /// <param name="pageViewModel"></param>
        /// <param name="rotation"></param>
        private void UpdatePageContent(PageViewModel pageViewModel, short rotation)
        {
            // Only documents built by LoadDocument are updated; any other or no document leaves
            // the page as it is.
            MyDocument doc = Viewer.Document as MyDocument;
            if (doc == null)
                return;

            // Page numbers are 1-based, paginator indexes 0-based.
            int index = pageViewModel.PageNumber - 1;

            // A rotation of 0 asks the paginator to reload the image unchanged, any other value
            // rotates it by that many degrees; after a plain reload the viewer moves back to the
            // page unless it is already at the viewer's center.
            Application.Current.Dispatcher.Invoke(() =>
            {
            ((MyPaginator)doc.DocumentPaginator).UpdatePage(
                    new UpdateInfo(index,
                            (rotation == 0) ? UpdateState.UpdateImage : UpdateState.RotateImage,
                            rotation));


                if (rotation == 0)
                {
                    if (pageViewModel.PageNumber != GetCenteredPage())
                        Viewer.GoToPage(pageViewModel.PageNumber);
                }
            });
        }

        /// <summary>
        /// Occurs when the document has changed and zooming is finished
        /// </summary>
        private void ScrollDelayTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Stopped first so the timer acts as a one-shot per load.
                scrollDelayTimer.Stop();

                // Skipped while a scroll is itself changing the page, so the viewer does not jump
                // back to a page the user is scrolling away from.
                if (currentDocument != null && currentDocument.CurrentPage != null && !pageChangingFromScroll)
                    Viewer.GoToPage(currentDocument.CurrentPage.PageNumber);

                // From here on scrollViewer_ScrollChanged reports centered pages to the view
                // model; LoadDocument clears this flag for each new document.
                initialScrollComplete = true;
            }
            catch (Exception except)
            {
                except.HandleApplicationException();
            }
        }

        /// <summary>
        /// Hacky way to find the ScrollViewer inside the viewer so that we can figure out when the viewer scrolls.
        /// </summary>
        private void Viewer_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                HideFindToolbar();
                HidePageShadows();

                // DocumentViewer has no zoom-changed event, so a value-changed handler on the Zoom
                // dependency property keeps ActualZoomValue in step; Viewer_Unloaded removes it
                // again.
                DependencyPropertyDescriptor zoomProp = DependencyPropertyDescriptor.FromProperty(System.Windows.Controls.DocumentViewer.ZoomProperty, typeof(System.Windows.Controls.DocumentViewer));
                zoomProp.AddValueChanged(Viewer, new EventHandler(OnZoomChanged));

                // Whichever of this handler and Viewer_PageViewsChanged finds the ScrollViewer
                // first subscribes; the flag keeps ScrollChanged from being subscribed twice.
                if (!scrollChangedHasBeenSubscribed)
                {
                    ScrollViewer scrollViewer = Viewer.GetChildOfType<ScrollViewer>(true);
                    if (scrollViewer != null)
                    {
                        scroller = scrollViewer;
                        scrollChangedHasBeenSubscribed = true;
                        scrollViewer.ScrollChanged += scrollViewer_ScrollChanged;
                    }
                }

                // Left clicks on this Border are filtered by HandlePreviewMouseLeftButtonDown.
                Border border = Viewer.GetChildOfType<Border>(false);

                if (border != null)
                {
                    border.PreviewMouseLeftButtonDown += HandlePreviewMouseLeftButtonDown;
                }


            }
            catch (Exception exc)
            {
                exc.HandleApplicationException();
            }
        }

        /// <summary>
        /// Set once the find toolbar has been hidden, so later layout passes skip the tree search.
        /// </summary>
        private bool hidFindToolbar = false;
        /// <summary>
        /// Set once the shadows beside the content host are hidden; the page shadow pass in
        /// HidePageShadows still runs on every call.
        /// </summary>
        private bool hidShadow = false;
        /// <summary>
        /// Alternates the sign of the small nudge UpdateZoom applies when a productivity zoom would
        /// change Viewer.Zoom by less than 1.
        /// </summary>
        private bool flipFudgeFactor = false;

        private void Viewer_LayoutUpdated(object sender, EventArgs e)
        {
            try
            {
                // Layout updates fire often; the flag turns this into a cheap check once the
                // toolbar is gone, and a hidden viewer is skipped.
                if (!hidFindToolbar && Viewer.Visibility == System.Windows.Visibility.Visible)
                {
                    HideFindToolbar();
                }
            }
            catch (Exception exc)
            {
                exc.HandleApplicationException();
            }
        }

        /// <summary>
        /// Occurs when the document changes
        /// </summary>
        private void Viewer_PageViewsChanged(object sender, EventArgs e)
        {
            try
            {

                // This is too early for page contents.  No pages have been generated yet.
                if (!scrollChangedHasBeenSubscribed)
                {
                    // The ScrollViewer may only exist once page views are created, so the
                    // subscription is tried here as well as on Loaded.
                    ScrollViewer scrollViewer = Viewer.GetChildOfType<ScrollViewer>(true);
                    if (scrollViewer != null)
                    {
                        scrollChangedHasBeenSubscribed = true;
                        scroller = scrollViewer;
                        scrollViewer.ScrollChanged += scrollViewer_ScrollChanged;
                    }
                }
            }
            catch (Exception exc)
            {
                exc.HandleApplicationException();
            }
        }

        /// <summary>
        /// Updates zoom when the width changes, but a fit width zoom has been set.
        /// </summary>
        private void Viewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // Fit width and fit page depend on the viewer's width, fit height and fit page on
                // its height; because of the else, a change in both dimensions still runs
                // UpdateZoom only once, reapplying the stored zoom.
                if ((currentZoomValue != null) && e.WidthChanged && (currentZoomValue.IsFitWidth || currentZoomValue.IsFitPage))
                {
                    UpdateZoom();
                }
                else if ((currentZoomValue != null) && e.HeightChanged && (currentZoomValue.IsFitHeight || currentZoomValue.IsFitPage))
                {
                    UpdateZoom();
                }
            }
            catch (Exception exc)
            {
                exc.HandleApplicationException();
            }
        }

        private void HandlePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The element under the mouse is found; any hit that is not inside a scroll bar
                // marks the press handled, so left clicks do not reach the document content while
                // the scroll bars keep working.
                var border = (Border)sender;
                var result = border.InputHitTest(e.GetPosition(border));
                var element = result as FrameworkElement;

                if (element != null && element.GetParentOfType<System.Windows.Controls.Primitives.ScrollBar>() == null)
                {
                    e.Handled = true;
                }
            }
            catch (Exception exc)
            {
                exc.HandleApplicationException();
            }
        }


        /// <summary>
        /// Occurs when the user scrolls documents
        /// </summary>
        private void scrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                // Before the delayed initial scroll, changes come from loading and are not
                // reported as page selections.
                if (initialScrollComplete)
                {
                    int iPage = GetCenteredPage();
                    // While a productivity zoom is active only reaching the zoomed page is
                    // reported, and that page is refreshed so its zoom field is redrawn; e.g. with
                    // zoom page 3, scrolling through page 2 reports nothing and page 3 reports 3.
                    // With no zoom page every centered page is reported.
                    if ((zoomPageNumber <= 0) || (iPage == zoomPageNumber))
                    {
                        // Raised only for the duration of the command call; ScrollDelayTimer_Tick
                        // skips its GoToPage while it is set.
                        pageChangingFromScroll = true;
                        pageSelectionCommand.Execute(iPage);
                        pageChangingFromScroll = false;
                        if (zoomPageNumber > 0)
                        {
                            RefreshPage(zoomPageNumber);
                        }
                    }
                }
                // Runs on every scroll because newly realized pages bring their own shadow
                // rectangles.
                HidePageShadows();
            }
            catch (Exception exc)
            {
                exc.HandleApplicationException();
            }
        }

        /// <summary>
        /// Occurs when doc viewer is no longer visible and is unloaded from memory
        /// </summary>
        private void Viewer_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Removing with a new delegate works because delegates compare equal by target and
                // method.
                DependencyPropertyDescriptor zoomProp = DependencyPropertyDescriptor.FromProperty(System.Windows.Controls.DocumentViewer.ZoomProperty, typeof(System.Windows.Controls.DocumentViewer));
                zoomProp.RemoveValueChanged(Viewer, new EventHandler(OnZoomChanged));
                // Do these when the viewer is no longer in memory
                if (scrollChangedHasBeenSubscribed)
                {
                    // The flag is reset so that a later Loaded or PageViewsChanged subscribes
                    // again.
                    ScrollViewer scrollViewer = Viewer.GetChildOfType<ScrollViewer>(true);
                    scrollViewer.ScrollChanged -= scrollViewer_ScrollChanged;
                    scrollChangedHasBeenSubscribed = false;
                }
            }
            catch (Exception exc)
            {
                exc.HandleApplicationException();
            }
        }


        #endregion

        #region Hide Extra Controls in DocViewer
        private void HidePageShadows()
        {
            if (!hidShadow)
            {
                // Shadow rectangles in the DockPanels beside the content host are hidden once;
                // each is renamed so it can be told apart from other rectangles.
                ScrollViewer host = Viewer.GetChildWithName("PART_ContentHost", true) as ScrollViewer;
                if (host != null)
                {
                    foreach (DockPanel dockPanel in host.Parent.GetChildrenOfType<DockPanel>(false, false))
                    {
                        Rectangle shadow = dockPanel.GetChildOfType<Rectangle>(false);
                        // Hidden rather than collapsed, so the rectangle keeps its layout space
                        // and the pages do not shift.
                        shadow.Visibility = System.Windows.Visibility.Hidden;

                        // We don't want other rectangles to be changed.
                        shadow.Name = "ViewerShadow";
                    }

                    hidShadow = true;
                }
            }

            // NOTE insane huge hack to hide (but still display) the shadows
            foreach (Rectangle r in Viewer.GetChildWithName(@"DocumentGrid", true).GetChildrenOfType<Rectangle>(false, true))
            {
                // Rectangles named ZoomField are the productivity zoom markers added by UpdateZoom
                // and must stay visible; every other rectangle in the document grid is renamed and
                // hidden.
                if (r.Name != @"ZoomField")
                {
                    r.Name = "PageShadow";
                    r.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Hides the Find toolbar from the reader control
        /// </summary>
        private void HideFindToolbar()
        {
            if (hidFindToolbar)
            {
                return;
            }

            try
            {
                // The host is found by its template part name and the ContentControls under the
                // same parent are hidden; if the host is not in the tree yet the flag stays false
                // and Viewer_LayoutUpdated tries again.
                System.Windows.FrameworkElement findToolbarHost =
                   Viewer.GetChildWithName(@"PART_FindToolBarHost", true);
                if (findToolbarHost != null)
                {
                    foreach (FrameworkElement findToolbar in
                        findToolbarHost.Parent.GetChildrenOfType<System.Windows.Controls.ContentControl>(false, false))
                    {
                        findToolbar.Visibility = System.Windows.Visibility.Hidden;
                    }

                    hidFindToolbar = true;
                }
            }
            catch (Exception exc)
            {
                exc.HandleApplicationException();
            }
        }

        #endregion

        #region Zoom Methods
        /// <summary>
        /// Need to create a new event handler in order to sync the Viewer's Zoom dependency property and 
        /// the DocumentZoom.ActualZoomValue view model property in the event the Viewer's Zoom property 
        /// changes as a result of the Viewer resizing or the Page being rendered. This will ensure that 
        /// the DocumentZoom displays the correct zoom percent in the status bar.
        /// </summary>
        private void OnZoomChanged(object sender, EventArgs e)
        {
            singleDocumentViewModel.ActualZoomValue = Viewer.Zoom;
        }

        private void RefreshPage(int pageNumber = -1)
        {
            // -1 means the viewer's master page, the one it is showing; page numbers of 0 or below
            // are then ignored, and 1-based numbers become paginator indexes.
            if (pageNumber == -1)
                pageNumber = Viewer.MasterPageNumber;

            if (pageNumber > 0 && Viewer.Document != null)
                ((MyPaginator)Viewer.Document.DocumentPaginator).RefreshPage(pageNumber - 1);
        }

        /// <summary>
        /// Updates the doc zoom value
        /// </summary>
        private void UpdateZoom(DocumentZoom zoom = null)
        {
            // Nothing to zoom until LoadDocument has assigned a document.
            if (Viewer.Document == null)
                return;

            try
            {
                FixedPage origPage;
                FixedDocument doc = Viewer.Document as FixedDocument;
                MyPaginator paginator = ((MyPaginator)Viewer.Document.DocumentPaginator);

                // The rectangle from the previous productivity zoom is removed first, while
                // zoomPageNumber still names its page, so a page never carries more than one zoom
                // field.
                if (zoomPageNumber > 0 && zoomPageNumber <= doc.Pages.Count)
                {
                    // Remove productivity rectangle from the last page.
                    origPage = doc.Pages[zoomPageNumber - 1].Child;
                    var rect = (Rectangle)origPage.GetChildWithName("ZoomField", false);
                    if (rect != null)
                        origPage.Children.Remove(rect);
                }

                // Viewer_SizeChanged calls without a value: the last applied zoom is reapplied, or
                // the view model's zoom when none has been applied yet.
                if (zoom == null) // First time in
                {
                    if (currentZoomValue == null)
                        currentZoomValue = (DocumentZoom)singleDocumentViewModel.ZoomValue;
                    zoom = currentZoomValue;
                }
                else
                {
                    currentZoomValue = zoom;
                }

                if (zoom == null)
                    return;

                // Cleared so that a zoom that is not a productivity zoom ends the page gating in
                // scrollViewer_ScrollChanged; the productivity branch sets it again.
                zoomPageNumber = 0;
                if (zoom.IsFitPage)
                {
                    // Fit page shows one whole page across.
                    Viewer.FitToMaxPagesAcross(1);
                }
                else if (zoom.IsFitWidth)
                {
                    Viewer.FitToWidth();
                }
                else if (zoom.IsFitHeight)
                {
                    Viewer.FitToHeight();
                }
                else if (!zoom.IsZoomField)
                {
                    // Fixed percentage; a custom value takes precedence over the preset.
                    Viewer.Zoom = zoom.IsCustomZoom ? (double)zoom.CustomZoom : (double)zoom.Percent;
                }
                else // Productivity zoom
                {
                    // Starting scale as a fraction, e.g. 125 becomes 1.25; replaced below when the
                    // zoom names a field area.
                    double scale = (zoom.IsCustomZoom ? (double)zoom.CustomZoom : (double)zoom.Percent) / 100;

                    zoomPageNumber = zoom.Page;

                    // Page 0 or below targets the page currently shown; a page beyond the document
                    // ends the zoom before anything is drawn.
                    if (zoom.Page <= 0) // 0 is current page also
                        zoomPageNumber = Viewer.MasterPageNumber;
                    else if (zoom.Page > doc.Pages.Count)
                        return;

                    double height = 0;
                    double width = 0;
                    double top = 0;
                    double left = 0;
                    double offsetX = 0;
                    double offsetY = 0;
                    double adjOffsetX = 0;
                    double adjOffsetY = 0;

                    if (doc.Pages.Count > 0)
                    {
                        FixedPage page = doc.Pages[zoomPageNumber - 1].Child;
                        double pageHeight = page.Height;
                        double pageWidth = page.Width;

                        // if not fraction, check actual
                        if (zoom.WidthFraction > 0 && zoom.HeightFraction > 0)
                        {
                            // Fractions are of the page size, so 0.5 of an 800-wide page is 400;
                            // fractions win over absolute sizes, and with neither the field stays
                            // 0 by 0 and no rectangle is drawn.
                            height = pageHeight * zoom.HeightFraction;
                            width = pageWidth * zoom.WidthFraction;
                        }
                        else if (zoom.Width > 0 && zoom.Height > 0)
                        {
                            height = zoom.Height;
                            width = zoom.Width;
                        }

                        // Position uses fractions if either is positive, otherwise absolute values
                        // if either is positive; otherwise the field stays at the page origin.
                        if (zoom.LeftFraction > 0 || zoom.TopFraction > 0)
                        {
                            top = pageHeight * zoom.TopFraction;
                            left = pageWidth * zoom.LeftFraction;
                        }
                        else if (zoom.Left > 0 || zoom.Top > 0)
                        {
                            top = zoom.Top;
                            left = zoom.Left;
                        }

                        // A field running past the right or bottom edge is moved back inside; e.g.
                        // width 300 at left 600 on an 800-wide page gives left 500.
                        if (left + width > pageWidth)
                            left = pageWidth - width;

                        if (top + height > pageHeight)
                            top = pageHeight - height;

                        if (height > 0 && width > 0)
                        {
                            // Get smaller scalar and add productivity rectangle
                            double scalarWidth = Viewer.ViewportWidth / width;
                            double scalarHeight = Viewer.ViewportHeight / height;
                            // The smaller of the two viewport-to-field ratios makes the whole
                            // field fit; e.g. viewport 1000 by 700 and field 400 by 200 give
                            // ratios 2.5 and 3.5, so scale is 2.5.
                            scale = (scalarWidth > scalarHeight) ? scalarHeight : scalarWidth;

                            // Drawn on the page itself at the field's page coordinates and named
                            // ZoomField, so HidePageShadows leaves it visible and the next
                            // UpdateZoom can find and remove it.
                            Rectangle r = new Rectangle();
                            r.Stroke = new SolidColorBrush(System.Windows.Media.Colors.Black);
                            r.StrokeDashArray = new DoubleCollection();
                            r.StrokeDashArray.Add(4);
                            r.StrokeDashArray.Add(2);
                            r.StrokeThickness = 1;
                            r.Margin = new Thickness(left, top, 0, 0);
                            r.Width = width;
                            r.Height = height;
                            r.Fill = new SolidColorBrush(zoom.Color);
                            // The opacity is set on the brush, so only the fill is half
                            // transparent while the dashed stroke stays solid.
                            r.Fill.Opacity = 0.5;
                            r.Name = "ZoomField";
                            page.Children.Add(r);
                        }

                        if (zoom.Multiplier > 0)
                        {
                            // Multiplier is a percentage of the fitted scale, e.g. 80 turns 2.5
                            // into 2.0; half of the smaller leftover margin is then taken off both
                            // offsets. With viewport 1000 by 700 and field 400 by 200 at 2.0, the
                            // leftovers are 300 and 200, so both offsets shrink by 100.
                            scale = scale * zoom.Multiplier / 100;

                            double heightDif = Viewer.ViewportHeight - (height * scale);
                            double widthDif = Viewer.ViewportWidth - (width * scale);

                            double pixelsToCenter = (heightDif > widthDif) ? widthDif / 2 : heightDif / 2;

                            adjOffsetY = pixelsToCenter;
                            adjOffsetX = pixelsToCenter;
                        }

                    }

                    // Viewer.Zoom works in percent.
                    double newZoomValue = scale * 100;

                    // Fudge factor to force update on tiny zoom changes
                    // (Pixel rounding is inconsistent after page rotation)
                    if (Math.Abs(newZoomValue - Viewer.Zoom) < 1.0)
                    {
                        // Changes under 1 percent are nudged by 0.05 in alternating directions so
                        // that repeating a zoom still changes the value, and scale follows so
                        // offsets match; e.g. current 200 and new 200.3 give 200.35 on the first
                        // call and 200.25 on the next.
                        double fudge = flipFudgeFactor ? 0.05 : -0.05;
                        newZoomValue -= fudge;
                        scale -= fudge / 100;
                        flipFudgeFactor = !flipFudgeFactor;
                    }

                    // When the zoomed page is not the one shown, the view model selects it and the
                    // viewer moves there; otherwise the page is refreshed so the new rectangle is
                    // drawn.
                    if (zoomPageNumber != Viewer.MasterPageNumber)
                    {
                        // The page count comes from the view model's document, which ought to
                        // match the loaded pages.
                        if (zoomPageNumber <= currentDocument.Pages.Count)
                        {
                            pageSelectionCommand.Execute(zoomPageNumber);
                            Viewer.GoToPage(zoomPageNumber);
                        }
                        else
                        {
                            // On this case, there is a mismatch between the information stored in the capture database and the 
                            // real electronic document loaded into the Viewer. It is possible that the electronic document
                            // is corrupted, so we need to stop here without propagating the exception.
                            return;
                        }
                    }
                    else
                    {
                        paginator.RefreshPage(zoomPageNumber - 1);
                    }


                    // The field's top-left at the new scale, less the margin from the multiplier
                    // step; offsets under 0.05, negatives included, become 0.
                    offsetX = (left * scale) - adjOffsetX;
                    offsetY = (top * scale) - adjOffsetY;

                    double usedOffsetX = (offsetX < .05) ? 0 : offsetX;
                    double usedOffsetY = (offsetY < .05) ? 0 : offsetY;

                    // The scroll is applied by offsetDelayTimer_Tick on a later dispatcher tick,
                    // after the new zoom below has been set.
                    zoomRegions.Enqueue(new ZoomRegion(new Point(usedOffsetX, usedOffsetY), scale));

                    Viewer.Zoom = newZoomValue;

                    // The view model receives the resulting plain percentage instead of the field
                    // request.
                    zoom = new DocumentZoom(newZoomValue);
                }

                // Reached by each path that applies a zoom; the early returns leave the view
                // model's zoom value as it was.
                singleDocumentViewModel.SetZoomValue(zoom);
            }
            catch (Exception exc)
            {
                exc.HandleApplicationException();
            }
        }

        #endregion

        #region ShowDocument
        /// <summary>
        /// Shows the next document
        /// </summary>
        /// <param name="args"></param>
        private void ShowDocument(ShowDocumentCommandArgs args)
        {
            try
            {
                bool bNewDocument = false;
                bool bNewPage = false;
                // A refresh can come from the caller or, below, from a rotation mismatch between
                // the page and its image.
                bool bRefreshPage = args.RefreshPage;
                DocumentViewModel nextDoc = args.Document;
                int nextPageNumber = args.PageNumber;

                // Compared by reference, so a different instance of the same document still counts
                // as new and is reloaded.
                if (nextDoc != currentDocument || args.RefreshDocument)
                {
                    currentDocument = nextDoc;
                    bNewDocument = true;

                    OnCurrentDocumentChanged();
                }

                if (currentDocument != null)
                {
                    // Passing false gives -1 when no page view is at the viewer's center, so the
                    // request then always counts as a page change.
                    int curPage = GetCenteredPage(false);
                    // skip this if current page is the same page
                    if (curPage != nextPageNumber)
                        bNewPage = true;
                }

                if (bNewDocument)
                {
                    if (currentDocument != null)
                    {
                        // A new document is loaded by the delay timer, and the offset timer pauses
                        // until its pages load; clearing the document empties the viewer at once.
                        loadDelayTimer.Start();
                        offsetDelayTimer.Stop();
                    }
                    else
                    {
                        loadDelayTimer.Stop();
                        offsetDelayTimer.Stop();
                        LoadDocument();
                    }
                }
                else
                {
                    if (Viewer.Document != null)
                    {
                        // Both lists use the 1-based page number minus 1; LoadDocument adds one
                        // entry to each per view model page so they stay aligned.
                        MyDocument.PageInfo imagePage = ((MyDocument)Viewer.Document).Images[nextPageNumber - 1];
                        PageViewModel newPage = currentDocument.Pages[nextPageNumber - 1];
                        short rotation = args.Rotation;

                        if (imagePage.CurrentImageRotation != newPage.CurrentRotation)
                        {
                            // Only the difference from the image's current rotation is applied,
                            // with 360 added when negative; e.g. image at 270 and page at 90 gives
                            // -180, then 180.
                            short newRotation = (short)(newPage.CurrentRotation - imagePage.CurrentImageRotation);

                            if (newRotation < 0)
                                newRotation = (short)(360 + newRotation);

                            rotation = newRotation;
                            // The image's recorded rotation is brought up to date before the page
                            // is redrawn.
                            imagePage.CurrentImageRotation = newPage.CurrentRotation;
                            bRefreshPage = true;
                        }
                        if (bRefreshPage)
                        {
                            // A refresh takes priority over moving; UpdatePageContent itself
                            // returns to the page after a plain reload.
                            UpdatePageContent(currentDocument.Pages[nextPageNumber - 1], rotation);
                        }
                        else if (bNewPage)
                        {
                            Viewer.GoToPage(nextPageNumber);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                exc.HandleApplicationException();
            }
        }

        private void OnCurrentDocumentChanged()
        {
            // A loading message covers the wait for the delayed load; with no document the
            // empty-selection message shows instead.
            if (currentDocument != null)
            {
                NoDocumentSelected.Visibility = System.Windows.Visibility.Hidden;
                Viewer.Visibility = System.Windows.Visibility.Hidden;
                NoPages.Visibility = System.Windows.Visibility.Hidden;
                LoadingMessage.Visibility = System.Windows.Visibility.Visible;
                EDoc.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                Viewer.Visibility = System.Windows.Visibility.Hidden;
                NoPages.Visibility = System.Windows.Visibility.Hidden;
                LoadingMessage.Visibility = System.Windows.Visibility.Hidden;
                NoDocumentSelected.Visibility = System.Windows.Visibility.Visible;
                EDoc.Visibility = System.Windows.Visibility.Hidden;
            }

        }

        /// <summary>
        /// Delay just enough to load the doc so that if they user is clicking several docs in quick succession
        /// The viewer won't have to load a doc for each doc that they click, but just for the last one.
        /// </summary>
        private void LoadDelayTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                loadDelayTimer.Stop();

                // Load the doc
                LoadDocument();
            }
            catch (Exception exc)
            {
                exc.HandleApplicationException();
            }
        }

        private void LoadDocument()
        {
            if (currentDocument != null)
            {
                // Scroll feedback stays off until ScrollDelayTimer_Tick runs after this load.
                initialScrollComplete = false;

                LoadingMessage.Visibility = System.Windows.Visibility.Hidden;
                // Documents with pages show the viewer; otherwise an electronic file shows EDoc
                // and anything else shows NoPages. The page document is built in every case.
                if (currentDocument.HasPages)
                {
                    Viewer.Visibility = System.Windows.Visibility.Visible;
                }
                else if (!String.IsNullOrEmpty(currentDocument.Document.ElectronicDocumentFile))
                {
                    EDoc.Visibility = System.Windows.Visibility.Visible;
                    NoPages.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    NoPages.Visibility = System.Windows.Visibility.Visible;
                    EDoc.Visibility = System.Windows.Visibility.Hidden;
                }

                // Create a new Document to hold the images
                MyDocument doc = new MyDocument();
                ((MyPaginator)doc.DocumentPaginator).PagesLoaded += DocumentViewer_PagesLoaded;
                ((MyPaginator)doc.DocumentPaginator).BeginPageLoad += DocumentViewer_BeginPageLoad;
                ((MyPaginator)doc.DocumentPaginator).EndPageLoad += DocumentViewer_EndPageLoad;
                // Add the images to the Document
                foreach (PageViewModel page in currentDocument.Pages)
                {
                    // Pages whose image file is missing get an empty placeholder, so Images and
                    // Pages keep one entry per view model page and page numbers stay aligned.
                    PageContent pc = GeneratePage(page);
                    if (pc != null)
                    {
                        // The size comes from the FixedPage, which GeneratePage sized from the
                        // decoded bitmap; rotation starts at 0.
                        doc.Images.Add(new MyDocument.PageInfo(page.Page.ImageFile, new Size(pc.Child.Width, pc.Child.Height), 0));
                        doc.Pages.Add(pc);
                    }
                    else
                    {
                        doc.Images.Add(new MyDocument.PageInfo(string.Empty, doc.PageSize, 0));
                        doc.Pages.Add(new PageContent());
                    }

                }

                // The current page, or 1 when the document has none.
                int gotoPage = (currentDocument != null && currentDocument.CurrentPage != null) ? currentDocument.CurrentPage.PageNumber : 1;

                // Remove the document from the viewer... this appears to be necessary, or the
                // viewer control might put up its own loading screen. But just setting it
                // to null appear to be enough.

                Viewer.Document = null;

                // Assign the document to the viewer
                Viewer.Document = doc;

                // Move the view to the current page
                Viewer.GoToPage(gotoPage);

                // Start the delayed timer
                scrollDelayTimer.Stop();
                // Stopped and started so the 200 ms count begins from this load.
                scrollDelayTimer.Start();

                // The focus ID is built from the document's ID and cleared when there is no
                // document.
                singleDocumentViewModel.DocumentViewerFocusID =
                    "DocumentViewer_" + currentDocument.Document.ID;
            }
            else
            {
                Viewer.Document = null;
                scrollDelayTimer.Stop();
                singleDocumentViewModel.DocumentViewerFocusID = null;
            }
        }

        private void DocumentViewer_BeginPageLoad(object sender, EventArgs e)
        {
            try
            {
                // Zoom is disabled while the paginator loads pages and enabled again by
                // DocumentViewer_EndPageLoad; exceptions in both callbacks are ignored.
                singleDocumentViewModel.DisableZoom();
            }
            catch
            { }
        }

        private void DocumentViewer_EndPageLoad(object sender, EventArgs e)
        {
            try
            {
                singleDocumentViewModel.EnableZoom();
            }
            catch
            { }
        }


        private void DocumentViewer_PagesLoaded(object sender, EventArgs e)
        {

            //DON'T do this until paginator says it is ready
            //which really means PageContent.Child's are loaded
            singleDocumentViewModel.UpdateZoomCommand.ResumeExecution();
            // Restarts the offset timer that ShowDocument paused for the new document.
            offsetDelayTimer.Start();
        }

        /// <summary>
        /// Generates a page for the doc viewer
        /// </summary>
        /// <param name="pageVM"></param>
        /// <returns></returns>
        private PageContent GeneratePage(PageViewModel pageVM)
        {
            // Only an existing image file yields a page; null tells LoadDocument to add a
            // placeholder.
            if (!String.IsNullOrEmpty(pageVM.ImageFile) && File.Exists(pageVM.ImageFile))
            {
                FixedPage fp = new FixedPage();
                fp.HorizontalAlignment = HorizontalAlignment.Left;
                fp.VerticalAlignment = VerticalAlignment.Top;

                PageContent pc = new PageContent();
                // The page view model becomes the data context, so the shared PageContextMenu
                // resource works on the page it was opened on.
                fp.DataContext = pageVM;
                fp.ContextMenu = (ContextMenu)Resources["PageContextMenu"];
                BitmapDecoder img;
                using (FileStream fs = new FileStream(pageVM.ImageFile, FileMode.Open, FileAccess.Read))
                {
                    // OnLoad caching reads the whole image while the stream is open, so the file
                    // is closed straight after; the first frame's size, in device-independent
                    // units, sizes the page.
                    img = BitmapDecoder.Create(fs, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                }
                BitmapFrame bF = img.Frames[0];
                fp.Height = bF.Height;
                fp.Width = bF.Width;

                pc.Child = fp;
                return pc;
            }
            return null;
        }
        private int GetCenteredPage(bool useCurrentPageAsDefault = true)
        {
            if (currentDocument != null && currentDocument.CurrentPage != null)
            {
                // The page under the viewer's center counts as current, and its 0-based number is
                // returned 1-based. With no document or current page the result is 1; with no page
                // at the center it is the view model's current page, or -1 when the caller passes
                // false.
                Point center = new Point(Viewer.ActualWidth / 2, Viewer.ActualHeight / 2);

                DocumentPageView v = GetPageAtPoint(center);
                if (v != null)
                {
                    return v.PageNumber + 1;
                }
                else if (useCurrentPageAsDefault)
                {
                    return currentDocument.CurrentPage.PageNumber;
                }
                return -1;
            }
            return 1;
        }

        /// <summary>
        /// Get the DocumentPageView at the given point
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        private DocumentPageView GetPageAtPoint(Point point)
        {
            // The hit is some visual on the page; walking up to the DocumentGridPage container and
            // then down to its DocumentPageView yields the page.
            FrameworkElement v = Viewer.InputHitTest(point) as FrameworkElement;
            if (v != null)
            {
                // v is not the FixedPage in this case, but some other element
                // on the FixedPage.
                DependencyObject o = v.GetParentOfType("DocumentGridPage", true);
                if (o != null)
                {
                    DocumentPageView pageView = o.GetChildOfType<DocumentPageView>(true);

                    if (pageView != null)
                        return pageView;
                }
            }

            return null;
        }

        /// <summary>
        /// True once the delayed first scroll after a load has run; gates page selection from
        /// scrolling.
        /// </summary>
        private bool initialScrollComplete;
        /// <summary>
        /// Whether scrollViewer_ScrollChanged is attached to scroller.
        /// </summary>
        private bool scrollChangedHasBeenSubscribed;
        private bool pageChangingFromScroll;
        /// <summary>
        /// Document currently shown or waiting to load; set by ShowDocument and read by
        /// LoadDocument when the delay elapses.
        /// </summary>
        private DocumentViewModel currentDocument;
        /// <summary>
        /// Last zoom applied, reapplied when the viewer's size changes.
        /// </summary>
        private DocumentZoom currentZoomValue;

        private DelegateCommand<object> pageSelectionCommand;

        /// <summary>
        /// 1-based page of the active productivity zoom; 0 after any other zoom.
        /// </summary>
        private int zoomPageNumber = 0;

        #endregion
    }
}
