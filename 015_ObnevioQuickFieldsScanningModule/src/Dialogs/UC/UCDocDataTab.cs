/*
 * Presents document import options as check boxes plus a DPI spinner, exposes each option as an
 * internal property and raises ValueChanged whenever one is edited. The Keep PDF box follows two
 * rules. It is forced off while separate documents are not kept. It is forced on while separate
 * documents are kept but neither PDF images nor PDF text are imported. valueOfKeepPDFThatUserWants
 * holds the user's last free choice so it can be put back when a rule stops applying, and a tool
 * tip explains a forced state when the mouse is over Keep PDF.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Obnevio.UI;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.UC
{
    /// <summary>
    /// Subcontrol of <see cref="UCDocumentContentEditor" /> for managing document data under the "Data" tab.
    /// </summary>
    [Obnevio.ComponentModel.HelpTopic(Keyword = "Configuring Universal Capture Properties")]
    public class UCDocDataTab : FlowPanel, Obnevio.ComponentModel.ICustomSelectionFocus, Obnevio.ComponentModel.IHelpTopicID
    {
        #region Constructors

        /// <summary>
        /// Initializes a <see cref="UCDocDataTab" /> object.
        /// </summary>
        public UCDocDataTab()
        {
            // Must run before the tool tip is touched, because the ToolTip getter reads
            // uxPDFOptionsContainer and Width, which only exist after designer initialization.
            InitializeComponent();

            // Reading the ToolTip property creates the tool tip and hooks its ShowingToolTip
            // event, so it is ready before any handler calls ShowToolTip.
            this.uxToolTip = this.ToolTip;
        }

        #endregion Constructors

        #region Events

        /// <summary>
        /// Occurs when one of the check boxes is checked or unchecked, or when the
        /// <see cref="PDFCustomDPI" /> value changes.
        /// </summary>
        public event EventHandler ValueChanged;

        #endregion Events

        #region Methods

        #region Private methods

        /// <summary>
        /// Applies the Keep PDF rules whenever the separate-documents box flips. Setting
        /// uxKeepPdf.Checked here re-enters HandleKeepPdf_CheckedChanged, which finds the value
        /// already legal and does not revert it.
        /// </summary>
        private void HandleKeepSeparateDocs_CheckedChanged(object sender, EventArgs e)
        {
            if (!this.uxKeepSeparateDocs.Checked)
            {
                // The current choice is saved before forcing the box off, so re-checking separate
                // documents can restore it at the restore branch.
                this.valueOfKeepPDFThatUserWants = this.uxKeepPdf.Checked;
                this.uxKeepPdf.Checked = false;
            }
            else if (!this.uxPdfImportImages.Checked && !this.uxPdfImportText.Checked)
            {
                // Separate documents are kept but nothing is imported, so Keep PDF is forced on
                // after saving the prior choice.
                this.valueOfKeepPDFThatUserWants = this.uxKeepPdf.Checked;
                this.uxKeepPdf.Checked = true;
            }
            else
            {
                // No rule applies, so the saved choice returns; the nested Keep PDF handler then
                // records it again and raises ValueChanged if the box actually changed.
                this.uxKeepPdf.Checked = this.valueOfKeepPDFThatUserWants;
            }

            this.OnValueChanged();
        }

        private void HandlePdfImportImages_CheckedChanged(object sender, EventArgs e)
        {
            // Mono images and custom DPI only matter for image import; the DPI spinner also needs
            // the custom-DPI box, matching HandlePdfUseCustomDPI_CheckedChanged.
            this.uxPdfMonoImages.Enabled = this.ImportPDFImages;
            this.uxPdfUseCustomDPI.Enabled = this.ImportPDFImages;
            this.uxPdfCustomDPI.Enabled = this.ImportPDFImages && this.PDFUseCustomDPI;

            // Same rule as in the separate-documents handler. Example: Keep PDF off, text off,
            // user unchecks images: false is saved and the box is forced on; re-checking images
            // restores false.
            if (!this.uxPdfImportImages.Checked && !this.uxPdfImportText.Checked && this.uxKeepSeparateDocs.Checked)
            {
                this.valueOfKeepPDFThatUserWants = this.uxKeepPdf.Checked;
                this.uxKeepPdf.Checked = true;
            }
            else if (this.uxKeepSeparateDocs.Checked)
            {
                this.uxKeepPdf.Checked = this.valueOfKeepPDFThatUserWants;
            }

            this.OnValueChanged();
        }

        private void HandlePdfImportText_CheckedChanged(object sender, EventArgs e)
        {

            // Mirrors the image handler's rule so that unchecking either import option last
            // triggers the forced state.
            if (!this.uxPdfImportImages.Checked && !this.uxPdfImportText.Checked && this.uxKeepSeparateDocs.Checked)
            {
                this.valueOfKeepPDFThatUserWants = this.uxKeepPdf.Checked;
                this.uxKeepPdf.Checked = true;
            }
            else if (this.uxKeepSeparateDocs.Checked)
            {
                this.uxKeepPdf.Checked = this.valueOfKeepPDFThatUserWants;
            }

            // Flatten fields depends on text import; FlattenPDFFields also ANDs with
            // ImportPDFText, so a checked but disabled box reads as false.
            this.uxFlattenFields.Enabled = this.ImportPDFText;
            this.OnValueChanged();
        }

        private void HandlePdfUseCustomDPI_CheckedChanged(object sender, EventArgs e)
        {
            this.uxPdfCustomDPI.Enabled = this.ImportPDFImages && this.PDFUseCustomDPI;
            this.OnValueChanged();
        }

        private void HandleIncludeDriveLetter_CheckedChanged(object sender, EventArgs e)
        {
            this.OnValueChanged();
        }

        /// <summary>
        /// Enforces the rules when the user or a property setter changes Keep PDF directly. Each
        /// revert sets Checked again and re-enters this method, which then finds a legal value and
        /// stops, so there is no loop.
        /// </summary>
        private void HandleKeepPdf_CheckedChanged(object sender, EventArgs e)
        {
            if (!this.uxKeepSeparateDocs.Checked)
            {
                if (this.uxKeepPdf.Checked)
                {
                    // Keeping the PDF is not allowed without separate documents, so the check is
                    // undone and the reason is shown at once.
                    this.uxKeepPdf.Checked = false;
                    this.ShowToolTip(Resources.UCPage_DocContent_PDFMustBeDiscarded, this.uxKeepPdf);
                }
            }
            else
            {
                if (!this.uxPdfImportImages.Checked && !this.uxPdfImportText.Checked)
                {
                    if (!this.uxKeepPdf.Checked)
                    {
                        // With separate documents and no import, the PDF is the only content, so
                        // the uncheck is undone.
                        this.uxKeepPdf.Checked = true;
                        this.ShowToolTip(Resources.UCPage_DocContent_PDFCannotBeDiscarded, this.uxKeepPdf);
                    }
                }
                else
                {
                    // Only an unconstrained change is recorded as the user's wish and reported;
                    // reverted changes raise no ValueChanged from this method.
                    this.valueOfKeepPDFThatUserWants = this.uxKeepPdf.Checked;
                    this.OnValueChanged();
                }
            }
        }

        private void HandlePdfMonoImages_CheckedChanged(object sender, EventArgs e)
        {
            this.OnValueChanged();
        }

        private void HandlePdfCustomDPI_ValueChanged(object sender, EventArgs e)
        {
            this.OnValueChanged();
        }

        private void HandleFlattenFields_CheckedChanged(object sender, EventArgs e)
        {
            this.OnValueChanged();
        }

        private void HandlePdfImportAnnotations_CheckedChanged(object sender, EventArgs e)
        {
            this.OnValueChanged();
        }

        /// <summary>
        /// Shows a message immediately over a control, but only if no tip is already visible. The
        /// initial delay is zeroed just for this call and then restored, so ordinary hover tips
        /// keep their normal delay.
        /// </summary>
        private void ShowToolTip(string message, Control control)
        {
            if (!this.ToolTip.IsShowing)
            {
                int originalInitialDelay = this.ToolTip.InitialDelay;
                this.ToolTip.InitialDelay = 0;
                // Location and Bounds are in the parent's coordinates; uxKeepPdf sits in
                // uxPDFOptionsContainer, the control the tool tip was created for.
                this.ToolTip.ShowToolTip(message, control.Location, control.Bounds);
                this.ToolTip.InitialDelay = originalInitialDelay;
            }
        }


        /// <summary>
        /// Decides hover tips: every tip is cancelled unless the mouse is over Keep PDF while one
        /// of its rules is in force, and the texts match those used by
        /// HandleKeepPdf_CheckedChanged.
        /// </summary>
        private void uxToolTip_ShowingToolTip(object sender, ToolTipEx.ShowingToolTipEventArgs e)
        {
            e.Cancel = true;

            if (this.uxKeepPdf.Bounds.Contains(e.Position))
            {
                if (!this.uxKeepSeparateDocs.Checked)
                {
                    e.Cancel = false;
                    e.ToolTipText = Resources.UCPage_DocContent_PDFMustBeDiscarded;
                    // Keeping the tip within the check box bounds means moving off the box ends
                    // it.
                    e.MouseMoveBounds = this.uxKeepPdf.Bounds;
                }
                else
                {
                    if (!this.uxPdfImportImages.Checked && !this.uxPdfImportText.Checked)
                    {
                        e.Cancel = false;
                        e.ToolTipText = Resources.UCPage_DocContent_PDFCannotBeDiscarded;
                        e.MouseMoveBounds = this.uxKeepPdf.Bounds;
                    }
                }
            }
        }


        #endregion Private methods

        #region Protected methods

        /// <summary>
        /// Raises the <see cref="ValueChanged" /> event.
        /// </summary>
        protected virtual void OnValueChanged()
        {
            // The null check avoids invoking the event when no handler is subscribed.
            if (this.ValueChanged != null)
            {
                ValueChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Cleans up any resources being used.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The tool tip is built in code rather than added to components, so it is disposed
            // separately here.
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }

                if (this.uxToolTip != null)
                {
                    this.uxToolTip.Dispose();
                    // Clearing the field means a second Dispose call skips it.
                    this.uxToolTip = null;
                }
            }

            base.Dispose(disposing);
        }

        #endregion Protected methods
        #endregion Methods

        #region ICustomSelectionFocus Members

        /// <summary>
        /// Sets the control state to display "focus" or "selected" visually.
        /// </summary>
        /// <param name="fromBack">When true, set control state under the assumption that the
        /// focus came to this control because of back-traversal.</param>
        public void SetSelectionFocus(bool fromBack)
        {
            // The fromBack flag is ignored; focus always goes to the drive-letter box.
            this.uxIncludeDriveLetter.Focus();
        }

        #endregion Selection focus

        #region ToolTip

        // Lazily create the tool tip object, because it's not appropriate to display in the VS designer.
        private ToolTipEx uxToolTip;
        /// <summary>
        /// Creates the tool tip on first read and returns the same instance afterwards.
        /// </summary>
        private ToolTipEx ToolTip
        {
            get
            {
                if (this.uxToolTip == null)
                {
                    // The tip is attached to the PDF options container, so positions passed to it
                    // and tested in uxToolTip_ShowingToolTip use that container's child
                    // coordinates.
                    this.uxToolTip = new ToolTipEx(this.uxPDFOptionsContainer);
                    // The maximum width is taken once from the panel width at creation and is not
                    // updated on resize.
                    this.uxToolTip.ToolTipMaxWidth = this.Width;

                    // Set manual durations that are much higher than the defaults, so that the
                    // person editing the application will have a very long time to read this
                    // helpful warning (the default durations are too short for some French words
                    // in certain tooltips.)
                    this.uxToolTip.ShowDurationMaximum = Int32.MaxValue;
                    this.uxToolTip.ShowDurationMultiplier = 80;

                    // Subscribing inside the null check attaches the handler once per tool tip
                    // instance.
                    this.uxToolTip.ShowingToolTip += new EventHandler<ToolTipEx.ShowingToolTipEventArgs>(this.uxToolTip_ShowingToolTip);
                }

                return this.uxToolTip;
            }
        }
        #endregion ToolTip

        #region Win Designer
        #region Fields

        /// <summary>
        /// Last Keep PDF value chosen freely by the user, restored when the forced states end;
        /// starts false.
        /// </summary>
        bool valueOfKeepPDFThatUserWants = false;
        private System.ComponentModel.IContainer components;
        private CheckBox uxKeepPdf;
        private CheckBox uxIncludeDriveLetter;
        private CheckBox uxKeepSeparateDocs;
        private FlowPanel uxPDFOptionsContainer;
        private CheckBox uxFlattenFields;
        private Label uxPDFLabel;
        private CheckBox uxPdfImportAnnotations;
        private CheckBox uxPdfImportText;
        private CheckBox uxPdfMonoImages;
        private CheckBox uxPdfImportImages;
        private FlowPanel uxPdfCustomDPIContainer;
        private CheckBox uxPdfUseCustomDPI;
        private NumericUpDown uxPdfCustomDPI;

        #endregion Fields

        #region Public properties

        /// <summary>
        /// Gets and sets whether the entire directory structure is maintained when importing files,
        /// not only the file name.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal bool KeepFilesSeparate
        {
            get { return this.uxKeepSeparateDocs.Checked; }
            // Setting this runs HandleKeepSeparateDocs_CheckedChanged, which can change Keep PDF
            // and raises ValueChanged.
            set { this.uxKeepSeparateDocs.Checked = value; }
        }

        /// <summary>
        /// Gets and sets whether to include drive letters in imported documents.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal bool IncludeDriveLetters
        {
            get { return this.uxIncludeDriveLetter.Checked; }
            set { this.uxIncludeDriveLetter.Checked = value; }
        }

        /// <summary>
        /// Gets whether any PDF files should be imported into the document.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal bool ImportPDFs
        {
            // True when either import option is checked. It is the negation of the condition that
            // forces Keep PDF on.
            get { return this.uxPdfImportImages.Checked || this.uxPdfImportText.Checked; }
        }

        /// <summary>
        /// Gets and sets whether PDF files should be imported as images.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal bool ImportPDFImages
        {
            get { return this.uxPdfImportImages.Checked; }
            // The setter fires the import-images handler, which also updates which dependent
            // controls are enabled.
            set { this.uxPdfImportImages.Checked = value; }
        }

        /// <summary>
        /// Gets and sets whether PDF files should be imported as mono (black and white) images.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal bool ImportMonoPDFS
        {
            get { return this.uxPdfMonoImages.Checked; }
            set { this.uxPdfMonoImages.Checked = value; }
        }

        /// <summary>
        /// Gets and sets whether a custom DPI should be used when importing PDF images.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal bool PDFUseCustomDPI
        {
            get { return this.uxPdfUseCustomDPI.Checked; }
            set { this.uxPdfUseCustomDPI.Checked = value; }
        }

        /// <summary>
        /// Gets and sets the DPI to use when converting PDF images.
        /// Has no effect if <see cref="PDFUseCustomDPI" /> is false.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal int PDFCustomDPI
        {
            // The spinner holds a decimal from 1 to 32000, starting at 1. A value outside that
            // range passed to the setter makes NumericUpDown throw ArgumentOutOfRangeException.
            get { return (int)this.uxPdfCustomDPI.Value; }
            set { this.uxPdfCustomDPI.Value = value; }
        }

        /// <summary>
        /// Gets and sets whether annotations should be imported.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal bool ImportPDFAnnotations
        {
            get { return this.uxPdfImportAnnotations.Checked; }
            set { this.uxPdfImportAnnotations.Checked = value; }
        }

        /// <summary>
        /// Gets and sets whether PDF files should be imported with text.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal bool ImportPDFText
        {
            get { return this.uxPdfImportText.Checked; }
            set { this.uxPdfImportText.Checked = value; }
        }

        /// <summary>
        /// Gets and sets whether field code <see cref="QFPDFField" /> fields should be flattened.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal bool FlattenPDFFields
        {
            // The box starts checked in the designer, yet this returns false until text import is
            // on.
            get { return this.uxFlattenFields.Checked && this.ImportPDFText; }
            set { this.uxFlattenFields.Checked = value; }
        }

        /// <summary>
        /// Gets and sets whether PDF files should be kept as PDFs in the resulting Obnevio document.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal bool KeepPDFEdoc
        {
            // The setter goes through HandleKeepPdf_CheckedChanged, so setting true without
            // separate documents is reverted and shows the tool tip.
            get { return this.uxKeepPdf.Checked; }
            set { this.uxKeepPdf.Checked = value; }
        }

        #endregion Public properties

        #region ICustomHelpTopicId Members

        /// <summary>
        /// Gets the custom help topic ID for this class.
        /// </summary>
        public string HelpTopicID
        {
            // A fixed topic ID, returned for every instance.
            get { return "UC Document Content"; }
        }

        #endregion ICustomHelpTopicId Members

        #region Component Designer generated code

        /// <summary>
        /// Initializes required designer variable.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UCDocDataTab));
            this.uxKeepPdf = new System.Windows.Forms.CheckBox();
            this.uxIncludeDriveLetter = new System.Windows.Forms.CheckBox();
            this.uxKeepSeparateDocs = new System.Windows.Forms.CheckBox();
            this.uxPDFOptionsContainer = new Obnevio.UI.FlowPanel();
            this.uxFlattenFields = new System.Windows.Forms.CheckBox();
            this.uxPDFLabel = new System.Windows.Forms.Label();
            this.uxPdfImportAnnotations = new System.Windows.Forms.CheckBox();
            this.uxPdfImportText = new System.Windows.Forms.CheckBox();
            this.uxPdfMonoImages = new System.Windows.Forms.CheckBox();
            this.uxPdfImportImages = new System.Windows.Forms.CheckBox();
            this.uxPdfCustomDPIContainer = new Obnevio.UI.FlowPanel();
            this.uxPdfUseCustomDPI = new System.Windows.Forms.CheckBox();
            this.uxPdfCustomDPI = new System.Windows.Forms.NumericUpDown();
            this.uxPDFOptionsContainer.SuspendLayout();
            this.uxPdfCustomDPIContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxPdfCustomDPI)).BeginInit();
            this.SuspendLayout();
            // 
            // uxKeepPdf
            // 
            resources.ApplyResources(this.uxKeepPdf, "uxKeepPdf");
            this.uxKeepPdf.AutoEllipsis = true;
            this.uxKeepPdf.Name = "uxKeepPdf";
            this.uxKeepPdf.UseVisualStyleBackColor = true;
            this.uxKeepPdf.CheckedChanged += new System.EventHandler(this.HandleKeepPdf_CheckedChanged);
            // 
            // uxIncludeDriveLetter
            // 
            resources.ApplyResources(this.uxIncludeDriveLetter, "uxIncludeDriveLetter");
            this.uxIncludeDriveLetter.AutoEllipsis = true;
            this.uxIncludeDriveLetter.Name = "uxIncludeDriveLetter";
            this.uxIncludeDriveLetter.UseVisualStyleBackColor = true;
            this.uxIncludeDriveLetter.CheckedChanged += new System.EventHandler(this.HandleIncludeDriveLetter_CheckedChanged);
            // 
            // uxKeepSeparateDocs
            // 
            resources.ApplyResources(this.uxKeepSeparateDocs, "uxKeepSeparateDocs");
            this.uxKeepSeparateDocs.AutoEllipsis = true;
            this.uxKeepSeparateDocs.Name = "uxKeepSeparateDocs";
            this.uxKeepSeparateDocs.UseVisualStyleBackColor = true;
            this.uxKeepSeparateDocs.CheckedChanged += new System.EventHandler(this.HandleKeepSeparateDocs_CheckedChanged);
            // 
            // uxPDFOptionsContainer
            // 
            resources.ApplyResources(this.uxPDFOptionsContainer, "uxPDFOptionsContainer");
            this.uxPDFOptionsContainer.ArrangeByTabOrder = true;
            this.uxPDFOptionsContainer.AutoSizeHeight = true;
            this.uxPDFOptionsContainer.Controls.Add(this.uxFlattenFields);
            this.uxPDFOptionsContainer.Controls.Add(this.uxKeepPdf);
            this.uxPDFOptionsContainer.Controls.Add(this.uxPDFLabel);
            this.uxPDFOptionsContainer.Controls.Add(this.uxPdfImportAnnotations);
            this.uxPDFOptionsContainer.Controls.Add(this.uxPdfImportText);
            this.uxPDFOptionsContainer.Controls.Add(this.uxPdfMonoImages);
            this.uxPDFOptionsContainer.Controls.Add(this.uxPdfImportImages);
            this.uxPDFOptionsContainer.Controls.Add(this.uxPdfCustomDPIContainer);
            this.uxPDFOptionsContainer.Name = "uxPDFOptionsContainer";
            this.uxPDFOptionsContainer.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.uxPDFOptionsContainer.ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)(((Obnevio.UI.FlowPanel.AutoResize.BeforeReadjustablePosition | Obnevio.UI.FlowPanel.AutoResize.AfterReadjustablePosition)
            | Obnevio.UI.FlowPanel.AutoResize.ResizeToLargestShowing)));
            // 
            // uxFlattenFields
            // 
            resources.ApplyResources(this.uxFlattenFields, "uxFlattenFields");
            this.uxFlattenFields.AutoEllipsis = true;
            this.uxFlattenFields.Checked = true;
            this.uxFlattenFields.CheckState = System.Windows.Forms.CheckState.Checked;
            this.uxFlattenFields.Name = "uxFlattenFields";
            this.uxFlattenFields.UseVisualStyleBackColor = true;
            this.uxFlattenFields.CheckedChanged += new System.EventHandler(this.HandleFlattenFields_CheckedChanged);
            // 
            // uxPDFLabel
            // 
            resources.ApplyResources(this.uxPDFLabel, "uxPDFLabel");
            this.uxPDFLabel.AutoEllipsis = true;
            this.uxPDFLabel.Name = "uxPDFLabel";
            // 
            // uxPdfImportAnnotations
            // 
            resources.ApplyResources(this.uxPdfImportAnnotations, "uxPdfImportAnnotations");
            this.uxPdfImportAnnotations.AutoEllipsis = true;
            this.uxPdfImportAnnotations.Name = "uxPdfImportAnnotations";
            this.uxPdfImportAnnotations.UseVisualStyleBackColor = true;
            this.uxPdfImportAnnotations.CheckedChanged += new System.EventHandler(this.HandlePdfImportAnnotations_CheckedChanged);
            // 
            // uxPdfImportText
            // 
            resources.ApplyResources(this.uxPdfImportText, "uxPdfImportText");
            this.uxPdfImportText.AutoEllipsis = true;
            this.uxPdfImportText.Name = "uxPdfImportText";
            this.uxPdfImportText.UseVisualStyleBackColor = true;
            this.uxPdfImportText.CheckedChanged += new System.EventHandler(this.HandlePdfImportText_CheckedChanged);
            // 
            // uxPdfMonoImages
            // 
            resources.ApplyResources(this.uxPdfMonoImages, "uxPdfMonoImages");
            this.uxPdfMonoImages.AutoEllipsis = true;
            this.uxPdfMonoImages.Name = "uxPdfMonoImages";
            this.uxPdfMonoImages.UseVisualStyleBackColor = true;
            this.uxPdfMonoImages.CheckedChanged += new System.EventHandler(this.HandlePdfMonoImages_CheckedChanged);
            // 
            // uxPdfImportImages
            // 
            resources.ApplyResources(this.uxPdfImportImages, "uxPdfImportImages");
            this.uxPdfImportImages.AutoEllipsis = true;
            this.uxPdfImportImages.Name = "uxPdfImportImages";
            this.uxPdfImportImages.UseVisualStyleBackColor = true;
            this.uxPdfImportImages.CheckedChanged += new System.EventHandler(this.HandlePdfImportImages_CheckedChanged);
            // 
            // uxPdfCustomDPIContainer
            // 
            resources.ApplyResources(this.uxPdfCustomDPIContainer, "uxPdfCustomDPIContainer");
            this.uxPdfCustomDPIContainer.ArrangeByTabOrder = true;
            this.uxPdfCustomDPIContainer.Controls.Add(this.uxPdfUseCustomDPI);
            this.uxPdfCustomDPIContainer.Controls.Add(this.uxPdfCustomDPI);
            this.uxPdfCustomDPIContainer.Name = "uxPdfCustomDPIContainer";
            // 
            // uxPdfUseCustomDPI
            // 
            resources.ApplyResources(this.uxPdfUseCustomDPI, "uxPdfUseCustomDPI");
            this.uxPdfUseCustomDPI.Name = "uxPdfUseCustomDPI";
            this.uxPdfUseCustomDPI.UseVisualStyleBackColor = true;
            this.uxPdfUseCustomDPI.CheckedChanged += new System.EventHandler(this.HandlePdfUseCustomDPI_CheckedChanged);
            // 
            // uxPdfCustomDPI
            // 
            resources.ApplyResources(this.uxPdfCustomDPI, "uxPdfCustomDPI");
            this.uxPdfCustomDPI.Maximum = new decimal(new int[] {
            32000,
            0,
            0,
            0});
            this.uxPdfCustomDPI.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.uxPdfCustomDPI.Name = "uxPdfCustomDPI";
            this.uxPdfCustomDPI.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.uxPdfCustomDPI.ValueChanged += new System.EventHandler(this.HandlePdfCustomDPI_ValueChanged);
            // 
            // UCDocDataTab
            // 
            this.ArrangeByTabOrder = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxPDFOptionsContainer);
            this.Controls.Add(this.uxIncludeDriveLetter);
            this.Controls.Add(this.uxKeepSeparateDocs);
            this.Name = "UCDocDataTab";
            this.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)(((Obnevio.UI.FlowPanel.AutoResize.BeforeReadjustablePosition | Obnevio.UI.FlowPanel.AutoResize.AfterReadjustablePosition)
            | Obnevio.UI.FlowPanel.AutoResize.ResizeToLargestShowing)));
            this.uxPDFOptionsContainer.ResumeLayout(false);
            this.uxPdfCustomDPIContainer.ResumeLayout(false);
            this.uxPdfCustomDPIContainer.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxPdfCustomDPI)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion Component Designer generated code

        #endregion Win Designer
    }
}
