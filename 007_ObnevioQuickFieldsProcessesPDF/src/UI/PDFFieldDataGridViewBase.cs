using Obnevio.Collections;
using Obnevio.UI;
using static Obnevio.UI.ControlWithTokens;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.QuickFields.Processes.PDF.UI
{
    /// <summary>
    /// Base user control class for the field data grid view that used in
    /// adding field and data export field.
    /// </summary>
    public abstract class PDFFieldDataGridViewBase : RtlUserControl, IPDFFieldControl, ISupportPaging
    {
        #region Members

        private int currentPage = 1;
        private PDFFieldProxyCollection pdfFields;
        private PDFFieldDataGridViewBase.ColumnSortType columnSortOrder = PDFFieldDataGridViewBase.ColumnSortType.TabOrder;
        private List<string> selectedFields = new List<string>();
        private List<string> visibleFields = new List<string>();
        private bool readOnly;
        private List<TokenListMenuItem> existingTokens;
        private bool loading;
        private List<int> selectedRowsCache = new List<int>();

        #endregion Members

        #region Constructors

        protected PDFFieldDataGridViewBase()
        {
        }

        /// <summary>
        /// Creates data grid view base object with given tokens.
        /// </summary>
        /// <param name="existingTokens">Given tokens.</param>
        protected PDFFieldDataGridViewBase(List<TokenListMenuItem> existingTokens) : this()
        {
            this.existingTokens = existingTokens;
        }

        #endregion Constructors

        #region Properties

        protected PDFFieldProxyCollection PDFFields
        {
            get { return this.pdfFields; }
        }

        /// <summary>
        /// gets data grid view for PDF fields
        /// </summary>
        protected abstract DataGridView DataGridView { get; }

        protected abstract int ToggleColumnIndex { get; }

        protected abstract int NameColumnIndex { get; }

        protected abstract bool ForAddingFields { get; }

        protected ReadOnlyCollection<int> SelectedRowsCache
        {
            get { return this.selectedRowsCache.AsReadOnly(); }
        }

        protected DataGridViewCell CreateDataGridViewCellForField(PDFFieldProxy pdfField)
        {
            return PDFFieldDataGridViewCellFactory.CreateDataGridViewCellForField(pdfField, this.existingTokens, this.readOnly);
        }

        protected override void Dispose(bool disposing)
        {
            // Detaching depends on DataGridView being available during disposal; DetachEvents
            // checks it for null.
            this.DetachEvents();
            base.Dispose(disposing);
        }

        #endregion Properties

        #region Methods

        protected abstract int AddRow(PDFFieldProxy pdfField);

        protected abstract void UpdateLayout();

        protected virtual void DataGridViewSelectionChangedCore()
        {
            this.UpdateSelectedFields();
        }

        // attach events to data grid view
        protected virtual void AttachEvents()
        {
            this.DataGridView.DragDrop += this.DataGridViewDragDrop;
            this.DataGridView.Leave += this.DataGridViewLeave;
            this.DataGridView.CellMouseDown += this.DataGridViewCellMouseDown;
            this.DataGridView.CellContentClick += this.DataGridViewCellContentClick;
            this.DataGridView.CellValueChanged += this.DataGridViewCellValueChanged;
            this.DataGridView.CurrentCellDirtyStateChanged += this.DataGridViewCurrentCellDirtyStateChanged;
            // Both single and double clicks are wired to the toggle, so a double click fires it
            // once for each event.
            this.DataGridView.ColumnHeaderMouseDoubleClick += this.ToggleSortType;
            this.DataGridView.ColumnHeaderMouseClick += this.ToggleSortType;
            this.DataGridView.SortCompare += this.SortCompare;
            this.DataGridView.SelectionChanged += this.DataGridViewSelectionChanged;
            // GotFocus shares the selection handler so listeners get a selection notice when focus
            // returns to the grid, because OnFieldsSelectionChanged only raises while the control
            // contains focus.
            this.DataGridView.GotFocus += this.DataGridViewSelectionChanged;
            this.DataGridView.CellFormatting += this.DataGridViewCellFormatting;
        }

        // detach events from data grid view as needed for proper disposal
        protected virtual void DetachEvents()
        {
            // CurrentCellDirtyStateChanged is not detached here, unlike the other handlers
            // attached in AttachEvents.
            if (this.DataGridView != null)
            {
                this.DataGridView.DragDrop -= this.DataGridViewDragDrop;
                this.DataGridView.Leave -= this.DataGridViewLeave;
                this.DataGridView.CellMouseDown -= this.DataGridViewCellMouseDown;
                this.DataGridView.CellContentClick -= this.DataGridViewCellContentClick;
                this.DataGridView.CellValueChanged -= this.DataGridViewCellValueChanged;
                this.DataGridView.ColumnHeaderMouseDoubleClick -= this.ToggleSortType;
                this.DataGridView.ColumnHeaderMouseClick -= this.ToggleSortType;
                this.DataGridView.SortCompare -= this.SortCompare;
                this.DataGridView.SelectionChanged -= this.DataGridViewSelectionChanged;
                this.DataGridView.GotFocus -= this.DataGridViewSelectionChanged;
                this.DataGridView.CellFormatting -= this.DataGridViewCellFormatting;
            }
        }

        internal bool HasRows
        {
            get { return this.DataGridView.Rows.Count > 0; }
        }

        #region Columns Related

        /// <summary>
        /// Each sortable header click cycles TabOrder, then AlphaAscending, then AlphaDescending,
        /// then back. The sort mode is shared by every column, so clicking a different column
        /// continues the cycle rather than starting it again.
        /// </summary>
        private void ToggleSortType(object sender, DataGridViewCellMouseEventArgs e)
        {
            DataGridViewColumn column = this.DataGridView.Columns[e.ColumnIndex];
            if (column.SortMode != DataGridViewColumnSortMode.NotSortable)
            {
                if (this.columnSortOrder == PDFFieldDataGridViewBase.ColumnSortType.TabOrder)
                {
                    this.columnSortOrder = PDFFieldDataGridViewBase.ColumnSortType.AlphaAscending;
                    column.HeaderCell.SortGlyphDirection = SortOrder.Ascending;
                    this.DataGridView.Sort(column, ListSortDirection.Ascending);
                }
                else if (this.columnSortOrder == PDFFieldDataGridViewBase.ColumnSortType.AlphaAscending)
                {
                    this.columnSortOrder = PDFFieldDataGridViewBase.ColumnSortType.AlphaDescending;
                    column.HeaderCell.SortGlyphDirection = SortOrder.Descending;
                    this.DataGridView.Sort(column, ListSortDirection.Descending);
                }
                else
                {
                    this.columnSortOrder = PDFFieldDataGridViewBase.ColumnSortType.TabOrder;
                    column.HeaderCell.SortGlyphDirection = SortOrder.None;
                    // Sorting ascending here still yields tab order, because SortCompare handles
                    // every comparison while columnSortOrder is TabOrder.
                    this.DataGridView.Sort(column, ListSortDirection.Ascending);
                }

                this.DataGridView.Refresh();
            }
        }

        /// <summary>
        /// Only TabOrder mode replaces the comparison; in the alpha modes the event is not handled
        /// and the grid compares cell values by name. Rows whose name cell has no PDFFieldProxy tag
        /// also fall back to the default comparison.
        /// </summary>
        private void SortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
            if (this.columnSortOrder == PDFFieldDataGridViewBase.ColumnSortType.TabOrder)
            {
                PDFFieldProxy field1 = this.DataGridView[this.NameColumnIndex, e.RowIndex1].Tag as PDFFieldProxy;
                PDFFieldProxy field2 = this.DataGridView[this.NameColumnIndex, e.RowIndex2].Tag as PDFFieldProxy;
                if (field1 != null && field2 != null)
                {
                    e.SortResult = PDFFieldProxy.Comparer.CompareField(field1, field2, PDFFieldProxyCompareOptions.FieldTabOrder);
                    e.Handled = true;
                }
            }
        }

        #endregion Columns Related

        private void UpdateSelectedFields()
        {
            //We can't know whether the user selected active fields or inactive fields. Must iterate to check Selecteds.
            this.selectedFields.Clear();
            //collect the selected fields in the grid
            foreach (DataGridViewRow row in this.DataGridView.SelectedRows)
            {
                this.selectedFields.Add((string)row.Tag);
            }

            this.OnFieldsSelectionChanged();
        }

        private void DataGridViewCurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            //commit checkbox change when click in checkbox
            if (this.DataGridView.CurrentCell is DataGridViewCheckBoxCell)
            {
                // Committing at once makes CellValueChanged fire as soon as a checkbox is clicked,
                // instead of when the cell loses focus.
                this.DataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        //override the default rendering of DataGridViewLinkCell
        private void DataGridViewCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Only link columns are recoloured: white when the row is selected, gray when
            // read-only, and the column's own link color otherwise.
            if (this.DataGridView.Columns[e.ColumnIndex].GetType() == typeof(DataGridViewLinkColumn))
            {
                if (this.DataGridView.Rows[e.RowIndex].Selected)
                {
                    ((DataGridViewLinkCell)this.DataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex]).LinkColor = Color.White;
                }
                else if (this.ReadOnly == true)
                {
                    ((DataGridViewLinkCell)this.DataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex]).LinkColor = Color.Gray;
                }
                else
                {
                    ((DataGridViewLinkCell)this.DataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex]).LinkColor = ((DataGridViewLinkColumn)this.DataGridView.Columns[e.ColumnIndex]).LinkColor;
                }
            }
        }

        //In a normal data grid we press tab key will move data grid focus to the next focusable control right after this data grid.
        //This behavior interrupts the user interaction between the grid and the token design textbox.
        //Ex. trying to move the cursor in the textbox with left arrow key will leave the cell.
        private void DataGridViewLeave(object sender, EventArgs e)
        {
            if (this.DataGridView != null && this.DataGridView.CurrentCell != null)
            {
                // Leaving the grid moves the current cell back to the name column of the same row,
                // so a value cell with a token editor is not left as the current cell.
                this.DataGridView.CurrentCell = this.DataGridView[this.NameColumnIndex, this.DataGridView.CurrentCell.RowIndex];
            }
        }

        private void DataGridViewSelectionChanged(object sender, EventArgs e)
        {
            // loading is true between OnBeforeAddRows and OnAfterAddRows, so bulk row changes do
            // not raise a selection notice for each row.
            if (this.loading == false)
            {
                this.DataGridViewSelectionChangedCore();
                this.DataGridView.Refresh();
            }
        }

        private void DataGridViewCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == this.NameColumnIndex) this.AdjustColumnWidth();

            this.DataGridViewCellValueChangedCore(e);
        }

        #region Drag and Drop

        // drag&drop fields between two PDFFieldDataGridView control
        private void DataGridViewDragDrop(object sender, DragEventArgs e)
        {
            // A read-only grid refuses drops coming from another grid but still handles drops
            // whose sender is its own grid.
            DataGridViewSelectedRowCollection draggedRows = (DataGridViewSelectedRowCollection)e.Data.GetData(typeof(DataGridViewSelectedRowCollection));
            if (this.readOnly && draggedRows.Count > 0 && draggedRows[0].DataGridView != this.DataGridView)
            {
                return;
            }
            // SelectionChanged is detached so that changing Selected flags and clearing
            // selectedFields does not feed back through the normal selection path; it is attached
            // again at the end.
            this.DataGridView.SelectionChanged -= DataGridViewSelectionChanged;
            // The dragged rows are expected as a DataGridViewSelectedRowCollection; each row Tag
            // holds the field name used to find the proxy.
            foreach (DataGridViewRow row in (DataGridViewSelectedRowCollection)e.Data.GetData(typeof(DataGridViewSelectedRowCollection)))
            {
                //Find fields that need to change and add to selected fields without raising event since field just dragged into.
                PDFFieldProxy proxy = this.PDFFields.Find(x => x.Name == (string)row.Tag);
                if (proxy != null)
                {
                    // Dropping into a grid marks the field as belonging to it: the reader grid
                    // sets Selected true and the adding grid sets it false, the opposite of what
                    // the toggle column does in the same grid.
                    proxy.Selected = !this.ForAddingFields;
                }
            }
            this.selectedFields.Clear();
            // The status handler is raised before selectedFields is rebuilt, so listeners can move
            // rows between grids before the new selection is read.
            this.OnFieldsStatusChanged();
            this.UpdateSelectedFields();
            this.DataGridView.SelectionChanged += DataGridViewSelectionChanged;
        }

        #endregion Drag and Drop

        #region Multiple Selection

        private void DataGridViewCellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            this.RefreshSelectedRowsCache();
        }

        protected void RefreshSelectedRowsCache()
        {
            // In read-only mode the cache is left as it was, and SelectFocusedFields also returns
            // early, so no field can be toggled.
            if (this.readOnly)
            {
                return;
            }
            this.selectedRowsCache.Clear();
            //enumerate the highlighted rows
            foreach (DataGridViewRow row in this.DataGridView.SelectedRows)
            {
                this.selectedRowsCache.Add(row.Index);
            }
        }

        private void DataGridViewCellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            //select fields when toggle column clicked
            if (e.ColumnIndex == this.ToggleColumnIndex && e.RowIndex >= 0)
            {
                // With Shift held the selection may have grown since the mouse went down, so the
                // cache is read again to take in the whole range.
                if ((ModifierKeys & Keys.Shift) == Keys.Shift)
                {
                    //refresh the cached row collection to be deselected
                    this.RefreshSelectedRowsCache();
                }
                this.SelectFocusedFields(e.RowIndex);
            }
        }

        protected void SelectFocusedFields(int currentRowIndex)
        {
            if (this.readOnly)
            {
                return;
            }

            // If the clicked row is not in the cache, the cached indexes describe rows already
            // removed, so the cache is replaced by the clicked row alone to avoid toggling the
            // wrong fields.
            if (!this.SelectedRowsCache.Contains(currentRowIndex))
            {
                //the selected rows were removed from the grid already and the cache clean up waits to happen
                this.selectedRowsCache.Clear();
                //ensure the current mouse clicked row is included.
                this.selectedRowsCache.Add(currentRowIndex);
            }
            //detach the event to prevent changed selected field selection
            this.DataGridView.SelectionChanged -= DataGridViewSelectionChanged;
            // Cached entries are row indexes taken before the click, so they are only valid while
            // no rows have been added or removed since.
            for (int i = 0; i < this.selectedRowsCache.Count; i++)
            {
                DataGridViewRow row = this.DataGridView.Rows[this.selectedRowsCache[i]];
                PDFFieldProxy proxy = this.PDFFields.Find(x => x.Name == (string)row.Tag);
                if (proxy != null)
                {
                    // Clicking the toggle moves a field out of this grid: the adding grid sets
                    // Selected true and the reader grid sets it false.
                    proxy.Selected = this.ForAddingFields;//excluded.
                }
            }
            this.selectedFields.Clear();
            this.OnFieldsStatusChanged();
            this.UpdateSelectedFields();

            //attach event back
            this.DataGridView.SelectionChanged += DataGridViewSelectionChanged;
        }

        #endregion Multiple Selection

        #endregion Methods

        #region Implements IDesignFieldControl

        /// <summary>
        /// Raised when selected fields changed
        /// </summary>
        public event EventHandler<SelectionChangedEventArgs> FieldsSelectionChanged;

        /// <summary>
        /// Raised when included or excluded fields changed.
        /// </summary>
        public event EventHandler<FieldsChangedEventArgs> FieldsStatusChanged;

        /// <summary>
        /// Gets the selected fields
        /// </summary>
        public ReadOnlyCollection<string> SelectedFields
        {
            get { return this.selectedFields.AsReadOnly(); }
        }

        /// <summary>
        /// Gets or sets flag whether the layout of the pdf form control should be editable.
        /// </summary>
        public virtual bool ReadOnly
        {
            get { return this.readOnly; }
            set
            {
                if (this.readOnly != value)
                {
                    this.readOnly = value;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the width of columns should be adjusted based on the width of the container.
        /// </summary>
        public virtual bool AutoResizeColumnWidth
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Initializes the control with the given <see cref="PDFFieldProxyCollection"/>.
        /// </summary>
        /// <param name="pdfFields">An instance of <see cref="PDFFieldProxyCollection"/> containing the fields to be displayed in the control.</param>
        public void Initialize(PDFFieldProxyCollection pdfFields)
        {
            // A null collection is replaced with an empty one, so PDFFields is never null after
            // Initialize.
            if (pdfFields == null)
            {
                this.pdfFields = new PDFFieldProxyCollection();
            }
            else
            {
                this.pdfFields = pdfFields;
            }
            this.AddDataGridViewRows();
            this.UpdateLayout();
            // Events are attached after the rows are built so that adding rows does not fire value
            // or selection handlers.
            this.AttachEvents();
        }

        /// <summary>
        /// Update control's row selection state based on the fields selection state in <paramref name="fieldsSelection"/>.
        /// </summary>
        /// <param name="fieldsSelection">
        /// Read only dictionary with field's name as key and field's selection state as value.
        /// </param>
        /// <param name="lastSelected">The name of last selected field. Pass null to avoid setting control's visible range.</param>
        public void UpdateControlBasedOnFieldsSelection(Obnevio.Collections.ReadOnlyDictionary<string, bool> fieldsSelection, string lastSelected)
        {
            //update exclude selected fields
            foreach (DataGridViewRow row in this.DataGridView.Rows)
            {
                // Every row tag must be a key in fieldsSelection; a missing name makes the
                // dictionary lookup throw.
                row.Selected = fieldsSelection[(string)row.Tag];

                if (lastSelected != null && (string)row.Tag == lastSelected)
                {
                    //make the last selected field visible to user.
                    this.DataGridView.FirstDisplayedScrollingRowIndex = row.Index;
                }
            }
        }

        /// <summary>
        /// Updates <see cref="PDFFieldDataGridViewBase.DataGridView"/> to include/exclude selected fields in current view
        /// </summary>
        /// <remarks>The DataGridView does not allow adding rows while Sorting.  So it must always revert to TabOrder before updating visible fields.</remarks>
        public void UpdateVisibleFields(bool adding)
        {
            // remember column auto size mode etc and apply appropriate settings
            DataGridViewAutoSizeColumnMode[] state = this.OnBeforeAddRows();
            this.DataGridView.EndEdit();

            bool focusIsAdded = false;
            DataGridViewCell focused = null;
            //Update data source based on selection in the dictionary
            foreach (PDFFieldProxy proxy in this.pdfFields)
            {
                // A field belongs in this grid when its Selected flag differs from
                // ForAddingFields, so a row is added or removed only where visibleFields disagrees
                // with that rule for the current page; fields on other pages are left alone.
                if (proxy.Page == this.currentPage && this.visibleFields.Contains(proxy.Name) != (proxy.Selected != this.ForAddingFields))
                {
                    //Field need to be removed in this view
                    if (proxy.Selected == this.ForAddingFields)
                    {
                        DataGridViewRow row = this.GetRowByTag(proxy.Name);
                        if (row != null)
                        {
                            this.DataGridView.Rows.Remove(row);
                            this.visibleFields.Remove(proxy.Name);
                        }
                    }
                    else
                    {
                        // AddRow returns the index of the new row; that index is used right away
                        // for selection and focus, before the sort below can move rows.
                        int newIndex = this.AddRow(proxy);
                        this.visibleFields.Add(proxy.Name);
                        //Set focused cell to be the added row.
                        this.DataGridView.Rows[newIndex].Selected = true;
                        //focus on the first added item a call this method will make that row focused
                        if (!focusIsAdded)
                        {
                            if (this.ForAddingFields)
                            {
                                //excludeRow: all fields but one could be added, and thus when excluded simply focus on that last field added.
                                if (!adding)
                                {
                                    focused = this.DataGridView[this.NameColumnIndex, newIndex];
                                    this.DataGridView.CurrentCell = focused;
                                }
                            }
                            else
                            {
                                //includedRow: all fields but one field removed, users always add a field by select a name (null value) so focus the value cell
                                if (adding)
                                {
                                    focused = this.DataGridView[this.ValueFieldIndexer, newIndex];
                                    this.DataGridView.CurrentCell = focused;
                                }
                            }
                            focusIsAdded = true;
                        }
                    }
                }
            }

            //Update grid view UI layout
            if (focusIsAdded && this.ForAddingFields != adding)
            {
                //set focus to data grid
                this.DataGridView.Focus();
                if (this.ForAddingFields == false)
                {
                    //In contained fields, users can start editing a value in a field immediately after adding it.
                    this.DataGridView.BeginEdit(true);
                }
                // Called directly because SelectionChanged is ignored while loading is true, so
                // the selected field list would otherwise stay stale.
                this.DataGridViewSelectionChangedCore();
            }
            // Rows added above sit unsorted, so the grid is sorted again in the current direction;
            // in TabOrder mode SortCompare overrides the name comparison.
            this.DataGridView.Sort(this.DataGridView.Columns[this.NameColumnIndex], this.columnSortOrder == ColumnSortType.AlphaDescending ? ListSortDirection.Descending : ListSortDirection.Ascending);

            //After operations make focused cell visible
            if (focused != null)
            {
                // focused keeps its cell after sorting, so RowIndex here gives the row's position
                // after the sort rather than where it was added.
                this.DataGridView.FirstDisplayedScrollingRowIndex = focused.RowIndex;
            }

            // restore column auto size mode and resume layout
            this.OnAfterAddRows(state);
            this.DataGridView.RefreshEdit();
        }

        /// <summary>
        /// Gets the height of the data grid view.
        /// </summary>
        /// <returns>An integer representing the desired height for the data grid view that preserves layout with the least empty spaces.</returns>
        public int GetDesiredHeight()
        {
            return this.DataGridView.PreferredSize.Height;
        }

        private DataGridViewRow GetRowByTag(string name)
        {
            foreach (DataGridViewRow row in this.DataGridView.Rows)
            {
                if ((string)row.Tag == name)
                {
                    return row;
                }
            }
            return null;
        }

        /// <summary>
        /// Begins editing the field on the control as if the user had clicked it.
        /// </summary>
        public void BeginEditFieldOnControl()
        {
            if (string.IsNullOrEmpty(this.ValueFieldIndexer) == false)
            {
                //set the last highlighted row to the current focus and open the editor.
                DataGridViewRow lastRowHighlighted = this.DataGridView.SelectedRows[this.DataGridView.SelectedRows.Count - 1];
                this.DataGridView.CurrentCell = lastRowHighlighted.Cells[this.ValueFieldIndexer];
                this.DataGridView.BeginEdit(true);
            }
        }

        #endregion Implements IDesignFieldControl

        #region Data grid UI related helper methods

        protected abstract string ValueFieldIndexer { get; }

        protected abstract void DataGridViewCellValueChangedCore(DataGridViewCellEventArgs e);


        protected void AddDataGridViewRows()
        {
            DataGridViewAutoSizeColumnMode[] state = this.OnBeforeAddRows();

            // visibleFields is rebuilt from scratch together with the rows; callers must clear the
            // rows first, as UpdateControlBasedOnPage does, or rows will repeat.
            this.visibleFields.Clear();
            // add filtered data source to the data grid
            foreach (PDFFieldProxy proxy in this.PDFFields)
            {
                // The rule matches UpdateVisibleFields: the reader grid shows selected fields and
                // the adding grid shows unselected ones, limited to the current page.
                if (proxy.Page == this.CurrentPage && proxy.Selected == !this.ForAddingFields)
                {
                    this.visibleFields.Add(proxy.Name);
                    this.AddRow(proxy);
                }
            }

            this.OnAfterAddRows(state);
        }

        #region suspend layout

        /// <summary>
        /// Sets loading state and suspends layout.
        /// </summary>
        private DataGridViewAutoSizeColumnMode[] OnBeforeAddRows()
        {
            // suspend resize event when adding lines
            this.loading = true;

            this.DataGridView.SuspendLayout();

            DataGridViewAutoSizeColumnMode[] stateInfo;
            this.DataGridView.SuspendColumnAutoSizing(out stateInfo);

            return stateInfo;
        }

        private void OnAfterAddRows(DataGridViewAutoSizeColumnMode[] stateInfo)
        {
            // update the width of columns.
            this.AdjustColumnWidth();

            this.DataGridView.ResumeLayout();
            // Column auto sizing is resumed after layout so the widths set by AdjustColumnWidth
            // are not recalculated midway through a batch.
            this.DataGridView.ResumeColumnAutoSizing(stateInfo);
            this.loading = false;
        }

        #endregion suspend layout

        /// <summary>
        /// Resize the name column base on the width of <see cref="PDFFieldDataGridViewBase.DataGridView"/>.
        /// </summary>
        public void AdjustColumnWidth()
        {
            //make sure that the method prevents other controls (e.g. design form) from changing the grid's column widths.
            if (this.AutoResizeColumnWidth)
            {
                DataGridViewColumn nameColumn = this.DataGridView.Columns[this.NameColumnIndex];

                int scrollbarWidth = 0;
                //the VScroll bar which is appeared by default.
                if (this.DataGridView.Controls.Count > 1 && this.DataGridView.Controls[1] is VScrollBar)
                {
                    //VScroll bar control's initial visible is true.
                    scrollbarWidth = this.DataGridView.Controls[1].Visible ? this.DataGridView.Controls[1].Width : 0;
                }
                // For example a parent 400 wide with a 17 pixel visible scroll bar leaves 378; two
                // other visible columns with minimum widths 60 and 40 leave 278 for the name
                // column. The result can be negative when the parent is narrow.
                int availableWidth = this.Parent.Width - scrollbarWidth - 5;

                // the sum of all columns except for NameColumn's width
                foreach (DataGridViewColumn column in this.DataGridView.Columns)
                {
                    if (column.Index != this.NameColumnIndex && column.Visible)
                    {
                        availableWidth -= column.MinimumWidth;
                    }
                }

                // calculate the NameColumn's maxiumWidth
                this.DataGridView.AutoResizeColumn(this.NameColumnIndex, DataGridViewAutoSizeColumnMode.AllCells);
                // The header's preferred width becomes the minimum, so the cap below cannot shrink
                // the column past its header text; a width under the minimum is raised by the
                // grid.
                nameColumn.MinimumWidth = nameColumn.HeaderCell.PreferredSize.Width;

                // The name column only shrinks to fit; when the content is narrower than the space
                // left, it keeps its auto-sized width.
                if (nameColumn.Width > availableWidth)
                {
                    nameColumn.Width = availableWidth;
                }
            }
        }

        #endregion Data grid UI related helper methods

        #region Notification Methods

        protected virtual void OnFieldsSelectionChanged()
        {
            // Notices are only raised while focus is inside the control, so selection changes made
            // by code in the other grid do not make this grid report a selection.
            if (this.FieldsSelectionChanged != null && this.ContainsFocus)
            {
                if (this.DataGridView != null && this.DataGridView.CurrentRow != null)
                {
                    this.FieldsSelectionChanged(this.DataGridView, new SelectionChangedEventArgs(this.DataGridView.CurrentRow.Tag as string));
                }
                else
                {
                    this.FieldsSelectionChanged(this.DataGridView, new SelectionChangedEventArgs(null));
                }
            }
        }

        protected virtual void OnFieldsStatusChanged()
        {
            if (this.FieldsStatusChanged != null)
            {
                //the handler will reset selection, thus selected fields changed and OnFieldsSelectionChanged will be raised
                //if the selection isn't empty after the reset.
                this.FieldsStatusChanged(this.DataGridView, new FieldsChangedEventArgs(this.ForAddingFields));
            }
        }

        /// <summary>
        /// Gets the current page number.
        /// </summary>
        public int CurrentPage
        {
            get { return this.currentPage; }
        }

        /// <summary>
        /// Updates the control's layout based on the page number. This will update visible fields.
        /// </summary>
        public void UpdateControlBasedOnPage(int page)
        {
            // Rows are rebuilt only when the page really changes; asking for the same page again
            // does nothing.
            if (this.currentPage != page)
            {
                this.currentPage = page;
                this.DataGridView.Rows.Clear();
                this.AddDataGridViewRows();
            }
        }

        #endregion Notification Methods

        #region Subclasses

        private enum ColumnSortType
        {
            TabOrder,
            AlphaAscending,
            AlphaDescending
        }

        #endregion Subclasses
    }

    public static class PDFFieldDataGridViewCellFactory
    {
        /// <summary>
        /// Creates cell in <see cref="System.Windows.Forms.DataGridView"/> for the given PDF field.
        /// </summary>
        /// <param name="pdfField">PDF field proxy.</param>
        /// <param name="existingTokens">List of existing tokens.</param>
        /// <param name="disabled">Value indicating whether the layout of the pdf form control should be editable.</param>
        /// <returns>Cell created for the PDF field.</returns>
        public static DataGridViewCell CreateDataGridViewCellForField(PDFFieldProxy pdfField, List<TokenListMenuItem> existingTokens, bool disabled)
        {
            DataGridViewCell cellForField = null;
            switch (pdfField.Type)
            {
                case PDFFieldType.TextBox:
                    cellForField = CreateDataGridViewCellForFieldCore((PDFTextBoxFieldProxy)pdfField, existingTokens);
                    break;

                case PDFFieldType.CheckBox:
                    cellForField = CreateDataGridViewCellForFieldCore((PDFCheckBoxFieldProxy)pdfField, existingTokens, disabled);
                    break;

                case PDFFieldType.RadioButton:
                    cellForField = CreateDataGridViewCellForFieldCore((PDFRadioButtonsFieldProxy)pdfField, existingTokens, disabled);
                    break;

                case PDFFieldType.DropDownList:
                    cellForField = CreateDataGridViewCellForFieldCore((PDFDropDownListFieldProxy)pdfField, existingTokens, disabled);
                    break;

                case PDFFieldType.ListBox:
                    cellForField = CreateDataGridViewCellForFieldCore((PDFListBoxFieldProxy)pdfField, existingTokens, disabled);
                    break;

                case PDFFieldType.Signature:
                    cellForField = CreateDataGridViewCellForFieldCore((PDFSignatureFieldProxy)pdfField);
                    break;

                // Push buttons and unknown types get no cell, so callers receive null for them.
                case PDFFieldType.PushButton:
                    break;

                case PDFFieldType.Unknown:
                    break;
            }
            return cellForField;
        }

        /// <summary>
        /// Create cell for check box field proxy.
        /// </summary>
        /// <param name="pdfField">Field proxy.</param>
        /// <param name="existingTokens">Existing tokens.</param>
        /// <param name="disabled">Value indicating whether the layout of the pdf form control should be editable.</param>
        /// <returns>Cell for check box field proxy.</returns>
        private static DataGridViewCell CreateDataGridViewCellForFieldCore(PDFCheckBoxFieldProxy pdfField, List<TokenListMenuItem> existingTokens, bool disabled)
        {
            return new DataGridViewLfCheckBoxCell
            {
                Value = pdfField.FieldValue
            };
        }

        private static DataGridViewCell CreateDataGridViewCellForFieldCore(PDFDropDownListFieldProxy pdfField, List<TokenListMenuItem> existingTokens, bool disabled)
        {
            var comboCell = new DataGridViewComboBoxWithTokensMenuCell(pdfField.IsEditable, existingTokens);
            comboCell.ValidateToken += delegate (object sender, TokenTextBoxBase.ValidateTokenEventArgs e)
            {
                // A token is valid only when its name matches the Display text of one of the
                // existing tokens.
                e.IsValid = existingTokens.Exists(x => x.Display == e.Token.TokenName);
                e.Handled = true;
            };

            // add combo cell items
            if (pdfField.FieldOptionValues.Count > 0)
            {
                if (disabled)
                {
                    comboCell.Style.ForeColor = Color.Gray;
                }
                var array = new string[pdfField.FieldOptionValues.Count];
                pdfField.FieldOptionValues.CopyTo(array, 0);
                comboCell.Items.AddRange(array);

                // FieldValue holds an option key; the matching display value is shown, and a value
                // that is not a key is shown as it is.
                int index = pdfField.FieldOptionKeys.IndexOf(pdfField.FieldValue);
                if (index != -1)
                {
                    comboCell.Value = pdfField.FieldOptionValues[index];
                }
                else
                {
                    comboCell.Value = pdfField.FieldValue;
                }
            }
            return comboCell;
        }

        private static DataGridViewCell CreateDataGridViewCellForFieldCore(PDFListBoxFieldProxy pdfField, List<TokenListMenuItem> existingTokens, bool disabled)
        {
            if (pdfField.MultiSelect)
            {
                var listCell = new DataGridViewCheckedListWithTokensMenuCell(existingTokens);
                listCell.Style.Alignment = DataGridViewContentAlignment.TopLeft;
                listCell.ValidateToken += delegate (object sender, TokenTextBoxBase.ValidateTokenEventArgs e)
                {
                    e.IsValid = existingTokens.Exists(x => x.Display == e.Token.TokenName);
                    e.Handled = true;
                };

                if (pdfField.FieldOptionValues.Count > 0)
                {
                    var array = new string[pdfField.FieldOptionValues.Count];
                    pdfField.FieldOptionValues.CopyTo(array, 0);
                    listCell.Items.AddRange(array);

                    var values = new List<string>();
                    for (int i = 0; i < pdfField.FieldValue.Count; i++)
                    {
                        // The first stored value is always kept, even when it is not one of the
                        // options; later values are kept only if they match an option.
                        if (i == 0 || pdfField.FieldOptionValues.Contains(pdfField.FieldValue[i]))
                        {
                            values.Add(pdfField.FieldValue[i]);
                        }
                    }
                    listCell.Value = values;
                }
                return listCell;
            }
            // A single-select list box is shown as a combo box using its first value, or an empty
            // string when it has none.
            return CreateComboBoxCell(pdfField.FieldOptionValues, pdfField.FieldValue.Count > 0 ? pdfField.FieldValue[0] : string.Empty, existingTokens, disabled);
        }

        private static DataGridViewCell CreateDataGridViewCellForFieldCore(PDFRadioButtonsFieldProxy pdfField, List<TokenListMenuItem> existingTokens, bool disabled)
        {
            return CreateComboBoxCell(pdfField.OptionValues, pdfField.FieldValue, existingTokens, disabled);
        }

        private static DataGridViewCell CreateComboBoxCell(Collection<string> values, string selectedValue, List<TokenListMenuItem> existingTokens, bool disabled)
        {
            var comboCell = new DataGridViewComboBoxWithTokensMenuCell(false, existingTokens);
            comboCell.ValidateToken += delegate (object sender, TokenTextBoxBase.ValidateTokenEventArgs e)
            {
                e.IsValid = existingTokens.Exists(x => x.Display == e.Token.TokenName);
                e.Handled = true;
            };

            if (values != null)
            {
                var array = new string[values.Count];
                values.CopyTo(array, 0);
                comboCell.Items.AddRange(array);

                if (disabled)
                {
                    comboCell.Style.ForeColor = Color.Gray;
                }
                comboCell.Value = selectedValue;
            }
            return comboCell;
        }

        private static DataGridViewCell CreateDataGridViewCellForFieldCore(PDFSignatureFieldProxy pdfField)
        {
            return new DataGridViewTextBoxCell
            {
                Value = Obnevio.QuickFields.Processes.PDF.Resources.SignatureFieldData
            };
        }

        private static DataGridViewCell CreateDataGridViewCellForFieldCore(PDFTextBoxFieldProxy pdfField, List<TokenListMenuItem> existingTokens)
        {
            var textCell = new DataGridViewTextWithTokensMenuCell(existingTokens);
            textCell.ValidateToken += delegate (object sender, TokenTextBoxBase.ValidateTokenEventArgs e)
            {
                e.IsValid = existingTokens.Exists(x => x.Display == e.Token.TokenName);
                e.Handled = true;
            };

            textCell.IsMultiLine = pdfField.IsMultiline;
            textCell.Value = pdfField.FieldValue;
            return textCell;
        }
    }

    /// <summary>
    /// Base factory used to create <see cref="PDFFieldDataGridViewBase"/>.
    /// </summary>
    public static class PDFFieldDataGridViewFactory
    {
        /// <summary>
        /// Creates datagrid view for adding field.
        /// </summary>
        /// <returns>Field datagrid view used to create excluded fields.</returns>
        public static PDFFieldDataGridViewBase CreateDataGridViewForAddingFields()
        {
            // create excluded list for adding field
            return CreateDataGridViewForFields(null, false);
        }

        /// <summary>
        /// Creates datagrid view for contained field.
        /// </summary>
        /// <returns>Field datagrid view used to create contained fields.</returns>
        public static PDFFieldDataGridViewBase CreateDataGridViewForReadingFields(List<TokenListMenuItem> existingTokens)
        {
            return CreateDataGridViewForFields(existingTokens, true);
        }

        /// <summary>
        /// Creates the datagrid view for adding fields.
        /// </summary>
        /// <param name="existingTokens">List of tokens with tab order information for the datagridview control.</param>
        /// <param name="readerGrid">Value indicating whether to create the datagrid view for reading fields.</param>
        /// <returns>The datagrid view created.</returns>
        /// <remarks> True to create the datagrid view for reading fields; False to create the datagrid view for adding fields.</remarks>
        private static PDFFieldDataGridViewBase CreateDataGridViewForFields(List<TokenListMenuItem> existingTokens, bool readerGrid)
        {
            PDFFieldDataGridViewBase dataGridView = null;

            try
            {
                if (readerGrid == true)
                {
                    dataGridView = new PDFFieldReaderDataGridView(existingTokens);
                }
                else
                {
                    dataGridView = new PDFAddFieldDataGridView();
                }

                // 
                // pdfFieldDataGridView
                // 
                dataGridView.Dock = DockStyle.Fill;
                dataGridView.Location = new Point(0, 0);
                dataGridView.Name = "PDFFieldDataGridView";
                dataGridView.Size = new Size(180, 180);
            }
            catch (Exception ex)
            {
                // Any failure while building the grid is shown to the user and null is returned,
                // so callers must check for null.
                Obnevio.Project.BaseProject.ShowErrorMessage(ex, false);
                dataGridView = null;
            }

            return dataGridView;
        }
    }
}
