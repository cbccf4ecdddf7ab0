using Obnevio.ComponentModel;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.UI;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.UC
{
    /// <summary>
    /// A Universal Capture post-processing tab control.
    /// </summary>
    [HelpTopic(Keyword = "Configuring Universal Capture Properties")]
    public partial class UCPostProcessingTab : RtlUserControl, ICustomSelectionFocus, IHelpTopicID
    {
        /// <summary>
        /// Whether or not the tab control is valid and can go to the next page.
        /// </summary>
        private bool isValid = true;

        /// <summary>
        /// Occurs when the tab control's value has changed.
        /// </summary>
        public event EventHandler ValueChanged;

        /// <summary>
        /// Occurs when the tab control is valid or invalid and can (or cannot) go to the next page.
        /// </summary>
        public event EventHandler IsValidChanged;

        /// <summary>
        /// Initializes a new Universal Capture post-processing tab.
        /// </summary>
        public UCPostProcessingTab()
        {
            InitializeComponent();
            // With Move unchecked at construction, this leaves the tab valid.
            this.ValidatePath();
        }

        /// <summary>
        /// Whether or not the tab control is valid and can go to the next page.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return this.isValid;
            }

            set
            {
                if (this.isValid != value)
                {
                    this.isValid = value;
                    this.OnIsValidChanged();
                }
            }
        }

        /// <summary>
        /// Whether the Universal Capture process should delete the retrieved files.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal bool DeleteFiles
        {
            get { return this.uxDeleteImages.Checked; }
            set { this.uxDeleteImages.Checked = value; }
        }

        /// <summary>
        /// Whether the Universal Capture process should move the retrieved files.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal bool MoveFiles
        {
            get { return this.uxMoveImages.Checked; }
            set { this.uxMoveImages.Checked = value; }
        }

        /// <summary>
        /// The path for moving files.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal string MoveFilesPath
        {
            get { return this.uxMoveImagesPath.Text; }
            set { this.uxMoveImagesPath.Text = value; }
        }

        /// <summary>
        /// Whether the Universal Capture process should ignore the retrieved files.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal bool IgnoreFiles
        {
            get { return this.uxDoNothing.Checked; }
            set { this.uxDoNothing.Checked = value; }
        }

        /// <summary>
        /// The help topic keyword associated with this control.
        /// </summary>
        public string HelpTopicID
        {
            get { return "UC Post-Processing"; }
        }

        /// <summary>
        /// Sets the selection focus.
        /// </summary>
        /// <param name="fromBack">Whether the focus is being set from the back tab (going backwards) or not.</param>
        public void SetSelectionFocus(bool fromBack)
        {
            // Focus goes to the checked option. The final branch covers both Move and no option
            // checked, and focuses the path box either way.
            if (this.uxDoNothing.Checked)
            {
                this.uxDoNothing.Focus();
            }
            else if (this.uxDeleteImages.Checked)
            {
                this.uxDeleteImages.Focus();
            }
            else
            {
                this.uxMoveImagesPath.SelectAll();
                this.uxMoveImagesPath.Focus();
            }
        }

        /// <summary>
        /// Raises the event named IsValidChanged.
        /// </summary>
        protected virtual void OnIsValidChanged()
        {
            this.IsValidChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles the ValueChanged event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void HandleValueChanged(object sender, EventArgs e)
        {
            this.ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles the CheckedChanged event of the uxMoveImages control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void HandleMoveImages_CheckedChanged(object sender, EventArgs e)
        {
            // Radio buttons in one container raise CheckedChanged on both the cleared and the
            // newly checked button. Leaving Move therefore also runs this handler, which disables
            // the path and revalidates.
            this.uxMoveImagesContainer.Enabled = this.uxMoveImages.Checked;
            this.HandleValueChanged(sender, e);
            // Validation depends on the Move option, so it reruns on every change of that option,
            // not only on path edits.
            this.ValidatePath();
        }

        /// <summary>
        /// Handles the Click event of the uxBrowse control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void HandleMovePathPicker_Click(object sender, EventArgs e)
        {
            try
            {
                using (FolderBrowserDialog dialog = new FolderBrowserDialog())
                {
                    dialog.Description = Resources.UC_PostProcessing_FolderBrowserInstructions;
                    // The browser opens at the current text, even when it is blank.
                    dialog.SelectedPath = this.MoveFilesPath;
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        this.MoveFilesPath = dialog.SelectedPath;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// Validates the move images path.
        /// </summary>
        private void ValidatePath()
        {
            // A path is required only when Move is checked. With Delete checked and a blank path,
            // the tab is valid; with Move checked and "   ", it is invalid.
            bool isValid = (!this.MoveFiles || !string.IsNullOrWhiteSpace(this.MoveFilesPath));
            this.uxMoveImagesValidation.ErrorMessage = isValid ? string.Empty : Resources.UC_PathIsBlank;
            this.IsValid = isValid;
        }

        /// <summary>
        /// Handles the TextChanged event of the uxMoveImagesPath control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void HandleMoveImagesPath_TextChanged(object sender, EventArgs e)
        {
            // ValueChanged is raised before validation, so listeners still see the IsValid value
            // from before this edit.
            this.HandleValueChanged(sender, e);
            this.ValidatePath();
        }
    }
}
