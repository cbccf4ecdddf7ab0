/*
 * Runs the Universal Capture settings dialog. A sidebar of four toggle buttons chooses which of
 * four stacked settings tabs is shown, and each button is paired with its tab through a shared
 * UCPage tag set in the constructor. The dialog's internal properties pass straight through to the
 * tabs, so callers load and read settings through the form while the tabs hold the values.
 * ValueChanged events mark the dialog dirty, and IsValidChanged events from two of the tabs
 * refresh the error icons and the OK button. Closing with OK checks or creates the folders and
 * then records the search path; sidebar width changes drive manual layout of the header and tab
 * area.
 */
using Obnevio.ComponentModel;
using Obnevio.Project;
using Obnevio.QuickFields.Commands;
using Obnevio.QuickFields.Enums;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.UI;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Windows;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.UC
{
    [HelpTopic(Keyword = "Configuring Universal Capture Properties")]
    public partial class UniversalCaptureSetupDialog : AbstractDialogForm
    {
        /// <summary>
        /// Cache for the error image shown on invalid sidebar buttons; static, so every instance of
        /// the dialog shares the one image once ErrorIcon has loaded it.
        /// </summary>
        private static Image errorIcon;

        /// <summary>
        /// Set to true by MarkModified once the visible dialog sees any tab value change; nothing
        /// in this class resets it to false.
        /// </summary>
        private bool isDirty;
        /// <summary>
        /// Last sidebar width acted on; it starts at 0, so the first resize to a nonzero width
        /// always triggers UpdateLayout.
        /// </summary>
        private int previousSideBarWidth;
        /// <summary>
        /// Full-client panel added only at runtime, as a workaround for the right-to-left mirroring
        /// problem described in the constructor.
        /// </summary>
        private Panel uxRtoLHack;
        /// <summary>
        /// Identifies the four settings pages; each value tags one sidebar button and one tab, and
        /// SelectedPage matches buttons to tabs through that tag.
        /// </summary>
        public enum UCPage
        {
            /// <summary>
            /// Each SR description key is resolved by AttributeHelper.GetDescription into the text
            /// shown under the page title.
            /// </summary>
            [SRDescriptionAttribute("UCPage_RetrieveEntries_Desc")]
            RetrieveEntries,
            [SRDescriptionAttribute("UCPage_DocumentContent_Desc")]
            DocumentContent,
            [SRDescriptionAttribute("UCPage_PostProcessing_Desc")]
            PostProcessing,
            [SRDescriptionAttribute("UCPage_RetrievalLimits_Desc")]
            RetrievalLimits
        }

        /// <summary>
        /// Control setup has to come first, because the code below reads designer-assigned
        /// positions and wires events on the designer-created tabs.
        /// </summary>
        public UniversalCaptureSetupDialog()
        {
            InitializeComponent();

            if (!DesignMode)
            {
                // Gives all four tabs the same rectangle so they overlap exactly and only
                // visibility tells them apart. The height runs from the tab's top to just above
                // the OK button, e.g. OK.Top 400, OK top margin 3, tab bottom margin 3, tab top 80
                // gives 400 - 3 - 3 - 80 = 314.
                Rectangle tabContainerBounds = new Rectangle(uxTabRetrieveFiles.Left, uxTabRetrieveFiles.Top, uxTabRetrieveFiles.Width, uxOK.Top - uxOK.Margin.Top - uxTabRetrieveFiles.Margin.Bottom - uxTabRetrieveFiles.Top); // These will be mandatory due to a VS bug presiding where you move 2 controls far enough apart that all controls mirrored after them when setting Right To Left layout
                foreach (Control tab in uxTabContainer.Controls)
                    tab.Bounds = tabContainerBounds;

                //Normally, RightToLeft.Layout will automatically translate the X, and Y coordinates to equivalent placement
                //of the controls so they appear correctly on non LTR systems.
                //There is a VS bug where if you move 2 controls far enough apart that all controls mirrored after them when setting
                //"Right to Left layout" to true, controls appear in the postion as if it was LTR version of the
                //form. Even moving all the positional controls manually from the Toolstrip to IDE, fixes it.
                //Other potential fixes may include: adding a control to the root panel, even if you don't set it visible.

                uxRtoLHack = new Panel();
                // Anchored on all sides so the panel keeps covering the client area as the form
                // resizes; TabStop false keeps it out of keyboard navigation.
                uxRtoLHack.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                uxRtoLHack.Bounds = this.ClientRectangle;
                uxRtoLHack.TabStop = false;
                // Controls.Add places the panel at the end of the collection, which puts it at the
                // back of the z-order, behind the controls the designer added.
                this.Controls.Add(uxRtoLHack);
            }

            // Custom renderer for the vertical sidebar's look.
            uxSidebar.Renderer = new EngineSidebarRenderer();
            // Tags must be in place before SelectedPage is set below, because both the getter and
            // the setter cast each tab's Tag to UCPage.
            Add(UCPage.RetrieveEntries, uxPickRetrieveFiles, uxTabRetrieveFiles);
            this.uxTabRetrieveFiles.ValueChanged += new EventHandler(this.HandleValueChanged);
            this.uxTabRetrieveFiles.IsValidChanged += new EventHandler(this.HandleIsValidChanged);

            // The document-content and retrieval-limits tabs only mark the dialog dirty; they are
            // not wired to IsValidChanged, so they never affect the OK button or the error icons.
            Add(UCPage.DocumentContent, uxPickDocData, uxTabDocData);
            this.uxTabDocData.ValueChanged += new EventHandler(this.HandleValueChanged);

            Add(UCPage.PostProcessing, uxPickPostProcessing, uxTabPostProcessing);
            this.uxTabPostProcessing.ValueChanged += new EventHandler(HandleValueChanged);
            this.uxTabPostProcessing.IsValidChanged += new EventHandler(this.HandleIsValidChanged);

            Add(UCPage.RetrievalLimits, uxPickLimits, uxTabRetrievalLimits);
            this.uxTabRetrievalLimits.ValueChanged += new EventHandler(this.HandleValueChanged);

            // Hooks this form into the help provider.
            LfHelpProvider.RegisterControl(this);

            // Opens on the retrieve-entries page, and RefreshUI then sets the error icons and OK
            // state from the tabs' initial validity.
            SelectedPage = UCPage.RetrieveEntries;
            RefreshUI();
        }

        #region "Public Properties"
        /// <summary>
        /// Read-only to callers; set to true only through MarkModified.
        /// </summary>
        public bool IsDirty
        {
            get { return this.isDirty; }
            private set
            {
                if (this.isDirty != value)
                {
                    this.isDirty = value;
                }
            }
        }

        /// <summary>
        /// Derives the page from whichever sidebar button is checked instead of keeping a field, so
        /// the check marks are the single source of truth.
        /// </summary>
        public UCPage SelectedPage
        {
            get
            {
                // Items without a UCPage tag, such as the header label, are skipped, so the cast
                // to ToolStripButton only applies to the page buttons.
                foreach (ToolStripItem key in this.uxSidebar.Items)
                {
                    if (key.Tag is UCPage)
                    {
                        ToolStripButton button = (ToolStripButton)key;
                        if (button.Checked)
                            return (UCPage)key.Tag;
                    }
                }

                // Fallback when no page button is checked.
                return UCPage.RetrieveEntries;
            }
            set
            {
                // Checks the matching button and unchecks all the others, so exactly one page
                // button stays checked.
                foreach (ToolStripItem key in this.uxSidebar.Items)
                {
                    if (key.Tag is UCPage)
                    {
                        bool selected = (UCPage)key.Tag == value;
                        ((ToolStripButton)key).Checked = selected;
                        if (selected)
                        {
                            // The page title comes from the button's resource text, and the
                            // description from the enum member's description attribute.
                            this.uxTitle.Text = key.Text;
                            this.uxDescription.Text = AttributeHelper.GetDescription(typeof(UCPage),(UCPage)key.Tag);
                        }
                    }
                }

                // Shows only the tab whose tag matches and hides the rest; this relies on every
                // control in the container having been tagged through Add.
                foreach (Control control in this.uxTabContainer.Controls)
                {
                    bool visible = (UCPage)control.Tag == value;
                    control.Visible = visible;
                    if (visible)
                    {
                        // Tabs that implement ICustomSelectionFocus pick their own focus target;
                        // any other tab just receives focus itself.
                        ICustomSelectionFocus csf = control as ICustomSelectionFocus;
                        if (csf != null)
                            csf.SetSelectionFocus(false);
                        else
                            control.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the visible tab for the current page, or null if no tab carries that tag.
        /// </summary>
        public Control SelectedControl
        {
            get
            {
                UCPage currentPage = SelectedPage;
                foreach (Control control in this.uxTabContainer.Controls)
                {
                    if ((UCPage)control.Tag == currentPage)
                        return control;
                }
                return null;
            }
        }

        /// <summary>
        /// The post-processing settings below read and write the post-processing tab directly, so
        /// values exist only in that tab.
        /// </summary>
        internal bool DeleteFiles
        {
            get { return this.TabPostProcessing.DeleteFiles; }
            set { this.TabPostProcessing.DeleteFiles = value; }
        }

        internal bool MoveFiles
        {
            get { return this.TabPostProcessing.MoveFiles; }
            set { this.TabPostProcessing.MoveFiles = value; }
        }

        internal string MoveFilesPath
        {
            get { return this.TabPostProcessing.MoveFilesPath; }
            set { this.TabPostProcessing.MoveFilesPath = value; }
        }

        internal bool IgnoreFiles
        {
            get { return this.TabPostProcessing.IgnoreFiles; }
            set { this.TabPostProcessing.IgnoreFiles = value; }
        }

        /// <summary>
        /// The search location, subfolder flag and file-type list live on the retrieve-files tab;
        /// the file types pass as a single string.
        /// </summary>
        internal string SearchPath
        {
            get { return this.TabRetrieveFiles.SearchPath; }
            set { this.TabRetrieveFiles.SearchPath = value; }
        }

        internal bool SearchSubfolders
        {
            get { return this.TabRetrieveFiles.SearchSubfolders; }
            set { this.TabRetrieveFiles.SearchSubfolders = value; }
        }

        internal string CurrentFileTypeList
        {
            get { return this.TabRetrieveFiles.CurrentFileTypesAsString; }
            set { this.TabRetrieveFiles.CurrentFileTypesAsString = value; }
        }

        /// <summary>
        /// Document-content and PDF import options are stored on the document-data tab; ImportPDFs
        /// has a getter only.
        /// </summary>
        internal bool KeepFilesSeparate
        {
            get { return this.TabDocumentContent.KeepFilesSeparate; }
            set { this.TabDocumentContent.KeepFilesSeparate = value; }
        }

        internal bool IncludeDriveLetters
        {
            get { return this.TabDocumentContent.IncludeDriveLetters; }
            set { this.TabDocumentContent.IncludeDriveLetters = value; }
        }

        internal bool ImportPDFs
        {
            get { return this.TabDocumentContent.ImportPDFs; }
        }

        internal bool ImportPDFImages
        {
            get { return this.TabDocumentContent.ImportPDFImages; }
            set { this.TabDocumentContent.ImportPDFImages = value; }
        }

        internal bool ImportMonoPDFS
        {
            get { return this.TabDocumentContent.ImportMonoPDFS; }
            set { this.TabDocumentContent.ImportMonoPDFS = value; }
        }

        internal bool PDFUseCustomDPI
        {
            get { return this.TabDocumentContent.PDFUseCustomDPI; }
            set { this.TabDocumentContent.PDFUseCustomDPI = value; }
        }

        internal int PDFCustomDPI
        {
            get { return this.TabDocumentContent.PDFCustomDPI; }
            set { this.TabDocumentContent.PDFCustomDPI = value; }
        }

        internal bool ImportPDFAnnotations
        {
            get { return this.TabDocumentContent.ImportPDFAnnotations; }
            set { this.TabDocumentContent.ImportPDFAnnotations = value; }
        }

        internal bool ImportPDFText
        {
            get { return this.TabDocumentContent.ImportPDFText; }
            set { this.TabDocumentContent.ImportPDFText = value; }
        }

        internal bool FlattenPDFFields
        {
            get { return this.TabDocumentContent.FlattenPDFFields; }
            set { this.TabDocumentContent.FlattenPDFFields = value; }
        }

        internal bool KeepPDFEdoc
        {
            get { return this.TabDocumentContent.KeepPDFEdoc; }
            set { this.TabDocumentContent.KeepPDFEdoc = value; }
        }

        /// <summary>
        /// Queue size and the continue-until timer settings belong to the retrieval-limits tab.
        /// </summary>
        internal int QueueLimit
        {
            get { return this.TabRetrievalLimits.QueueLimit; }
            set { this.TabRetrievalLimits.QueueLimit = value; }
        }

        internal bool ContinueUntilTimer
        {
            get { return this.TabRetrievalLimits.ContinueUntilTimer; }
            set { this.TabRetrievalLimits.ContinueUntilTimer = value; }
        }

        internal int ContinueUntilTimeOut
        {
            get { return this.TabRetrievalLimits.ContinueUntilTimeOut; }
            set { this.TabRetrievalLimits.ContinueUntilTimeOut = value; }
        }

        /// <summary>
        /// Loads the resource image the first time it is asked for and reuses the cached copy after
        /// that.
        /// </summary>
        private static Image ErrorIcon
        {
            get
            {
                if (errorIcon == null)
                {
                    errorIcon = Resources.ErrorIcon;
                }
                return errorIcon;
            }
        }

        private UCDocDataTab TabDocumentContent
        {
            get { return this.uxTabDocData; }
        }

        private UCFilterTab TabRetrieveFiles
        {
            get { return this.uxTabRetrieveFiles; }
        }

        private UCPostProcessingTab TabPostProcessing
        {
            get { return this.uxTabPostProcessing; }
        }

        private UCRetrievalLimitsTab TabRetrievalLimits
        {
            get { return this.uxTabRetrievalLimits; }
        }

        #endregion

        #region "Event Handlers"

        /// <summary>
        /// Recomputes icons and the OK state so that values the caller assigned through the
        /// properties after construction are reflected when the dialog appears.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);
                RefreshUI();
            }
            catch (Exception exception)
            {
                // Exceptions are passed to the application handler instead of propagating out of
                // the event.
                exception.HandleApplicationException();
            }
        }

        protected override void OnShown(EventArgs e)
        {
            try
            {
                base.OnShown(e);
                // Focus always goes to the retrieve-files tab once the form is on screen,
                // whichever page is selected.
                this.uxTabRetrieveFiles.SetSelectionFocus(false);
            }
            catch (Exception exception)
            {
                exception.HandleApplicationException();
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            try
            {
                base.OnClosing(e);
                // Validation runs only on an OK close; Cancel or the close box close without any
                // checks.
                if (DialogResult == DialogResult.OK)
                {
                    // Setting Cancel keeps the dialog open when a folder is invalid, missing and
                    // declined, or could not be created.
                    e.Cancel = !EnsurePathsExist();
                    if (!e.Cancel)
                    {
                        // The path is remembered only after the folders have passed validation.
                        SaveRecentPaths();
                    }
                }
            }
            catch (Exception exception)
            {
                exception.HandleApplicationException();
            }
        }

        /// <summary>
        /// Sends F1 to the same help topic as the Help button; Handled stops the request from going
        /// on to parent controls.
        /// </summary>
        protected override void OnHelpRequested(HelpEventArgs e)
        {
            try
            {
                ShowHelp();
                e.Handled = true;
            }
            catch (Exception exception)
            {
                exception.HandleApplicationException();
            }
        }

        #endregion

        /// <summary>
        /// Changes made while the form is hidden, such as initial loading through the properties
        /// before it is shown, do not count as modifications.
        /// </summary>
        internal void MarkModified()
        {
            if (this.Visible)
            {
                this.IsDirty = true;
            }
        }

        /// <summary>
        /// Only the post-processing and retrieve-files tabs decide validity. For example, if
        /// post-processing is valid and retrieve-files is not, the retrieve button shows the error
        /// icon and OK is disabled.
        /// </summary>
        private void RefreshUI()
        {
            this.uxPickPostProcessing.Image = this.uxTabPostProcessing.IsValid ? null : ErrorIcon;
            this.uxPickRetrieveFiles.Image = this.uxTabRetrieveFiles.IsValid ? null : ErrorIcon;
            this.uxOK.Enabled = this.uxTabPostProcessing.IsValid && uxTabRetrieveFiles.IsValid;
        }

        private void HandleValueChanged(object sender, EventArgs e)
        {
            MarkModified();
        }

        void HandleIsValidChanged(object sender, EventArgs e)
        {
            try
            {
                RefreshUI();
            }
            catch (Exception exception)
            {
                exception.HandleApplicationException();
            }
        }

        /// <summary>
        /// Ties a page to its sidebar button and tab through the shared Tag. ImageIndex -1 leaves
        /// the button without an image-list image, so only the icon set by RefreshUI appears.
        /// </summary>
        private void Add(UCPage page, ToolStripButton button, Control control)
        {
            button.ImageIndex = -1;
            button.Tag = page;
            control.Tag = page;
        }

        /// <summary>
        /// CheckOnClick has already flipped the button's state; setting SelectedPage re-checks the
        /// clicked button even if that click had unchecked it.
        /// </summary>
        private void HandleTabClicked(object sender, EventArgs e)
        {
            SelectedPage = (UCPage)((ToolStripButton)sender).Tag;
        }

        private void HandleHelp_Click(object sender, EventArgs e)
        {
            try
            {
                ShowHelp();
            }
            catch (Exception exception)
            {
                exception.HandleApplicationException();
            }
        }

        /// <summary>
        /// Opens the Universal Capture help topic through the global help command.
        /// </summary>
        private void ShowHelp()
        {
            GlobalCommands.ShowHelp.Execute("https://docs.example/documentation/11/administration/en-us/Default.htm#../Subsystems/QuickFieldsAdmin/Content/Scan-Sources/Universal-Capture.htm");
        }

        /// <summary>
        /// Returns true when the search folder exists, and the move-to folder too when moving is
        /// on, offering to create any that are missing. On a decline it switches to the page that
        /// owns the path and returns false.
        /// </summary>
        private bool EnsurePathsExist()
        {
            try
            {
                // Called only so that a malformed path throws here and is reported as an error
                // before any folder checks.
                string searchPath = Path.GetFullPath(this.SearchPath);
                if (this.MoveFiles)
                {
                    string moveFilePath = Path.GetFullPath(this.MoveFilesPath);
                }
            }
            catch (Exception exception)
            {
                exception.DisplayUIException(null, null, NotificationSeverity.Error);
                return false;
            }

            // If the user declines to create the folder, the retrieve-entries page is shown with
            // its input focused.
            if (!Directory.Exists(this.SearchPath))
            {
                if (RtlMessageBox.Show(this, string.Format(Resources.UniversalCapture_NewSearchPath, this.SearchPath), SR.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    try
                    {
                        Directory.CreateDirectory(this.SearchPath);
                    }
                    catch (Exception e)
                    {
                        RtlMessageBox.ShowError(this, e.Message, SR.ProductName);
                        return false;
                    }
                }
                else
                {
                    this.SelectedPage = UCPage.RetrieveEntries;
                    this.TabRetrieveFiles.SetSelectionFocus(false);
                    return false;
                }
            }

            // The move-to folder is checked only when moving files is enabled; declining sends the
            // user to the post-processing page.
            if (this.MoveFiles && !Directory.Exists(this.MoveFilesPath))
            {
                if (RtlMessageBox.Show(this, string.Format(Resources.UniversalCapture_NewMoveFilesPath, this.MoveFilesPath),
                    SR.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    try
                    {
                        Directory.CreateDirectory(this.MoveFilesPath);
                    }
                    catch (Exception e)
                    {
                        RtlMessageBox.ShowError(this, e.Message, SR.ProductName);
                        return false;
                    }
                }
                else
                {
                    this.SelectedPage = UCPage.PostProcessing;
                    this.TabPostProcessing.SetSelectionFocus(false);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Creates or opens a per-user registry key and stores the search path as a value name with
        /// empty data, so saving the same path again overwrites its entry. All failures are
        /// ignored, so a registry problem never blocks closing.
        /// </summary>
        private void SaveRecentPaths()
        {
            try
            {
                string subKey = @"SOFTWARE\ObneVio\Universal Capture\Directories";
                RegistryKey mruItemKey =
                    Microsoft.Win32.Registry.CurrentUser.CreateSubKey(subKey);
                mruItemKey.SetValue(this.SearchPath, string.Empty);
            }
            catch { }
        }

        /// <summary>
        /// Only width changes matter, since the layout below depends on the sidebar's right edge
        /// and width, not its height.
        /// </summary>
        private void HandleSidebar_Resize(object sender, EventArgs e)
        {
            if (previousSideBarWidth != this.uxSidebar.Width)
            {
                UpdateLayout();
                previousSideBarWidth = uxSidebar.Width;
            }
        }

        /// <summary>
        /// Positions the tab area and the header controls to the right of the sidebar. The title,
        /// description and separator are placed in that order because each one's vertical position
        /// is taken from the bottom of the one above.
        /// </summary>
        private void UpdateLayout()
        {
            // update the bounds of the tab container
            int x = uxSidebar.Right + uxSidebar.Margin.Right + uxTabContainer.Margin.Left;
            // Example for the x above: a sidebar right edge of 150, a right margin of 0 and a
            // container left margin of 3 give x = 153; with a client width of 600, a sidebar width
            // of 150 and container horizontal margins of 6, the width is 600 - 150 - 0 - 6 - 9 =
            // 435.
            int y = uxHeaderSeparator.Bottom + uxHeaderSeparator.Margin.Bottom + uxTabContainer.Margin.Top;
            int width = this.ClientSize.Width - uxSidebar.Width - uxSidebar.Margin.Horizontal -
                uxTabContainer.Margin.Horizontal - 9; // allow for the vert scroll bar which isn't actually visible yet;
            // The height runs from below the separator to above the OK button's top margin.
            int height = uxOK.Top - uxOK.Margin.Top - uxHeaderSeparator.Bottom -
                uxHeaderSeparator.Margin.Bottom - uxTabContainer.Margin.Vertical;
            uxTabContainer.Bounds = new Rectangle(x, y, width, height);

            // update the bounds of the title label
            x = uxSidebar.Right + uxSidebar.Margin.Right + uxTitle.Margin.Left;
            width = this.ClientSize.Width - x - uxTitle.Margin.Right - 9; // allow for the vert scroll bar which isn't actually visible yet;
            // The title is a single line: the font height plus one pixel, placed 9 pixels below
            // its top margin.
            uxTitle.Bounds = new Rectangle(x, uxTitle.Margin.Top + 9, width, uxTitle.Font.Height + 1);

            // update the bounds of the description label
            x = uxSidebar.Right + uxSidebar.Margin.Right + uxDescription.Margin.Left;
            // The description is sized to two lines of its font, and the designer turns on
            // AutoEllipsis for longer text.
            width = this.ClientSize.Width - x - uxDescription.Margin.Right - 9; // allow for the vert scroll bar which isn't actually visible yet;
            uxDescription.Bounds = new Rectangle(x, uxTitle.Bottom + uxTitle.Margin.Bottom + uxDescription.Margin.Top,
                width, uxDescription.Font.Height * 2);

            // update the bounds of the header separator
            x = uxSidebar.Right + uxSidebar.Margin.Right + uxHeaderSeparator.Margin.Left;
            width = this.ClientSize.Width - x - uxHeaderSeparator.Margin.Right - 9; // allow for the vert scroll bar which isn't actually visible yet;
            // A 2-pixel-high strip under the description that forms the 3D line dividing the
            // header from the tab area.
            uxHeaderSeparator.Bounds = new Rectangle(x,
                uxDescription.Bottom + uxDescription.Margin.Bottom + uxHeaderSeparator.Margin.Top, width, 2);
        }
    }
}
