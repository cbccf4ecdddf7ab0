/*
 * A modal dialog for viewing, adding, editing and deleting named lists of file types, shown one
 * list per grid row. Each row's Tag holds its list object, and every handler reads the Tag rather
 * than the cell text. The constructor fills the grid from the caller's lists and preselects one;
 * after the dialog closes, callers read FileTypeLists and SelectedFileTypeList. Adding and editing
 * both open UniversalCaptureNewFilterDialog with the current list names. Default lists can't be
 * edited or deleted from here: the buttons enable only for custom selections, and delete and
 * double-click skip default rows.
 */
using Obnevio.Collections;
using Obnevio.Project;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.UC
{
    [Obnevio.ComponentModel.HelpTopic(Keyword = "Configuring Universal Capture Additional Settings")]
    public class UniversalCaptureFiltersDialog : Form
    {
        #region Fields

        private IContainer components;
        private Button uxOK;
        private Button uxCancel;
        private Button uxNewFilter;
        private Button uxEditFilter;
        private Button uxDeleteFilters;
        private Button uxHelp;
        private DataGridView uxFileTypeLists;
        private DataGridViewTextBoxColumn uxNameColumn;
        private DataGridViewTextBoxColumn uxTypesColumn;

        #endregion

        #region Constructors

        /// <summary>
        /// The preselected list is matched with == while the grid is filled; if no row matches, the
        /// first row is selected instead.
        /// </summary>
        public UniversalCaptureFiltersDialog(IEnumerable<UCFilterTab.FileTypeList> fileTypeLists, UCFilterTab.FileTypeList selectedFileTypeList)
        {
            InitializeComponent();

            uxFileTypeLists.CellBorderStyle = DataGridViewCellBorderStyle.None;

            PopulateFileTypeLists(fileTypeLists, selectedFileTypeList);

            // Paired with UnregisterControl in Dispose.
            LfHelpProvider.RegisterControl(this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns only the first entry of SelectedRows, or null when nothing is selected.
        /// </summary>
        public UCFilterTab.FileTypeList SelectedFileTypeList
        {
            get
            {
                if (uxFileTypeLists.SelectedRows.Count > 0)
                {
                    return uxFileTypeLists.SelectedRows[0].Tag as UCFilterTab.FileTypeList;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Built from the grid rows in display order, so it reflects every add, remove and edit.
        /// Edits change the list objects themselves rather than replacing them.
        /// </summary>
        public UCFilterTab.FileTypeList[] FileTypeLists
        {
            get
            {
                List<UCFilterTab.FileTypeList> results = new List<UCFilterTab.FileTypeList>();
                foreach (DataGridViewRow row in uxFileTypeLists.Rows)
                {
                    results.Add(row.Tag as UCFilterTab.FileTypeList);
                }

                return results.ToArray();
            }
        }

        /// <summary>
        /// Includes every row's name, even the name of a list that is being edited.
        /// </summary>
        private IEnumerable<string> ExistingFileTypeListNames
        {
            get
            {
                List<string> results = new List<string>();
                foreach (DataGridViewRow row in uxFileTypeLists.Rows)
                {
                    results.Add((row.Tag as UCFilterTab.FileTypeList).ListName);
                }

                return results;
            }
        }

        #endregion

        #region Event Handlers

        private void HandleNewFilter_Click(object sender, EventArgs e)
        {
            try
            {
                // Passing the existing names lets the new-filter dialog see which names are
                // already in use.
                using (UniversalCaptureNewFilterDialog dlg = new UniversalCaptureNewFilterDialog(ExistingFileTypeListNames))
                {
                    if (dlg.ShowDialogRtl() == DialogResult.OK)
                    {
                        // look for a list with the exact same file types
                        DataGridViewRow foundDuplicate = null;
                        // Finds the first row whose file types match the new set according to
                        // HasSameContents; only that one row is considered.
                        foreach (DataGridViewRow row in uxFileTypeLists.Rows)
                        {
                            if ((row.Tag as UCFilterTab.FileTypeList).FileTypes.HasSameContents(dlg.FileTypes, false))
                            {
                                foundDuplicate = row;
                                break;
                            }
                        }

                        // If a custom list has the same types, a Yes answer removes the old row
                        // and the new list is added below. A No answer selects the existing row
                        // and discards the new list.
                        if (foundDuplicate != null)
                        {
                            var foundDuplicateList = foundDuplicate.Tag as UCFilterTab.FileTypeList;
                            if (!foundDuplicateList.IsDefaultList)
                            {
                                if (RtlMessageBox.Show(this, string.Format(Resources.UC_Filter_DuplicateExtensions, foundDuplicateList.FileTypesAsString), Resources.UC_Filter_DuplicateExtensionsTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                {
                                    // remove the other versions of these file types
                                    uxFileTypeLists.Rows.Remove(foundDuplicate);
                                }
                                else
                                {
                                    uxFileTypeLists.ClearSelection();
                                    foundDuplicate.Selected = true;
                                    return; // exit
                                }
                            }
                            else
                            {
                                // A default list can't be replaced, so the user gets an error, the
                                // default row is selected, and nothing is added.
                                RtlMessageBox.ShowError(this, string.Format(Resources.UC_Filter_DuplicateExtensionsIsDefault, foundDuplicateList.FileTypesAsString), Resources.UC_Filter_DuplicateExtensionsTitle);

                                uxFileTypeLists.ClearSelection();
                                foundDuplicate.Selected = true;
                                return; // exit
                            }
                        }

                        // add a new row
                        DataGridViewRow newRow = CreateRow(new UCFilterTab.FileTypeList(dlg.ListName, dlg.FileTypes, false));
                        uxFileTypeLists.Rows.Add(newRow);
                        // Clearing first leaves only the new row selected, which also refreshes
                        // the button states through SelectionChanged.
                        uxFileTypeLists.ClearSelection();
                        newRow.Selected = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        private void HandleEditFilter_Click(object sender, EventArgs e)
        {
            try
            {
                EditSelectedItem();  
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        private void HandleDeleteFilters_Click(object sender, EventArgs e)
        {
            try
            {
                // Delete is enabled only while a custom row is selected, so SelectedRows has at
                // least one entry here. This index is where the selection is restored afterwards.
                int firstSelectedIndex = uxFileTypeLists.SelectedRows[0].Index;

                // remove the selected items unless they are default (i.e. not custom)
                foreach (DataGridViewRow row in uxFileTypeLists.SelectedRows)
                {
                    // Default rows are left in place and stay selected, so the reselection below
                    // runs only when every selected row was removed.
                    if (!(row.Tag as UCFilterTab.FileTypeList).IsDefaultList)
                    {
                        uxFileTypeLists.Rows.Remove(row);
                    }
                }

                // if they are deleted, try to make a new selection at the same place
                if (uxFileTypeLists.SelectedRows.Count == 0 && uxFileTypeLists.Rows.Count > 0)
                {
                    // Example: with five rows, if row 4 was first and is removed, four rows
                    // remain; 4 >= 4, so the new last row (index 3) is selected.
                    if (firstSelectedIndex >= uxFileTypeLists.Rows.Count)
                    {
                        uxFileTypeLists.Rows[uxFileTypeLists.Rows.Count - 1].Selected = true;
                    }
                    else
                    {
                        uxFileTypeLists.Rows[firstSelectedIndex].Selected = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        private void PopulateFileTypeLists(IEnumerable<UCFilterTab.FileTypeList> fileTypeLists, UCFilterTab.FileTypeList selectedFileTypeList)
        {
            try
            {
                // Clearing first means a repeat call replaces the rows rather than appending to
                // them.
                uxFileTypeLists.Rows.Clear();
                foreach (var fileTypeList in fileTypeLists)
                {
                    // Rows.Add returns the new row's index, which is used to select it.
                    int index = uxFileTypeLists.Rows.Add(CreateRow(fileTypeList));
                    if (fileTypeList == selectedFileTypeList)
                    {
                        uxFileTypeLists.Rows[index].Selected = true;
                    }
                }

                // Makes sure a non-empty grid always starts with a selection, so the buttons get a
                // valid state.
                if (uxFileTypeLists.SelectedRows.Count == 0 && uxFileTypeLists.Rows.Count > 0)
                {
                    uxFileTypeLists.Rows[0].Selected = true;
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// With no row given, the first selected row is edited; with no selection either, nothing
        /// happens.
        /// </summary>
        private void EditSelectedItem(DataGridViewRow row = null)
        {
            try
            {
                if (row == null && uxFileTypeLists.SelectedRows.Count > 0)
                {
                    row = uxFileTypeLists.SelectedRows[0];
                }

                if (row != null)
                {
                    var fileTypeList = row.Tag as UCFilterTab.FileTypeList;
                    // The dialog opens prefilled with the list's current name and types.
                    using (UniversalCaptureNewFilterDialog dlg = new UniversalCaptureNewFilterDialog(fileTypeList.ListName, fileTypeList.FileTypes, ExistingFileTypeListNames))
                    {
                        if (dlg.ShowDialogRtl() == DialogResult.OK)
                        {
                            // The row's Tag object is updated in place, so FileTypeLists returns
                            // the new values without rebuilding the row.
                            fileTypeList.ListName = dlg.ListName;
                            fileTypeList.FileTypes = dlg.FileTypes;

                            // The cells don't follow the object, so their text is rewritten here
                            // to match it.
                            row.SetValues(fileTypeList.ListName, fileTypeList.FileTypesAsString);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        private DataGridViewRow CreateRow(UCFilterTab.FileTypeList list)
        {
            DataGridViewRow row = new DataGridViewRow();
            row.Tag = list;

            // Passing the grid makes CreateCells build one cell per grid column, filled with the
            // name and then the types text.
            row.CreateCells(uxFileTypeLists, list.ListName, list.FileTypesAsString);

            return row;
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

        private void HandleFilters_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                // Set when at least one selected row is a custom list.
                bool containsCustom = false;
                foreach (DataGridViewRow row in uxFileTypeLists.SelectedRows)
                {
                    if (!(row.Tag as UCFilterTab.FileTypeList).IsDefaultList)
                    {
                        containsCustom = true;
                        break;
                    }
                }

                // Editing works on one list at a time, so it needs exactly one selected row that
                // is custom. Delete needs only one custom row among those selected.
                uxEditFilter.Enabled = (uxFileTypeLists.SelectedRows.Count == 1 && containsCustom);
                uxDeleteFilters.Enabled = containsCustom;
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// Double-clicking a custom row edits that row directly, whatever the selection is.
        /// </summary>
        private void HandleFilters_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                // RowIndex is -1 for the column header, so that case is skipped before the row is
                // indexed.
                if (e.RowIndex >= 0 && !(uxFileTypeLists.Rows[e.RowIndex].Tag as UCFilterTab.FileTypeList).IsDefaultList)
                {
                    EditSelectedItem(uxFileTypeLists.Rows[e.RowIndex]);
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Unregisters from the help provider before the components and base form are disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            LfHelpProvider.UnregisterControl(this);
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Lays out the form and wires the button and grid events. The grid is read-only, selects
        /// whole rows, and doesn't let the user add or delete rows, so every change goes through
        /// the handlers above. OK and Cancel close the dialog with their DialogResult.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UniversalCaptureFiltersDialog));
            this.uxOK = new Button();
            this.uxCancel = new Button();
            this.uxNewFilter = new Button();
            this.uxEditFilter = new Button();
            this.uxDeleteFilters = new Button();
            this.uxHelp = new Button();
            this.uxFileTypeLists = new DataGridView();
            this.uxNameColumn = new DataGridViewTextBoxColumn();
            this.uxTypesColumn = new DataGridViewTextBoxColumn();
            ((ISupportInitialize)(this.uxFileTypeLists)).BeginInit();
            this.SuspendLayout();
            // 
            // uxOK
            // 
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.DialogResult = DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            // 
            // uxCancel
            // 
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // uxNewFilter
            // 
            resources.ApplyResources(this.uxNewFilter, "uxNewFilter");
            this.uxNewFilter.Name = "uxNewFilter";
            this.uxNewFilter.UseVisualStyleBackColor = true;
            this.uxNewFilter.Click += new EventHandler(this.HandleNewFilter_Click);
            // 
            // uxEditFilter
            // 
            resources.ApplyResources(this.uxEditFilter, "uxEditFilter");
            this.uxEditFilter.Name = "uxEditFilter";
            this.uxEditFilter.UseVisualStyleBackColor = true;
            this.uxEditFilter.Click += new EventHandler(this.HandleEditFilter_Click);
            // 
            // uxDeleteFilters
            // 
            resources.ApplyResources(this.uxDeleteFilters, "uxDeleteFilters");
            this.uxDeleteFilters.Name = "uxDeleteFilters";
            this.uxDeleteFilters.UseVisualStyleBackColor = true;
            this.uxDeleteFilters.Click += new EventHandler(this.HandleDeleteFilters_Click);
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            this.uxHelp.Click += new EventHandler(this.HandleHelp_Click);
            // 
            // uxFileTypeLists
            // 
            this.uxFileTypeLists.AllowUserToAddRows = false;
            this.uxFileTypeLists.AllowUserToDeleteRows = false;
            this.uxFileTypeLists.AllowUserToResizeColumns = false;
            this.uxFileTypeLists.AllowUserToResizeRows = false;
            resources.ApplyResources(this.uxFileTypeLists, "uxFileTypeLists");
            this.uxFileTypeLists.BackgroundColor = SystemColors.Window;
            this.uxFileTypeLists.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            this.uxFileTypeLists.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uxFileTypeLists.Columns.AddRange(new DataGridViewColumn[] {
            this.uxNameColumn,
            this.uxTypesColumn});
            this.uxFileTypeLists.Name = "uxFileTypeLists";
            this.uxFileTypeLists.ReadOnly = true;
            this.uxFileTypeLists.RowHeadersVisible = false;
            this.uxFileTypeLists.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.uxFileTypeLists.StandardTab = true;
            this.uxFileTypeLists.CellMouseDoubleClick += new DataGridViewCellMouseEventHandler(this.HandleFilters_CellMouseDoubleClick);
            this.uxFileTypeLists.SelectionChanged += new EventHandler(this.HandleFilters_SelectionChanged);
            // 
            // uxNameColumn
            // 
            this.uxNameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.uxNameColumn, "uxNameColumn");
            this.uxNameColumn.Name = "uxNameColumn";
            this.uxNameColumn.ReadOnly = true;
            this.uxNameColumn.Resizable = DataGridViewTriState.False;
            // 
            // uxTypesColumn
            // 
            this.uxTypesColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.uxTypesColumn, "uxTypesColumn");
            this.uxTypesColumn.Name = "uxTypesColumn";
            this.uxTypesColumn.ReadOnly = true;
            this.uxTypesColumn.Resizable = DataGridViewTriState.False;
            // 
            // UniversalCaptureFiltersDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxDeleteFilters);
            this.Controls.Add(this.uxEditFilter);
            this.Controls.Add(this.uxNewFilter);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxFileTypeLists);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UniversalCaptureAdvancedDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((ISupportInitialize)(this.uxFileTypeLists)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
