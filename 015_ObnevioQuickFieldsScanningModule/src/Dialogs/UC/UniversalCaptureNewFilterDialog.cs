/*
 * A WinForms dialog for building or editing a named list of file type filters such as "*.jpg". The
 * constructor fills a sorted combo box with extensions read from the local machine registry. The
 * user moves entries between that combo box and a multi-select list box, and entries go back when
 * removed. After every change to the name or to the list, ValidateFileTypeList runs again and
 * enables OK only when at least one filter is chosen and the name passes its checks. Callers read
 * ListName and FileTypes after the dialog closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Obnevio.Collections;
using Obnevio.ComponentModel;
using Obnevio.Project;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Utilities;
using Obnevio.UI;
using System.Globalization;
using System.Windows;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.UC
{
    /// <summary>
    /// Dialog that allows the user to configure a new file type list to use for
    /// universal capture.  A file type list is a description of the filter ("Graphics Files (*.jpg;*.gif)", *.jpg;*.gif) and a semi-colon delimited
    /// list of filters ("*.jpg;*.gif").
    /// </summary>
    [HelpTopic(Keyword = "Configuring Universal Capture Additional Settings")]
    public class UniversalCaptureNewFilterDialog : Form
    {
        #region Private Members

        /// <summary>
        /// Names that the entered name must not match, compared ignoring case; the editing
        /// constructor replaces it with a copy that lacks the list's own name.
        /// </summary>
        private IEnumerable<string> existingNames;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button uxOK;
        private System.Windows.Forms.Button uxCancel;
        private System.Windows.Forms.Label uxNameLabel;
        private System.Windows.Forms.TextBox uxDescription;
        private System.Windows.Forms.ComboBox uxAvailableFilters;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button uxAddFilter;
        private System.Windows.Forms.ListBox uxSelectedFilters;
        private System.Windows.Forms.Button uxRemoveFilters;
        private System.Windows.Forms.Button uxHelp;
        private Obnevio.UI.FlowPanel uxNameContainer;
        private Obnevio.UI.ValidationButton uxNameValidation;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of this dialog.
        /// </summary>
        /// <param name="existingNames">The existing names in the file type lists to use for validation.</param>
        public UniversalCaptureNewFilterDialog(IEnumerable<string> existingNames)
        {
            InitializeComponent();

            this.existingNames = existingNames;

            // Sorted is set before the list is filled, so registry entries and any entries
            // returned later by remove stay in alphabetical order.
            uxAvailableFilters.Sorted = true;

            // Add the filters to the list of possible extensions.
            PopulateAvailableFileTypes();

            // Select the first dynamic extension (there is none when the registry lists no file
            // extensions).
            if (uxAvailableFilters.Items.Count > 0)
            {
                uxAvailableFilters.SelectedIndex = 0;
            }

            LfHelpProvider.RegisterControl(this);

            // Runs once with an empty name and no filters, so OK starts disabled and the
            // blank-name message is shown.
            ValidateFileTypeList();
        }

        /// <summary>
        /// Creates a new instance of this dialog.
        /// </summary>
        /// <param name="name">
        /// The name of the file type list to edit.
        /// </param>
        /// <param name="types">
        /// The list of file types to select as defaults. Tokens in this list that are not 
        /// in the form "*.extension" will be ignored.
        /// </param>
        /// <param name="existingNames">The existing names in the file type lists to use for validation.</param>
        public UniversalCaptureNewFilterDialog(string name, string[] types, IEnumerable<string> existingNames)
            : this(existingNames)
        {
            Text = Resources.UC_Filter_EditFileTypeList;
            uxDescription.Text = name;

            // The list's current name is dropped from the copy, so keeping it unchanged is not
            // reported as a duplicate; List.Remove takes out only the first exact, case-sensitive
            // match.
            List<string> mutableCopy = new List<string>(existingNames);
            mutableCopy.Remove(name);
            this.existingNames = mutableCopy;

            // Each given token is moved into the selected list as it stands, without checking its
            // form.
            AddFileTypes(types);

            ValidateFileTypeList();
        }

        #endregion

        #region Properties

        internal string ListName
        {
            get { return uxDescription.Text; }
        }

        internal string[] FileTypes
        {
            // Returns the selected filters as strings, in the order the list box shows them.
            get { return (new List<string>(from string fileType in uxSelectedFilters.Items select fileType)).ToArray(); }
        }

        #endregion

        #region Overrides

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Return)
            {
                // While the combo box has focus, Return either closes an open drop-down or adds
                // the current text, and returning true consumes the key so the form's AcceptButton
                // (OK) is not clicked; in any other control Return goes to the base handling.
                if (uxAvailableFilters.Focused)
                {
                    if (uxAvailableFilters.DroppedDown)
                    {
                        uxAvailableFilters.DroppedDown = false;
                    }
                    else
                    {
                        AddSelectedFileType();
                    }

                    return true;
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        #endregion

        #region Private Methods

        private void AddFileTypes(string[] fileTypes)
        {
            foreach (string fileType in fileTypes)
            {
                // Removing a token the combo box does not hold, such as one typed by hand, does
                // nothing.
                uxAvailableFilters.Items.Remove(fileType);

                // Skips duplicates, so {"*.jpg", "*.jpg"} adds a single entry.
                if (!uxSelectedFilters.Items.Contains(fileType))
                {
                    uxSelectedFilters.Items.Add(fileType);
                }
            }
        }

        private void PopulateAvailableFileTypes()
        {
            try
            {
                // Manually enumerate through the registry. (HKML\Software\Classes). We need to detect extensions
                // that start with *.*. Need to use the registry because *.*x will crash with the Directory.Enum Functions.
                RegistryKey fileExtensionSearchKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes");
                // Only the leading run of names that start with a dot is read: "*" is skipped, and
                // the loop stops at the first name without a dot.
                foreach (string subKeyName in fileExtensionSearchKey.GetSubKeyNames())
                {
                    if (subKeyName == "*")
                    {
                        continue;
                    }

                    if (!subKeyName.StartsWith("."))
                    {
                        // We enumerated past the file types
                        break;
                    }

                    RegistryKey extensionSubKey = fileExtensionSearchKey.OpenSubKey(subKeyName);
                    // An extension is offered only when its key has a "Content Type" value, and it
                    // is shown as "*" plus the key name, for example ".png" becomes "*.png".
                    if ((extensionSubKey != null) && (extensionSubKey.GetValue("Content Type") != null))
                    {
                        uxAvailableFilters.Items.Add("*" + subKeyName);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        private void AddSelectedFileType()
        {
            try
            {
                // Saved before the item is removed from the combo box, so the selection can stay
                // at the same position afterwards.
                int savedIndex = uxAvailableFilters.SelectedIndex;

                // The combo text may hold several filters separated by semicolons, so
                // "*.jpg;*.gif" gives two tokens.
                string[] tokens = uxAvailableFilters.Text.Split(new char[] { ';' });
                bool goodTokens = true;

                foreach (string token in tokens)
                {
                    // Every token must start with "*."; "*.jpg;gif" or an empty text fails the
                    // check and shows a warning, and nothing is added.
                    if (!token.StartsWith("*."))
                    {
                        goodTokens = false;
                    }
                }

                if (goodTokens)
                {
                    AddFileTypes(tokens);
                    // Keeps the selection at the same position but limits it to the last item:
                    // with index 4 of 5 items, 4 remain and Min(4, 3) selects 3. A saved index of
                    // -1 (typed text) or an emptied list gives -1, which clears the selection.
                    uxAvailableFilters.SelectedIndex = Math.Min(savedIndex, uxAvailableFilters.Items.Count - 1);

                    ValidateFileTypeList();
                }
                else
                {
                    RtlMessageBox.Show(this, Resources.UniversalCapture_InvalidFileType, SR.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        private void ValidateFileTypeList()
        {
            try
            {
                // Validate that name is filled in.
                if (String.IsNullOrEmpty(uxDescription.Text))
                {
                    uxNameValidation.ErrorMessage = Resources.UC_Filter_NameIsBlank;
                }

                // Validate that the name does not duplicate an existing name, ignoring case.
                else if (existingNames.Contains(uxDescription.Text, StringComparison.CurrentCultureIgnoreCase))
                {
                    uxNameValidation.ErrorMessage = string.Format(CultureInfo.CurrentCulture, Resources.UC_Filter_DuplicateName, uxDescription.Text);
                }

                // Clear the validation message if no previous validation failed.
                else
                {
                    uxNameValidation.ErrorMessage = String.Empty;
                }

                // Enable the OK button only if there are selected filters and the name is not blank
                uxOK.Enabled = (uxSelectedFilters.Items.Count > 0) && String.IsNullOrWhiteSpace(uxNameValidation.ErrorMessage);
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        #endregion

        #region Event Handlers

        private void HandleAddFilter_Click(object sender, EventArgs e)
        {
            try
            {
                AddSelectedFileType();
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        private void HandleSelectedFilters_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Remove is enabled only while at least one entry is selected.
            uxRemoveFilters.Enabled = (uxSelectedFilters.SelectedItems.Count > 0);
        }

        private void HandleRemoveFilters_Click(object sender, EventArgs e)
        {
            try
            {
                // The indices are copied and sorted ascending, so the first entry is the lowest
                // selected position.
                ArrayList selectedIndices = new ArrayList(uxSelectedFilters.SelectedIndices);
                selectedIndices.Sort();

                int firstRemovedIndex = (int)selectedIndices[0];

                // Step backwards through the selection so remove doesn't hose up the 
                // selected indexes.
                for (int i = selectedIndices.Count - 1; i >= 0; i--)
                {
                    int selectedIndex = (int)selectedIndices[i];
                    string selectedItem = (string)uxSelectedFilters.Items[selectedIndex];
                    uxSelectedFilters.Items.RemoveAt(selectedIndex);
                    // Each removed filter goes back to the combo box, where Sorted puts it in
                    // alphabetical order.
                    uxAvailableFilters.Items.Add(selectedItem);
                }

                if (uxSelectedFilters.Items.Count > 0)
                {
                    // Moves the selection to where the removed block began, or to the last item if
                    // fewer remain. With {1,3} selected out of 5, 3 remain and index 1 is
                    // selected. With {3,4} selected out of 5, 3 remain, 3 >= 2, so index 2 is
                    // selected.
                    if (firstRemovedIndex >= uxSelectedFilters.Items.Count - 1)
                    {
                        uxSelectedFilters.SelectedIndex = uxSelectedFilters.Items.Count - 1;
                    }
                    else
                    {
                        uxSelectedFilters.SelectedIndex = firstRemovedIndex;
                    }
                }

                // Removing filters can leave the list empty, so OK may need to be disabled again.
                ValidateFileTypeList();
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        private void HandleDescription_TextChanged(object sender, EventArgs e)
        {
            try
            {
                ValidateFileTypeList();
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        private void HandleHelp_Click(object sender, EventArgs e)
        {
            try
            {
                LfHelpProvider.ShowHelp(this);
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        #endregion

        #region Designer

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Matches the RegisterControl call in the constructor and runs on both dispose paths,
            // before the base class releases the form.
            LfHelpProvider.UnregisterControl(this);

            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UniversalCaptureNewFilterDialog));
            this.uxOK = new System.Windows.Forms.Button();
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxNameLabel = new System.Windows.Forms.Label();
            this.uxDescription = new System.Windows.Forms.TextBox();
            this.uxAvailableFilters = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.uxAddFilter = new System.Windows.Forms.Button();
            this.uxSelectedFilters = new System.Windows.Forms.ListBox();
            this.uxRemoveFilters = new System.Windows.Forms.Button();
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxNameContainer = new Obnevio.UI.FlowPanel();
            this.uxNameValidation = new Obnevio.UI.ValidationButton();
            this.uxNameContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxOK
            // 
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            // 
            // uxCancel
            // 
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // uxNameLabel
            // 
            resources.ApplyResources(this.uxNameLabel, "uxNameLabel");
            this.uxNameLabel.Name = "uxNameLabel";
            // 
            // uxDescription
            // 
            resources.ApplyResources(this.uxDescription, "uxDescription");
            this.uxDescription.Name = "uxDescription";
            this.uxDescription.TextChanged += new System.EventHandler(this.HandleDescription_TextChanged);
            // 
            // uxAvailableFilters
            // 
            resources.ApplyResources(this.uxAvailableFilters, "uxAvailableFilters");
            this.uxAvailableFilters.FormattingEnabled = true;
            this.uxAvailableFilters.Name = "uxAvailableFilters";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // uxAddFilter
            // 
            resources.ApplyResources(this.uxAddFilter, "uxAddFilter");
            this.uxAddFilter.Name = "uxAddFilter";
            this.uxAddFilter.UseVisualStyleBackColor = true;
            this.uxAddFilter.Click += new System.EventHandler(this.HandleAddFilter_Click);
            // 
            // uxSelectedFilters
            // 
            resources.ApplyResources(this.uxSelectedFilters, "uxSelectedFilters");
            this.uxSelectedFilters.FormattingEnabled = true;
            this.uxSelectedFilters.Name = "uxSelectedFilters";
            this.uxSelectedFilters.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.uxSelectedFilters.SelectedIndexChanged += new System.EventHandler(this.HandleSelectedFilters_SelectedIndexChanged);
            // 
            // uxRemoveFilters
            // 
            resources.ApplyResources(this.uxRemoveFilters, "uxRemoveFilters");
            this.uxRemoveFilters.Name = "uxRemoveFilters";
            this.uxRemoveFilters.UseVisualStyleBackColor = true;
            this.uxRemoveFilters.Click += new System.EventHandler(this.HandleRemoveFilters_Click);
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            this.uxHelp.Click += new System.EventHandler(this.HandleHelp_Click);
            // 
            // uxNameContainer
            // 
            resources.ApplyResources(this.uxNameContainer, "uxNameContainer");
            this.uxNameContainer.ArrangeByTabOrder = true;
            this.uxNameContainer.Controls.Add(this.uxNameValidation);
            this.uxNameContainer.Controls.Add(this.uxDescription);
            this.uxNameContainer.Name = "uxNameContainer";
            this.uxNameContainer.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.Grow;
            // 
            // uxNameValidation
            // 
            this.uxNameValidation.DisabledAlpha = ((byte)(200));
            resources.ApplyResources(this.uxNameValidation, "uxNameValidation");
            this.uxNameValidation.Name = "uxNameValidation";
            this.uxNameValidation.RightToLeftLayout = false;
            // 
            // UniversalCaptureNewFilterDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxNameLabel);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxRemoveFilters);
            this.Controls.Add(this.uxSelectedFilters);
            this.Controls.Add(this.uxAddFilter);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.uxAvailableFilters);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxNameContainer);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UniversalCaptureNewFilterDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.uxNameContainer.ResumeLayout(false);
            this.uxNameContainer.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #endregion
    }
}
