/*
 * Hosts a toolbar and an image view that show one page of a PDF form at a time, with field
 * rectangles drawn over the page. Initialize takes ownership of a PDFFormImages source, sets up
 * paging and zoom, and applies the enabled and selected field lists. Page images may arrive late:
 * LoadCurrentPage shows a placeholder and queues loading, and the ImageLoaded callback later calls
 * LoadImage, which moves itself onto the UI thread. Field status changes made through the context
 * menu or the select-all button are written into the page subjects and reported through events.
 * The zoom choice is kept in one field and reapplied to each new image.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Collections;

namespace Obnevio.QuickFields.Processes.PDF.UI
{
    public class PDFFormImageControl : RtlUserControl
    {
        #region Enums

        /// <summary>
        /// Each value is a zoom percentage, with 0 standing for "fit to window". The toolbar lists
        /// these in Enum.GetValues order, which sorts by value, so PercentFit comes first and the
        /// percentages follow in rising order; ZoomIn and ZoomOut depend on that order.
        /// </summary>
        enum ZoomFactor
        {
            // for display use SR names
            [SRDisplayName("ZoomFactor_Percent25")]
            Percent25 = 25,
            [SRDisplayName("ZoomFactor_Percent50")]
            Percent50 = 50,
            [SRDisplayName("ZoomFactor_Percent75")]
            Percent75 = 75,
            [SRDisplayName("ZoomFactor_Percent100")]
            Percent100 = 100,
            [SRDisplayName("ZoomFactor_Percent200")]
            Percent200 = 200,
            [SRDisplayName("ZoomFactor_Percent300")]
            Percent300 = 300,
            [SRDisplayName("ZoomFactor_Percent400")]
            Percent400 = 400,
            [SRDisplayName("ZoomFactor_PercentFit")]
            PercentFit = 0
        }

        #endregion // Enums

        #region Fields

        /// <summary>
        /// Page images and field subjects for the document on display; the control owns it and
        /// disposes it in Clear, so a collection passed to Initialize is disposed on the next
        /// Initialize or on Dispose.
        /// </summary>
        PDFFormImages pdfFormImages;

        /// <summary>
        /// One-based page number on display; 0 after Clear, which is what lets the first
        /// SetCurrentPage after Initialize always load a page.
        /// </summary>
        int currentPage;
        /// <summary>
        /// Page count of the loaded document; 0 before Initialize or when the document has no
        /// pages.
        /// </summary>
        int totalPage;
        /// <summary>
        /// Set while UpdateSelectAllButtonCheckState changes the button so that
        /// uxSelectAll_CheckedChanged does not treat the change as a user click and rewrite every
        /// field.
        /// </summary>
        bool updatingSelectAllButton;
        /// <summary>
        /// Set at the end of Initialize; OnResize refits only after this, once an image and zoom
        /// list exist.
        /// </summary>
        bool initialized;
        /// <summary>
        /// Zoom choice that is reapplied to each newly loaded page image; starts as fit-to-window.
        /// </summary>
        ZoomFactor zoom = ZoomFactor.PercentFit;

        #endregion // Fields

        private IContainer components;
        private ToolStrip uxLayout;
        private ToolStripButton uxMoving;
        private ToolStripButton uxSelection;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton uxZoomIn;
        private ToolStripButton uxZoomOut;
        private ToolStripComboBox uxZoomScale;
        private ImageControl uxImage;
        private ContextMenuStrip uxImageContextMenu;
        private ToolStripMenuItem uxEditField;
        private ToolStripMenuItem uxEnableField;
        private ToolStripButton uxSelectAll;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton uxPreviousPage;
        private ToolStripButton uxFirstPage;
        private ToolStripButton uxLastPage;
        private ToolStripTextBox uxPage;
        private ToolStripButton uxNextPage;


        /// <summary>
        /// Raised when click "Edit Field"
        /// </summary>
        public event EventHandler BeginEditField;

        /// <summary>
        /// Raised when the status of the selected fields are changed.
        /// </summary>
        public event EventHandler<ChangedEventArgs<PDFFieldStatus>> SelectedFieldsStatusChanged;

        /// <summary>
        /// Raised when the status of all fields are changed.
        /// </summary>
        public event EventHandler<ChangedEventArgs<PDFFieldStatus>> AllFieldsStatusChanged;

        /// <summary>
        /// Raised when ctrl-A is pressed.
        /// </summary>
        public event EventHandler<EventArgs> SelectAll;

        /// <summary>
        /// Raised when page is changed.
        /// </summary>
        public event EventHandler<ChangedEventArgs<int>> PageChanged;

        private ToolStripLabel uxTotalPages;

        /// <summary>
        /// Subjects of the current page. Returns null when no document is loaded, and a new empty
        /// collection when the page has none, so changes made to that empty collection are not kept
        /// between calls.
        /// </summary>
        ImageSubjectCollection CurrentPageImageSubjects
        {
            get
            {
                ImageSubjectCollection imageSubjectCollection = null;
                if (pdfFormImages != null && !pdfFormImages.TryGetPageImageSubjects(currentPage, out imageSubjectCollection))
                    imageSubjectCollection = new ImageSubjectCollection();
                return imageSubjectCollection;
            }
        }

        /// <summary>
        /// Current zoom of the image as a whole percentage, truncated: a fit zoom of 0.678 gives
        /// 67. ZoomIn and ZoomOut compare the list entries against this value.
        /// </summary>
        int ZoomValue
        {
            get
            {
                return (int)(uxImage.ZoomFactor * 100);
            }
        }

        /// <summary>
        /// When true, the image context menu is cancelled before it opens, so fields cannot be
        /// enabled or edited from it.
        /// </summary>
        internal bool ReadOnly { get; set; }


        /// <summary>
        /// Stores the choice and applies it to the image. For a fixed percentage it also enables or
        /// disables the zoom buttons at the 25 and 400 limits. Fit mode leaves those buttons as
        /// they are.
        /// </summary>
        ZoomFactor Zoom
        {
            get { return zoom; }
            set
            {
                zoom = value;
                double zoomFactor;
                if (value == ZoomFactor.PercentFit)
                {
                    // Fit mode uses the factor the image control reports for its current size;
                    // OnResize recomputes it as the window changes.
                    zoomFactor = uxImage.ZoomFactorFit;
                    uxZoomScale.Text = Resources.ZoomFactor_PercentFit;
                }
                else
                {
                    // Example: Percent200 gives 2.0. That is below the 400 limit, so zoom in stays
                    // enabled, and it is above 25, so zoom out stays enabled too.
                    zoomFactor = (int)value / 100.0;
                    if (ZoomFactorTooLarge(zoomFactor))
                        uxZoomIn.Enabled = false;
                    else
                        uxZoomIn.Enabled = true;
                    if (ZoomFactorTooSmall(zoomFactor))
                        uxZoomOut.Enabled = false;
                    else
                        uxZoomOut.Enabled = true;
                    // Adding 0.5 before the cast rounds to the nearest percent instead of
                    // truncating, so a factor stored as 0.7499999 still shows as 75.
                    uxZoomScale.Text = string.Format(Resources.ZoomFactorFormat, (int)(zoomFactor * 100 + 0.5));
                }
                uxImage.ZoomFactor = zoomFactor;
            }
        }



        /// <summary>
        /// Constructor 
        /// </summary>
        public PDFFormImageControl()
        {
            // The designer builds the controls first; the icons and the starting mode need them.
            // Select mode here matches uxSelection, which the designer starts checked.
            InitializeComponent();
            InitToolStripImages();
            uxImage.SetControlMode(ImageControlMode.SelectMode);

            // Leaves the toolbar and page navigation disabled and no document loaded until
            // Initialize is called.
            Clear();
        }

        /// <summary>
        /// Swaps only the images; the Click handlers stay on their own buttons, so each button
        /// keeps its action and only its icon changes.
        /// </summary>
        private void SwapButtons(ToolStripButton button1, ToolStripButton button2)
        {
            var temp = button1.Image;
            button1.Image = button2.Image;
            button2.Image = temp;
        }

        /// <summary>
        /// Initializes the UI with the specified PDF form images.
        /// </summary>
        /// <param name="pdfFormImages"></param>
        public void Initialize(PDFFormImages pdfFormImages, int initPage, ReadOnlyCollection<string> enabledFields, ReadOnlyCollection<string> selectedFields)
        {
            // In a right-to-left layout the toolbar order is mirrored, so the arrow icons of the
            // previous/next and first/last pairs are exchanged to point the right way.
            if (this.uxLayout.GetRightToLeftSetting() == RightToLeft.Yes)
            {
                SwapButtons(uxPreviousPage, uxNextPage);
                SwapButtons(uxFirstPage, uxLastPage);
            }
            // Disposes any earlier document and removes the handlers on the image, so the
            // AttachEvents call below does not subscribe them a second time.
            Clear();

            // We need to rename the command so it reads "Edit Field ..." instead of "Edit Field...".
            uxEditField.Text = Resources.EditPDFValueReaderCommand;

            // A null argument becomes an empty collection, so the rest of the control can rely on
            // pdfFormImages being set; with zero pages the toolbar stays disabled.
            if (pdfFormImages == null)
                this.pdfFormImages = new PDFFormImages();
            else
                this.pdfFormImages = pdfFormImages;
            totalPage = this.pdfFormImages.Count;
            // Navigation is enabled only for two or more pages; LoadCurrentPage then disables the
            // buttons that point past either end.
            EnablePageNavigation(totalPage > 1);

            if (totalPage > 0)
            {
                uxTotalPages.Text = string.Format(Resources.PDFFilePageFormat, totalPage.ToString());
                uxLayout.Enabled = true;
                this.pdfFormImages.AttachImageSubjectsZoomFactorChangedEvent(uxImage);

                // The list is filled with the change handler detached; selecting index 0
                // afterwards (fit to window) fires the handler once and applies that zoom.
                LoadZoomFactors();
                uxZoomScale.SelectedIndex = 0;
                // Throws ArgumentOutOfRangeException when initPage is outside 1..totalPage.
                // Because Clear set currentPage to 0, a valid page is always loaded here.
                SetCurrentPage(initPage);
            }
            // The enabled and selected lists are applied to the current page's subjects only.
            UpdateFieldsStatus(enabledFields);
            UpdateSelectedFields(selectedFields, null);

            AttachEvents();
            initialized = true;
        }

        /// <summary>
        /// Get selected fields in the current page.
        /// </summary>
        /// <returns></returns>
        public ReadOnlyCollection<string> GetSelectedFields()
        {
            // Result when in pan mode or when the page has no subjects: an empty list, not null.
            var fields = new List<string>().AsReadOnly();
            ImageSubjectCollection imageSubjectCollection;
            if (uxImage.ControlMode == ImageControlMode.SelectMode && pdfFormImages.TryGetPageImageSubjects(currentPage, out imageSubjectCollection))
                fields = imageSubjectCollection.SelectedSubjects;
            return fields;
        }

        /// <summary>
        /// Update the status of the input fields.
        /// </summary>
        /// <param name="statusChangedFields">the fields whose identifiers are in the list will be Enabled and the others wll be Disabled</param>
        public void UpdateFieldsStatus(ReadOnlyCollection<string> statusChangedFields)
        {
            // Every PDF field on the current page is set: enabled when its name is in the list,
            // disabled otherwise. Other subject types are left unchanged.
            foreach (var imageSub in CurrentPageImageSubjects)
            {
                if (imageSub is PDFFieldImageSubject)
                {
                    var pdfField = (PDFFieldImageSubject)imageSub;
                    if (statusChangedFields.Contains(pdfField.GetSubjectName()))
                        pdfField.Status = PDFFieldStatus.Enable;
                    else
                        pdfField.Status = PDFFieldStatus.Disable;
                }
            }
            uxImage.Refresh();
            // The select-all button reflects every page, so its check state is recomputed after
            // any status change.
            UpdateSelectAllButtonCheckState();
        }

        /// <summary>
        /// Updates the selected fields.
        /// </summary>
        /// <param name="selectedFields">the fields whose identifiers are in the list will be selected and the others will not</param>
        /// <param name="focusedField">the field that will be focused in the selected fields.</param>
        public void UpdateSelectedFields(ReadOnlyCollection<string> selectedFields, string focusedField)
        {
            // Guards the case where no document is loaded and the property returns null.
            if (CurrentPageImageSubjects != null)
                CurrentPageImageSubjects.SetSelectedSubjects(selectedFields, focusedField);
            uxImage.Refresh();
        }

        /// <summary>
        /// Refits the image when the fit zoom is active.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Only fit mode depends on the window size; a fixed percentage stays as it is when the
            // control is resized.
            if (initialized && zoom == ZoomFactor.PercentFit)
                uxImage.ZoomFactor = uxImage.ZoomFactorFit;
        }

        /// <summary>
        /// Release all resources used by this window
        /// </summary>
        /// <param name="disposing">True if releasing all of the managed and unmanaged resources are used by this window</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            // Removes the image and page-load handlers so a late ImageLoaded callback does not
            // reach a disposed control.
            DetachEvents();
            base.Dispose(disposing);
        }

		#region Misc

        private void SetCurrentPage(int currentPage)
        {
            // Valid pages run from 1 to totalPage; callers that take typed input check the range
            // first so they do not hit this exception.
            if (currentPage < 1 || currentPage > totalPage)
                throw new ArgumentOutOfRangeException("currentPage");
            // Choosing the page already shown does nothing, so no reload and no PageChanged event.
            if (this.currentPage != currentPage)
            {
                this.currentPage = currentPage;
                LoadCurrentPage();
            }
        }

        private void Clear()
        {
            // The zoom list is rebuilt by LoadZoomFactors on the next Initialize.
            uxZoomScale.Items.Clear();
            uxLayout.Enabled = false;
            EnablePageNavigation(false);

            totalPage = 0;
            currentPage = 0;
            if (pdfFormImages != null)
            {
                // The control owns the document collection, so it is disposed here before the
                // reference is dropped.
                pdfFormImages.Dispose();
                pdfFormImages = null;
            }

            // Removes the handlers on the image so a later AttachEvents does not add them twice.
            DetachEvents();
        }

        private void EnablePageNavigation(bool enable)
        {
            uxFirstPage.Enabled = enable;
            uxPreviousPage.Enabled = enable;
            uxNextPage.Enabled = enable;
            uxLastPage.Enabled = enable;
            uxPage.Enabled = enable;
        }

        private void InitToolStripImages()
        {
            // Each icon is drawn at 16x16; the Icon is disposed by the using block and only the
            // bitmap made from it is kept on the button.
            var iconSize = new Size(16, 16);

            using (var selectIcon = new Icon(Resources.select, iconSize))
            {
                uxSelection.Size = iconSize;
                uxSelection.Image = selectIcon.ToBitmap();
            }
            using (var moveIcon = new Icon(Resources.hand, iconSize))
            {
                uxMoving.Size = iconSize;
                uxMoving.Image = moveIcon.ToBitmap();
            }
            using (var firstPageIcon = new Icon(Resources.firstpage, iconSize))
            {
                uxFirstPage.Size = iconSize;
                uxFirstPage.Image = firstPageIcon.ToBitmap();
            }
            using (var previousPageIcon = new Icon(Resources.previouspage, iconSize))
            {
                uxPreviousPage.Size = iconSize;
                uxPreviousPage.Image = previousPageIcon.ToBitmap();
            }
            using (var nextPageIcon = new Icon(Resources.nextpage, iconSize))
            {
                uxNextPage.Size = iconSize;
                uxNextPage.Image = nextPageIcon.ToBitmap();
            }
            using (var lastPageIcon = new Icon(Resources.lastpage, iconSize))
            {
                uxLastPage.Size = iconSize;
                uxLastPage.Image = lastPageIcon.ToBitmap();
            }
            using (var zoomInIcon = new Icon(Resources.zoomin, iconSize))
            {
                uxZoomIn.Size = iconSize;
                uxZoomIn.Image = zoomInIcon.ToBitmap();
            }
            using (var zoomOutIcon = new Icon(Resources.zoomout, iconSize))
            {
                uxZoomOut.Size = iconSize;
                uxZoomOut.Image = zoomOutIcon.ToBitmap();
            }
        }

        /// <summary>
        /// Loads the image and itsbounding boxes of the current page.
        /// </summary>
        private void LoadCurrentPage()
        {
            uxPage.Text = currentPage.ToString();
            // With a single page, Initialize already disabled navigation. With several pages, the
            // buttons toward whichever end is reached are disabled: on page 1 of 5, first and
            // previous are disabled and next and last are enabled.
            if (totalPage > 1)
            {
                if (currentPage == 1)
                {
                    uxFirstPage.Enabled = false;
                    uxPreviousPage.Enabled = false;
                }
                else
                {
                    uxFirstPage.Enabled = true;
                    uxPreviousPage.Enabled = true;
                }

                if (currentPage == totalPage)
                {
                    uxLastPage.Enabled = false;
                    uxNextPage.Enabled = false;
                }
                else
                {
                    uxLastPage.Enabled = true;
                    uxNextPage.Enabled = true;
                }
            }
            // If the image is not ready yet, a 64x64 placeholder is shown at 100 percent. The real
            // image comes later through PageImageLoaded, and PageChanged is only raised at that
            // point.
            var image = pdfFormImages.TryGetPageImage(currentPage);
            if (image == null)
            {
                using (var generatingThumbnail = new Icon(Resources.GeneratingThumbnail, new Size(64, 64)))
                {
                    uxImage.Image = generatingThumbnail.ToBitmap();
                    uxImage.ZoomFactor = 1.0;
                }
            }
            else
            {
                LoadImage(image);
            }
            // Queues loading around the current page in either case; when a page finishes, the
            // collection raises ImageLoaded with its page number.
            pdfFormImages.QueueLoadingPages(currentPage);
        }

        /// <summary>
        /// Loads the current image of the page, its bouding boxes and annotations, and events
        /// </summary>
        private void LoadImage(Bitmap image)
        {
            // ImageLoaded may be raised on a loader thread, so the call is posted back to the UI
            // thread and the rest of the method runs only there.
            if (InvokeRequired) // AsyncLoadImage Thread
            {
                BeginInvoke((MethodInvoker)(() => LoadImage(image)));
                return;
            }
            WinAPI.SuspendDrawing(this);
            uxImage.Image = image;
            // Reassigning the stored zoom reapplies it to the new image; for fit mode this
            // recomputes the factor for the new image size.
            Zoom = zoom;
            WinAPI.ResumeDrawing(this);

            // Attaches events to the field objects so that field or boudingbox changes are handled correctly.
            pdfFormImages.DetachImageSubjectsEvents();
            // Subject events are removed for every page and then attached only for the page on
            // display, so only its fields respond to the image control.
            CurrentPageImageSubjects.AttachEvents(uxImage);
            // The old value is -1 rather than the previous page number.
            if (PageChanged != null)
                PageChanged(this, new ChangedEventArgs<int>(-1, currentPage));
        }

        /// <summary>
        /// Runs when any queued page finishes loading; it is used only if it is still the page on
        /// display, because the user may have moved on while it loaded.
        /// </summary>
        private void PageImageLoaded(object sender, EventArgs<int> e)
        {
            if (e.Value == currentPage)
            {
                var image = pdfFormImages.TryGetPageImage(currentPage);
                LoadImage(image);
            }
        }

        void LoadZoomFactors()
        {
            // The handler is removed while items are added and the selection is cleared, so
            // filling the list does not change the zoom.
            uxZoomScale.SelectedIndexChanged -= uxZoomScaleComboBox_SelectedIndexChanged;
            foreach (ZoomFactor value in Enum.GetValues(typeof(ZoomFactor)))
                uxZoomScale.Items.Add(new Display<ZoomFactor>(value, AttributeHelper.GetEnumDisplayName(value)));
            uxZoomScale.SelectedIndex = -1;
            uxZoomScale.SelectedIndexChanged += uxZoomScaleComboBox_SelectedIndexChanged;
        }


        /// <summary>
        /// This method checks whether the current selected fields contains any enabled fields
        /// </summary>
        /// <returns></returns>
        bool WhetherSelectedFieldsContainsEnabledFields()
        {
            // True when at least one field that is both selected and enabled exists on the current
            // page; the context menu uses this for its check mark.
            var selectedFields = GetSelectedFields();
            foreach (var imageSub in CurrentPageImageSubjects)
            {
                if (imageSub is PDFFieldImageSubject)
                {
                    var pdfField = (PDFFieldImageSubject)imageSub;
                    if (selectedFields.Contains(pdfField.GetSubjectName()) && pdfField.Status == PDFFieldStatus.Enable)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sets the status of the currently selected fields.
        /// </summary>
        /// <param name="status"></param>
        private void SetSelectedSubjectsStatus(PDFFieldStatus status)
        {
            // Only selected fields on the current page change; fields on other pages keep their
            // status.
            var selectedFields = GetSelectedFields();
            foreach (var imageSub in CurrentPageImageSubjects)
            {
                if (imageSub is PDFFieldImageSubject)
                {
                    var pdfField = (PDFFieldImageSubject)imageSub;
                    if (selectedFields.Contains(pdfField.GetSubjectName()))
                        pdfField.Status = status;
                }
            }
        }

        private void UpdateAllFieldsStatus(PDFFieldStatus status)
        {
            // Walks every page that has subjects, not just the current one; pages whose lookup
            // fails are skipped.
            for (int i = 1; i <= totalPage; i++)
            {
                ImageSubjectCollection imageSubjectCollection;
                if (pdfFormImages.TryGetPageImageSubjects(i, out imageSubjectCollection))
                {
                    foreach (var imageSub in imageSubjectCollection)
                    {
                        if (imageSub is PDFFieldImageSubject)
                        {
                            var pdfField = (PDFFieldImageSubject)imageSub;
                            pdfField.Status = status;
                        }
                    }
                }
            }
            uxImage.Refresh();
        }

        private void UpdateSelectAllButtonCheckState()
        {
            // The guard stays set while Checked is written below, so the CheckedChanged handler
            // does not push the value back to every field.
            updatingSelectAllButton = true;
            bool enable = false;
            for (int i = 1; i <= totalPage; i++)
            {
                ImageSubjectCollection imageSubjectCollection;
                if (pdfFormImages.TryGetPageImageSubjects(i, out imageSubjectCollection))
                {
                    foreach (var imageSub in imageSubjectCollection)
                    {
                        // Stops at the first disabled field found on any page. The button is
                        // checked only when no page has a disabled field.
                        if (imageSub is PDFFieldImageSubject && ((PDFFieldImageSubject)imageSub).Status == PDFFieldStatus.Disable)
                        {
                            enable = true;
                            break;
                        }
                    }
                }
                if (enable)
                    break;
            }
            uxSelectAll.Checked = !enable;
            updatingSelectAllButton = false;
        }

        private static bool ZoomFactorTooLarge(double zoomFactor)
        {
            // Example: a factor of 4.0 gives 400 >= 400, so zoom in is disabled at the top of the
            // list.
            return zoomFactor * 100 >= (double)ZoomFactor.Percent400;
        }

        private static bool ZoomFactorTooSmall(double zoomFactor)
        {
            // Example: a factor of 0.25 gives 25 <= 25, so zoom out is disabled at the bottom of
            // the list.
            return zoomFactor * 100 <= (double)ZoomFactor.Percent25;
        }

        private void AttachEvents()
        {
            uxImage.MouseDown += Control_MouseDown;
            uxImage.MouseDoubleClick += Control_MouseDoubleClick;
            uxImage.MouseWheel += Control_MouseWheel;
            uxImage.KeyDown += Control_KeyDown;
            // ImageLoaded is subscribed on the current collection only; Initialize calls this
            // after assigning pdfFormImages.
            if (pdfFormImages != null)
                pdfFormImages.ImageLoaded += PageImageLoaded;
        }

        private void DetachEvents()
        {
            if (uxImage != null)
            {
                uxImage.MouseDown -= Control_MouseDown;
                uxImage.MouseDoubleClick -= Control_MouseDoubleClick;
                uxImage.MouseWheel -= Control_MouseWheel;
                uxImage.KeyDown -= Control_KeyDown;
                if (pdfFormImages != null)
                    pdfFormImages.ImageLoaded -= PageImageLoaded;
            }
        }

        //let the event be recieved by the windows.
        private void Control_MouseDown(object sender, MouseEventArgs e)
        {
            OnMouseDown(e);
        }
        private void Control_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            Zoom = ZoomFactor.PercentFit;
        }
        private void Control_MouseWheel(object sender, MouseEventArgs e)
        {
            // Ctrl+wheel zooms unless the image control already handled the wheel; a positive
            // delta steps in and any other delta steps out.
            if (!((HandledMouseEventArgs)e).Handled && ModifierKeys == Keys.Control)
            {
                if (e.Delta > 0)
                    ZoomIn();
                else
                    ZoomOut();
            }
            // The event is passed on to this control's own MouseWheel subscribers whether or not a
            // zoom step was taken.
            OnMouseWheel(e);
        }
        private void Control_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+A raises SelectAll and passes the KeyEventArgs through; the key is then passed
            // on to this control's KeyDown subscribers.
            if (e.Control && e.KeyCode == Keys.A && SelectAll != null)
                SelectAll(this, e);
            OnKeyDown(e);
        }

        private void uxEditFieldMenuItem_Click(object sender, EventArgs e)
        {
            // The menu item is passed as the sender, not this control.
            if (BeginEditField != null)
                BeginEditField(sender, e);
        }

        private void uxEnableFieldMenuItem_Click(object sender, EventArgs e)
        {
            // The check mark before the click gives the old status and the toggled mark gives the
            // new one; the new status is applied to the selected fields on the current page.
            var oldStatus = uxEnableField.Checked ? PDFFieldStatus.Enable : PDFFieldStatus.Disable;
            uxEnableField.Checked = !uxEnableField.Checked;
            var newStatus = uxEnableField.Checked ? PDFFieldStatus.Enable : PDFFieldStatus.Disable;
            SetSelectedSubjectsStatus(newStatus);
            if (SelectedFieldsStatusChanged != null)
                SelectedFieldsStatusChanged(sender, new ChangedEventArgs<PDFFieldStatus>(oldStatus, newStatus));
        }

        #endregion // Misc

        #region Event Handlers

        private void uxImageContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (ReadOnly)
            {
                e.Cancel = true;
                return;
            }
            else if (uxImage.ControlMode == ImageControlMode.SelectMode)
            {
                // The enable item works only when something is selected. It is checked when any
                // selected field is enabled, and editing is allowed only when it is checked.
                uxEnableField.Enabled = GetSelectedFields().Count > 0;
                uxEnableField.Checked = uxEnableField.Enabled && WhetherSelectedFieldsContainsEnabledFields();
                uxEditField.Enabled = uxEnableField.Checked;
            }
            else
            {
                // In pan mode there is no selection, so both items are disabled.
                uxEditField.Enabled = false;
                uxEnableField.Enabled = false;
            }
        }

        private void uxPrePageToolStripBtn_Click(object sender, EventArgs e)
        {
            // The previous and next buttons are disabled at the ends, so the value passed stays
            // within 1..totalPage.
            SetCurrentPage(currentPage - 1);
        }

        private void uxNextPageToolStripBtn_Click(object sender, EventArgs e)
        {
            SetCurrentPage(currentPage + 1);
        }

        private void uxLastPageToolStripBtn_Click(object sender, EventArgs e)
        {
            SetCurrentPage(totalPage);
        }

        private void uxFirstPageToolStripBtn_Click(object sender, EventArgs e)
        {
            SetCurrentPage(1);
        }

        private void uxSelectToolStripBtn_Click(object sender, EventArgs e)
        {
            if (uxMoving.Checked)
                uxMoving.Checked = false;
            uxSelection.Checked = true;
            uxImage.SetControlMode(ImageControlMode.SelectMode);
        }

        private void uxPanToolStripBtn_Click(object sender, EventArgs e)
        {
            if (uxSelection.Checked)
                uxSelection.Checked = false;
            uxMoving.Checked = true;
            uxImage.SetControlMode(ImageControlMode.PanMode);
        }

        private void uxZoomInToolStripBtn_Click(object sender, EventArgs e)
        {
            ZoomIn();
        }

        /// <summary>
        /// Scans the list from the lowest percentage up and selects the first entry above the
        /// current zoom. Example: a fit zoom of 60 selects 75. At 400 nothing is larger, so nothing
        /// changes. Selecting an item fires the change handler, which sets Zoom.
        /// </summary>
        private void ZoomIn()
        {
            int zoomValue = ZoomValue;
            for (int i = 0; i < uxZoomScale.Items.Count; i++)
            {
                Display<ZoomFactor> item = (Display<ZoomFactor>)uxZoomScale.Items[i];
                if (item.Value != ZoomFactor.PercentFit && (int)item.Value > zoomValue)
                {
                    uxZoomScale.SelectedItem = item;
                    break;
                }
            }
        }

        private void uxZoomOutToolStripBtn_Click(object sender, EventArgs e)
        {
            ZoomOut();
        }

        /// <summary>
        /// Scans from the highest percentage down. Example: a fit zoom of 60 selects 50, and from
        /// 100 it selects 75. Fit is skipped by both scans because its value is 0.
        /// </summary>
        private void ZoomOut()
        {
            int zoomValue = ZoomValue;
            for (int i = uxZoomScale.Items.Count - 1; i >= 0; i--)
            {
                Display<ZoomFactor> item = (Display<ZoomFactor>)uxZoomScale.Items[i];
                if (item.Value != ZoomFactor.PercentFit && (int)item.Value < zoomValue)
                {
                    uxZoomScale.SelectedItem = item;
                    break;
                }
            }
        }

        private void uxZoomScaleComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            Display<ZoomFactor> item = (Display<ZoomFactor>)uxZoomScale.Items[uxZoomScale.SelectedIndex];
            // This is the only place the zoom list changes the zoom; ZoomIn, ZoomOut and
            // Initialize all act by changing the selection.
            Zoom = item.Value;
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {          
            // Enter in the page box jumps to the typed page when it is within 1..totalPage. The
            // key is reported as handled even when the text is not valid, so the parent form does
            // not act on it. Invalid text stays in the box until it loses focus.
            if (keyData == Keys.Return && uxPage.Focused)
            {
                int pageNum = 0;
                if (int.TryParse(uxPage.Text, out pageNum) && pageNum > 0 && pageNum <= totalPage)
                    SetCurrentPage(pageNum);
                return true;
                    
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// When focus leaves the page box, a valid number moves to that page; anything else, such
        /// as "0", text, or a number past the last page, puts the current page number back.
        /// </summary>
        private void uxPage_Leave(object sender, EventArgs e)
        {
            int pageNum = 0;
            if (int.TryParse(uxPage.Text, out pageNum) && pageNum > 0 && pageNum <= totalPage)
            {
                SetCurrentPage(pageNum);
            }
            else
            {
                uxPage.Text = currentPage.ToString();
            }
        }

        private void uxSelectAll_CheckedChanged(object sender, EventArgs e)
        {
            // Skipped while UpdateSelectAllButtonCheckState changes the button, so only user
            // clicks rewrite field status.
            if (!updatingSelectAllButton)
            {
                // Checked enables every field on every page and unchecked disables them. The event
                // reports the opposite status as the old value.
                var newStatus = uxSelectAll.Checked ? PDFFieldStatus.Enable : PDFFieldStatus.Disable;
                var newStatus2 = uxSelectAll.Checked ? PDFFieldStatus.Disable : PDFFieldStatus.Enable;
                // Writes the status into every loaded page's subjects before listeners are told
                // about the change.
                UpdateAllFieldsStatus(newStatus);
                if (AllFieldsStatusChanged != null)
                    AllFieldsStatusChanged(this, new ChangedEventArgs<PDFFieldStatus>(newStatus2, newStatus));
            }
        }

		#endregion // Event Handlers

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify the contents of this method with
		/// the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PDFFormImageControl));
            this.uxLayout = new System.Windows.Forms.ToolStrip();
            this.uxSelection = new System.Windows.Forms.ToolStripButton();
            this.uxMoving = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.uxZoomIn = new System.Windows.Forms.ToolStripButton();
            this.uxZoomOut = new System.Windows.Forms.ToolStripButton();
            this.uxZoomScale = new System.Windows.Forms.ToolStripComboBox();
            this.uxSelectAll = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.uxFirstPage = new System.Windows.Forms.ToolStripButton();
            this.uxPreviousPage = new System.Windows.Forms.ToolStripButton();
            this.uxPage = new System.Windows.Forms.ToolStripTextBox();
            this.uxTotalPages = new System.Windows.Forms.ToolStripLabel();
            this.uxNextPage = new System.Windows.Forms.ToolStripButton();
            this.uxLastPage = new System.Windows.Forms.ToolStripButton();
            this.uxImageContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.uxEnableField = new System.Windows.Forms.ToolStripMenuItem();
            this.uxEditField = new System.Windows.Forms.ToolStripMenuItem();
            this.uxImage = new ImageControl();
            this.uxLayout.SuspendLayout();
            this.uxImageContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxLayout
            // 
            this.uxLayout.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.uxLayout.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.uxSelection,
            this.uxMoving,
            this.toolStripSeparator2,
            this.uxZoomIn,
            this.uxZoomOut,
            this.uxZoomScale,
            this.uxSelectAll,
            this.toolStripSeparator1,
            this.uxFirstPage,
            this.uxPreviousPage,
            this.uxPage,
            this.uxTotalPages,
            this.uxNextPage,
            this.uxLastPage});
            resources.ApplyResources(this.uxLayout, "uxLayout");
            this.uxLayout.Name = "uxLayout";
            // 
            // uxSelection
            // 
            this.uxSelection.Checked = true;
            this.uxSelection.CheckState = System.Windows.Forms.CheckState.Checked;
            this.uxSelection.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.uxSelection, "uxSelection");
            this.uxSelection.Name = "uxSelection";
            this.uxSelection.Click += new System.EventHandler(this.uxSelectToolStripBtn_Click);
            // 
            // uxMoving
            // 
            this.uxMoving.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.uxMoving, "uxMoving");
            this.uxMoving.Name = "uxMoving";
            this.uxMoving.Click += new System.EventHandler(this.uxPanToolStripBtn_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // uxZoomIn
            // 
            this.uxZoomIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.uxZoomIn, "uxZoomIn");
            this.uxZoomIn.Name = "uxZoomIn";
            this.uxZoomIn.Click += new System.EventHandler(this.uxZoomInToolStripBtn_Click);
            // 
            // uxZoomOut
            // 
            this.uxZoomOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.uxZoomOut, "uxZoomOut");
            this.uxZoomOut.Name = "uxZoomOut";
            this.uxZoomOut.Click += new System.EventHandler(this.uxZoomOutToolStripBtn_Click);
            // 
            // uxZoomScale
            // 
            this.uxZoomScale.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxZoomScale.Name = "uxZoomScale";
            resources.ApplyResources(this.uxZoomScale, "uxZoomScale");
            // 
            // uxSelectAll
            // 
            this.uxSelectAll.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.uxSelectAll.CheckOnClick = true;
            this.uxSelectAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.uxSelectAll, "uxSelectAll");
            this.uxSelectAll.Name = "uxSelectAll";
            this.uxSelectAll.CheckedChanged += new System.EventHandler(this.uxSelectAll_CheckedChanged);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // uxFirstPage
            // 
            this.uxFirstPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.uxFirstPage, "uxFirstPage");
            this.uxFirstPage.Name = "uxFirstPage";
            this.uxFirstPage.Click += new System.EventHandler(this.uxFirstPageToolStripBtn_Click);
            // 
            // uxPreviousPage
            // 
            this.uxPreviousPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.uxPreviousPage, "uxPreviousPage");
            this.uxPreviousPage.Name = "uxPreviousPage";
            this.uxPreviousPage.Click += new System.EventHandler(this.uxPrePageToolStripBtn_Click);
            // 
            // uxPage
            // 
            this.uxPage.AcceptsReturn = true;
            resources.ApplyResources(this.uxPage, "uxPage");
            this.uxPage.Name = "uxPage";
            this.uxPage.Leave += new System.EventHandler(this.uxPage_Leave);
            // 
            // uxTotalPages
            // 
            this.uxTotalPages.Name = "uxTotalPages";
            resources.ApplyResources(this.uxTotalPages, "uxTotalPages");
            // 
            // uxNextPage
            // 
            this.uxNextPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.uxNextPage, "uxNextPage");
            this.uxNextPage.Name = "uxNextPage";
            this.uxNextPage.Click += new System.EventHandler(this.uxNextPageToolStripBtn_Click);
            // 
            // uxLastPage
            // 
            this.uxLastPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.uxLastPage, "uxLastPage");
            this.uxLastPage.Name = "uxLastPage";
            this.uxLastPage.Click += new System.EventHandler(this.uxLastPageToolStripBtn_Click);
            // 
            // uxImageContextMenu
            // 
            this.uxImageContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.uxEnableField,
            this.uxEditField});
            this.uxImageContextMenu.Name = "uxImageContextMenu";
            resources.ApplyResources(this.uxImageContextMenu, "uxImageContextMenu");
            this.uxImageContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.uxImageContextMenu_Opening);
            // 
            // uxEnableField
            // 
            resources.ApplyResources(this.uxEnableField, "uxEnableField");
            this.uxEnableField.Name = "uxEnableField";
            this.uxEnableField.Click += new System.EventHandler(this.uxEnableFieldMenuItem_Click);
            // 
            // uxEditField
            // 
            resources.ApplyResources(this.uxEditField, "uxEditField");
            this.uxEditField.Name = "uxEditField";
            this.uxEditField.Click += new System.EventHandler(this.uxEditFieldMenuItem_Click);
            // 
            // uxImage
            // 
            resources.ApplyResources(this.uxImage, "uxImage");
            this.uxImage.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.uxImage.CenterImage = true;
            this.uxImage.ContextMenuStrip = this.uxImageContextMenu;
            this.uxImage.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.uxImage.ForeColor = System.Drawing.SystemColors.Control;
            this.uxImage.Image = null;
            this.uxImage.Name = "uxImage";
            this.uxImage.ZoomFactor = 1D;
            // 
            // PDFFormImageControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxImage);
            this.Controls.Add(this.uxLayout);
            this.Name = "PDFFormImageControl";
            this.uxLayout.ResumeLayout(false);
            this.uxLayout.PerformLayout();
            this.uxImageContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion // Component Designer generated code
    }
}
