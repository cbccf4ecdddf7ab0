using Obnevio.Collections;
using Obnevio.ComponentModel;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.UI;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.UC
{
    /// <summary>
    /// A Universal Capture filter tab control.
    /// </summary>
    [HelpTopic(Keyword = "Configuring Universal Capture Properties")]
    public partial class UCFilterTab : RtlUserControl, ICustomSelectionFocus, IHelpTopicID
    {
        /// <summary>
        /// Used for the built-in filter list.
        /// </summary>
        private const string imageFileTypes = "*.jpg;*.jpeg;*.tif;*.tiff;*.png;*.gif;*.bmp";

        /// <summary>
        /// Used for the built-in filter list.
        /// </summary>
        private const string pdfFileTypes = "*.pdf";

        /// <summary>
        /// Used for the built-in filter list.
        /// </summary>
        private const string officeFileTypes = "*.docx;*.doc;*.xlsx;*.xls";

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
        /// Initializes a new Universal Capture filter tab.
        /// </summary>
        public UCFilterTab()
        {
            // InitializeComponent must run first because the steps below fill and read its
            // controls.
            InitializeComponent();
            PopulateFileTypesList(null);
            PopulateRecentFolders();
            // The text box starts blank, and TextChanged does not fire for that initial value, so
            // validation is run here; it sets IsValid to false before any handler can subscribe.
            ValidateSearchPath();
        }

        /// <summary>
        /// Whether or not the tab control is valid and can go to the next page.
        /// </summary>
        public bool IsValid
        {
            get { return this.isValid; }
            set
            {
                // IsValidChanged is raised only on a real transition, so setting the same value
                // repeatedly stays silent.
                if (this.isValid != value)
                {
                    this.isValid = value;
                    this.OnIsValidChanged();
                }
            }
        }

        /// <summary>
        /// The help topic keyword associated with this control.
        /// </summary>
        public string HelpTopicID
        {
            get { return "UC Retrieve Files"; }
        }

        /// <summary>
        /// The search path.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal string SearchPath
        {
            get { return this.uxSearchPath.Text; }
            set { this.uxSearchPath.Text = value; }
        }

        /// <summary>
        /// Whether or not to search subfolders.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal bool SearchSubfolders
        {
            get { return this.uxSearchSubfolders.Checked; }
            set { this.uxSearchSubfolders.Checked = value; }
        }

        /// <summary>
        /// The current file type string.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal string CurrentFileTypesAsString
        {
            get
            {
                // With nothing selected this returns an empty string, never null.
                if (this.uxFileTypes.SelectedItem is FileTypeList list)
                {
                    return list.FileTypesAsString;
                }

                return string.Empty;
            }
            set
            {
                // Matching is by the exact joined string, so "*.pdf;*.jpg" does not select a list
                // stored as "*.jpg;*.pdf". When no list matches, the current selection is left as
                // it was.
                if (!string.IsNullOrEmpty(value))
                {
                    foreach (FileTypeList list in this.uxFileTypes.Items)
                    {
                        if (list.FileTypesAsString == value)
                        {
                            this.uxFileTypes.SelectedItem = list;
                            break;
                        }
                    }
                }
                else
                {
                    this.uxFileTypes.SelectedItem = null;
                }
            }
        }

        /// <summary>
        /// Sets the selection focus.
        /// </summary>
        /// <param name="fromBack">Whether the focus is being set from the back tab (going backwards) or not.</param>
        public void SetSelectionFocus(bool fromBack)
        {
            this.uxSearchPath.SelectAll();
            this.uxSearchPath.Focus();
        }

        /// <summary>
        /// Saves the file type lists to the registry.
        /// </summary>
        public void SaveFileTypeListsToRegistry()
        {
            try
            {
                const string customFilterKeyPath = @"SOFTWARE\ObneVio\Universal Capture\CustomFilters";

                // The whole key is removed and rebuilt so that lists deleted in the filters dialog
                // also disappear from the registry. The false argument means a missing key is not
                // an error.
                Registry.CurrentUser.DeleteSubKeyTree(customFilterKeyPath, false);
                RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(customFilterKeyPath);
                foreach (FileTypeList list in this.uxFileTypes.Items)
                {
                    // Only the three built-in strings are skipped, compared exactly. Every other
                    // list in the combo box is written, whatever its IsDefaultList value.
                    if ((list.FileTypesAsString != imageFileTypes) &&
                        (list.FileTypesAsString != pdfFileTypes) &&
                        (list.FileTypesAsString != officeFileTypes))
                    {
                        // The list name is the value name, so two lists with the same name leave
                        // only the last one written.
                        registryKey.SetValue(list.ListName, list.FileTypesAsString);
                    }
                }
            }
            catch (Exception ex)
            {
                // Registry write failures go to the configuration handler rather than the
                // application handler.
                ex.HandleConfigurationException();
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
        /// Handles the Click event of the uxSearchPathPicker control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void HandleSearchPathPicker_Click(object sender, EventArgs e)
        {
            try
            {
                using (FolderBrowserDialog dialog = new FolderBrowserDialog())
                {
                    dialog.Description = Resources.UC_Filter_FolderBrowserInstructions;
                    dialog.SelectedPath = this.SearchPath;
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        this.SearchPath = dialog.SelectedPath;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// Populates the file types list.
        /// </summary>
        /// <param name="selectedList">The selected file type list.</param>
        /// <param name="fileTypeLists">The file type lists.</param>
        private void PopulateFileTypesList(FileTypeList selectedList, FileTypeList[] fileTypeLists = null)
        {
            try
            {
                // Items are cleared first, so calling this again replaces the lists rather than
                // appending to them.
                this.uxFileTypes.Items.Clear();

                // The lists are merged only when none are supplied. When the dialog supplies them,
                // they are shown exactly as given.
                if (fileTypeLists == null)
                {
                    // Merge order: built-ins first, then per-user custom lists, then machine-wide
                    // lists. Earlier entries win over later duplicates.
                    List<FileTypeList> combinedLists = new List<FileTypeList>();
                    combinedLists.Add(new FileTypeList(Resources.ImageFilesFilter, imageFileTypes));
                    combinedLists.Add(new FileTypeList(Resources.PDFFilesFilter, pdfFileTypes));
                    combinedLists.Add(new FileTypeList(Resources.OfficeFilesFilter, officeFileTypes));

                    foreach (FileTypeList fileType in GetFileTypeLists(true))
                    {
                        // A custom list is dropped only when its joined string equals one already
                        // present. The same types in another order are still added.
                        if (!combinedLists.Any(f => f.FileTypesAsString == fileType.FileTypesAsString))
                        {
                            combinedLists.Add(fileType);
                        }
                    }

                    foreach (FileTypeList list in GetFileTypeLists(false))
                    {
                        // A machine-wide list that matches an existing entry by contents is not
                        // added. The existing entry is marked default instead, so an HKLM value
                        // "*.pdf" marks the built-in PDF entry as default.
                        FileTypeList existingList = combinedLists.FirstOrDefault(x => x.FileTypes.HasSameContents(list.FileTypes, false));
                        if (existingList == null)
                        {
                            if (!combinedLists.Any(f => f.FileTypesAsString == list.FileTypesAsString))
                            {
                                combinedLists.Add(list);
                            }
                        }
                        else
                        {
                            existingList.IsDefaultList = true;
                        }
                    }

                    fileTypeLists = combinedLists.ToArray();
                }

                this.uxFileTypes.Items.AddRange(fileTypeLists);

                // Passing null, as the constructor does, leaves no filter selected.
                this.uxFileTypes.SelectedItem = selectedList;
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// Gets the file types lists from the registry.
        /// </summary>
        /// <param name="retrieveUserFileTypeLists">Whether to retrieve from HKLM (the default filters) or HKCU (the custom filters).</param>
        /// <returns>An array of file type lists</returns>
        private FileTypeList[] GetFileTypeLists(bool retrieveUserFileTypeLists)
        {
            // On a missing key or an error this returns an empty array, so callers never receive
            // null.
            List<FileTypeList> fileTypeLists = new List<FileTypeList>();
            try
            {
                string keyPath = @"SOFTWARE\ObneVio\Universal Capture\";
                RegistryKey rootKey;
                if (retrieveUserFileTypeLists)
                {
                    rootKey = Registry.CurrentUser;
                    keyPath += @"CustomFilters";
                }
                else
                {
                    rootKey = Registry.LocalMachine;
                    keyPath += @"Filters";
                }

                // The key is opened read-only. A null result means the key does not exist.
                RegistryKey registryKey = rootKey.OpenSubKey(keyPath);
                if (registryKey != null)
                {
                    string[] valueNames = registryKey.GetValueNames();
                    foreach (string valueName in valueNames)
                    {
                        // The unnamed default value is skipped.
                        if (!string.IsNullOrEmpty(valueName))
                        {
                            string fileListValue = registryKey.GetValue(valueName) as string;
                            // Only string values are used. Values of any other registry type are
                            // skipped.
                            if (fileListValue != null)
                            {
                                // Lists read from HKLM are flagged as default. Lists read from
                                // HKCU are not.
                                fileTypeLists.Add(new FileTypeList(valueName, fileListValue, !retrieveUserFileTypeLists));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
            return fileTypeLists.ToArray();
        }

        /// <summary>
        /// Populates the recent folders recent details.
        /// </summary>
        private void PopulateRecentFolders()
        {
            try
            {
                const string keyPath = @"SOFTWARE\ObneVio\Universal Capture\Directories";
                RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(keyPath);

                if (registryKey != null)
                {
                    // The value names themselves are the folder paths. The value data is never
                    // read.
                    foreach (string path in registryKey.GetValueNames().Distinct())
                    {
                        // Adding items does not change the text box text, so this neither triggers
                        // validation nor raises ValueChanged.
                        if (!string.IsNullOrEmpty(path))
                        {
                            this.uxSearchPath.Items.Add(path);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// Handles the LinkClicked event of the uxFileTypePicker control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.LinkLabelLinkClickedEventArgs"/> instance containing the event data.</param>
        private void HandleFileTypePicker_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                FileTypeList currentSelected = (FileTypeList)this.uxFileTypes.SelectedItem;
                using (UniversalCaptureFiltersDialog dialog = new UniversalCaptureFiltersDialog(this.uxFileTypes.Items.Cast<FileTypeList>(), currentSelected))
                {
                    if (dialog.ShowDialogRtl(this) == DialogResult.OK)
                    {
                        // The combo box is repopulated before saving because
                        // SaveFileTypeListsToRegistry reads its items.
                        this.PopulateFileTypesList(dialog.SelectedFileTypeList, dialog.FileTypeLists);
                        this.SaveFileTypeListsToRegistry();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// Validates the search path.
        /// </summary>
        private void ValidateSearchPath()
        {
            // A path made only of whitespace counts as blank.
            bool isValid = !string.IsNullOrWhiteSpace(this.SearchPath);
            this.uxSearchPathValidation.ErrorMessage = isValid ? string.Empty : Resources.UC_PathIsBlank;
            this.IsValid = isValid;
        }

        /// <summary>
        /// Handles the TextChanged event of the uxSearchPath control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void HandleSearchPath_TextChanged(object sender, EventArgs e)
        {
            // ValueChanged is raised before validation, so listeners still see the IsValid value
            // from before this edit.
            this.HandleValueChanged(sender, e);
            this.ValidateSearchPath();
        }

        /// <summary>
        /// A simple file type list for the combo box.
        /// </summary>
        public class FileTypeList
        {
            /// <summary>
            /// Initializes a new file type list.
            /// </summary>
            /// <param name="listName">The name of the file type list.</param>
            /// <param name="fileTypesAsString">The file type list as a string (delimited with semicolons).</param>
            /// <param name="isDefaultList">Whether the list is a default list (cannot be deleted).</param>
            public FileTypeList(string listName, string fileTypesAsString, bool isDefaultList = false)
            {
                this.ListName = listName;
                this.FileTypesAsString = fileTypesAsString;
                this.IsDefaultList = isDefaultList;
            }

            /// <summary>
            /// Initializes a new file type list.
            /// </summary>
            /// <param name="listName">The name of the file type list.</param>
            /// <param name="fileTypes">The file types of the list.</param>
            /// <param name="isDefaultList">Whether the list is a default list (cannot be deleted).</param>
            public FileTypeList(string listName, string[] fileTypes, bool isDefaultList = false)
            {
                this.ListName = listName;
                this.FileTypes = fileTypes;
                this.IsDefaultList = isDefaultList;
            }

            /// <summary>
            /// Gets or sets the name of the filter.
            /// </summary>
            public string ListName { get; set; }

            /// <summary>
            /// Gets or sets a value indicating if the filter is a default filter (can not be deleted or edited).
            /// </summary>
            public bool IsDefaultList { get; set; }

            /// <summary>
            /// Gets or sets the file types for the filter.
            /// </summary>
            public string[] FileTypes { get; set; }

            /// <summary>
            /// Gets or sets the file types as string.
            /// </summary>
            public string FileTypesAsString
            {
                get
                {
                    // This is the inverse of the setter. ["*.jpg", "*.png"] becomes "*.jpg;*.png".
                    return string.Join(";", this.FileTypes);
                }
                set
                {
                    // Null or empty input gives an empty array, which joins back to an empty
                    // string.
                    if (string.IsNullOrEmpty(value))
                    {
                        this.FileTypes = new string[] { };
                    }
                    else
                    {
                        // Empty entries are kept. "*.pdf;" becomes ["*.pdf", ""] and joins back to
                        // "*.pdf;".
                        this.FileTypes = value.Split(';');
                    }
                }
            }

            /// <summary>
            /// Returns a <see cref="System.String"/> that represents this instance.
            /// </summary>
            /// <returns>A <see cref="System.String"/> that represents this instance.</returns>
            public override string ToString()
            {
                string fileTypesString = string.Format("({0})", this.FileTypesAsString);
                // Spaces are removed from the name only, so "Images (*.jpg;*.png)" is shown as is,
                // without the types a second time.
                if (this.ListName.Replace(" ", string.Empty).EndsWith(fileTypesString))
                {
                    return this.ListName;
                }

                // For example, name "PDF files" with types "*.pdf" is shown as "PDF files
                // (*.pdf)".
                return string.Format("{0} {1}", this.ListName, fileTypesString);
            }
        }
    }
}
