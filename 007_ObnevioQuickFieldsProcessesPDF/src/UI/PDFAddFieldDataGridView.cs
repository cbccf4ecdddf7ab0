using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using Obnevio.UI;

namespace Obnevio.QuickFields.Processes.PDF.UI
{
    /// <summary>
    /// Class representing a DataGridViewEdit containing a list of fields in an existing PDF file.
    /// </summary>
    public class PDFAddFieldDataGridView : PDFFieldDataGridViewBase
    {
        /// <summary>
        /// Column positions must match the order the columns are added in InitializeComponent: name
        /// first, then the add link.
        /// </summary>
        private const int FieldNameColumnIntIndexer = 0;
        private const int AddColumnIndexer = 1;
        /// <summary>
        /// Used both as the column Name and as its resource key, so renaming it changes both at
        /// once.
        /// </summary>
        private const string FieldNameColumnIndexer = "uxFieldName";
        private System.ComponentModel.IContainer components;
        private DragDataGridView uxFields;
        private DataGridViewLfTextBoxColumn uxFieldName;
        private DataGridViewLinkColumn uxAdd;

        /// <summary>
        /// constructor
        /// </summary>
        public PDFAddFieldDataGridView()
            : base()
        {
            InitializeComponent();
            // Set again here after InitializeComponent so the base class cannot have left a
            // different selection mode in place.
            this.DataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        }

        /// <summary>
        /// DataGridView containing all the existing fields 
        /// </summary>
        protected override System.Windows.Forms.DataGridView DataGridView
        {
            get
            {
                return this.uxFields;
            }
        }

        /// <summary>
        /// Gets the index of the Column that clicking will normally toggle 
        /// </summary>
        protected override int ToggleColumnIndex
        {
            get
            {
                return AddColumnIndexer;
            }
        }

        /// <summary>
        /// Gets the index of the Column containing the Fields Name 
        /// </summary>
        protected override int NameColumnIndex
        {
            get
            {
                return FieldNameColumnIntIndexer;
            }
        }

        /// <summary>
        /// Gets the string value indexer of the Column containing the Fields Value.
        /// Empty string for this class since we are not using the Column.
        /// </summary>
        protected override string ValueFieldIndexer
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Specifies whether or not the user can change the value in the grid
        /// </summary>
        public override bool ReadOnly
        {
            get
            {
                return base.ReadOnly;
            }
            set
            {
                base.ReadOnly = value;
                this.uxFields.ReadOnly = value;
                // The name column stays read-only whatever value is passed, so only the grid-wide
                // flag follows the caller.
                this.uxFieldName.ReadOnly = true;
            }
        }

        public override bool AutoResizeColumnWidth
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true since this class is for adding fields
        /// </summary>
        protected override bool ForAddingFields
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Add an existing Quickfields PDF Field to the DataGridView 
        /// </summary>
        /// <param name="pdfField">PDFField to add</param>
        /// <returns>the index of the newly added row</returns>
        protected override int AddRow(PDFFieldProxy pdfField)
        {
            // Cell values follow column order: caption into the name column, the add link text
            // into the toggle column.
            int index = this.uxFields.Rows.Add(new object[] { pdfField.Caption, Resources.AddPdfField });
            // The row Tag holds the field name and the name cell Tag holds the whole proxy, so
            // callers can look up either one.
            this.uxFields.Rows[index].Tag = pdfField.Name;
            this.uxFields[this.NameColumnIndex, index].Tag = pdfField;
            return index;
        }

        /// <summary>
        /// called before this.DataGridViewCellValueChanged for all cell value change.
        /// </summary>
        protected override void DataGridViewCellValueChangedCore(DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// do nothing
        /// </summary>
        protected override void UpdateLayout()
        {
        }

        #region Events
        protected override void AttachEvents()
        {
            base.AttachEvents();
            // Double-click, pre-paint and post-paint handlers are added after the base handlers
            // and must be removed in DetachEvents to match.
            this.DataGridView.MouseDoubleClick += new MouseEventHandler(this.DataGridViewMouseDoubleClick);
            this.DataGridView.RowPrePaint += new DataGridViewRowPrePaintEventHandler(this.DataGridViewRowPrePaint);
            this.DataGridView.RowPostPaint += new DataGridViewRowPostPaintEventHandler(this.DataGridViewRowPostPaint);
        }

        protected override void DetachEvents()
        {
            base.DetachEvents();
            // DetachEvents can run when the grid is no longer there, so removal is skipped then.
            if (this.DataGridView != null)
            {
                this.DataGridView.MouseDoubleClick -= new MouseEventHandler(this.DataGridViewMouseDoubleClick);
                this.DataGridView.RowPrePaint -= new DataGridViewRowPrePaintEventHandler(this.DataGridViewRowPrePaint);
                this.DataGridView.RowPostPaint -= new DataGridViewRowPostPaintEventHandler(this.DataGridViewRowPostPaint);
            }
        }

        /// <summary>
        /// processing toggling options
        /// </summary>
        private void DataGridViewMouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (this.DataGridView.CurrentCell != null)
            {
                // get rowIndex from master DataGridView
                DataGridView.HitTestInfo hitTest = this.DataGridView.HitTest(e.X, e.Y);
                // Clicks on the toggle column are left to the toggle logic, and a negative row
                // index means a header or empty area was hit.
                if (hitTest.ColumnIndex != this.ToggleColumnIndex && hitTest.RowIndex >= 0)
                {
                    if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
                    {
                        //user is range selecting. we need to refresh our cached copy of what's selected
                        RefreshSelectedRowsCache();
                    }
                    // Selection is driven by the current cell's row rather than by the hit-test
                    // row.
                    SelectFocusedFields(this.DataGridView.CurrentCell.RowIndex);
                }
            }
        }

        /// <summary>
        /// special DataGridView Keydown processing
        /// </summary>
        /// <param name="msg">Windows Message</param>
        /// <param name="keyData">Keydata</param>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Enter and Space act only when at least one row is selected, and they are consumed so
            // the grid does not move to the next row.
            if (this.DataGridView.SelectedRows.Count > 0)
            {
                // select part of one or more field's contents for replacement
                if (keyData == Keys.Enter || keyData == Keys.Space)
                {
                    RefreshSelectedRowsCache();
                    SelectFocusedFields(this.DataGridView.CurrentCell.RowIndex);
                    return true;
                }
            }

            // Tab moves down one row only while the current row is not the last; on the last row
            // the key falls through to the base handling.
            if (keyData == Keys.Tab && this.DataGridView.CurrentCell != null && this.DataGridView.CurrentCell.RowIndex < this.DataGridView.Rows.Count - 1)
            {
                // move to next field
                this.DataGridView.CurrentCell = this.DataGridView[0, this.DataGridView.CurrentCell.RowIndex + 1];
                return true;
            }
            // Shift+Tab moves up one row and stops at row 0; at the top it falls through to the
            // base handling.
            if (keyData == (Keys.Tab | Keys.Shift) && (this.DataGridView.Rows.Count > 0 && this.DataGridView.CurrentCell.RowIndex > 0))
            {
                // move to prev field
                this.DataGridView.CurrentCell = this.DataGridView[0, this.DataGridView.CurrentCell.RowIndex - 1];
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// clears the default selected graphic, so it can be overwritten by the
        /// graphic in DataGridViewRowPostPaint
        /// </summary>
        private void DataGridViewRowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            // The stock selection fill is removed so the outline drawn in RowPostPaint marks the
            // current row instead.
            e.PaintParts &= ~DataGridViewPaintParts.SelectionBackground;
        }

        /// <summary>
        /// special paint routine for a DataGridViewRow being painted.
        /// </summary>
        private void DataGridViewRowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            // Only the row holding the current cell gets an outline.
            if (this.DataGridView.CurrentCell.RowIndex == e.RowIndex)
            {
                // Width and height are reduced so the 1-pixel pen stays inside the row bounds; for
                // a 200x22 row the rectangle is 199x20.
                Rectangle outlineRect = new Rectangle(e.RowBounds.X,
                    e.RowBounds.Y, e.RowBounds.Width - 1, e.RowBounds.Height - 2);

                // draw the selection outline
                Pen p = new Pen(Color.Black, 1);
                // A selected current row gets a solid black outline first, and then a dotted
                // outline in a light gold colour over it.
                if ((e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected)
                {
                    e.Graphics.DrawRectangle(p, outlineRect);
                    p.Color = Color.FromArgb(245, 219, 149);
                }

                // A current row that is not selected gets only a dotted black outline.
                p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                e.Graphics.DrawRectangle(p, outlineRect);
            }
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PDFAddFieldDataGridView));
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            this.uxFields = new DragDataGridView();
            this.uxFieldName = new DataGridViewLfTextBoxColumn();
            this.uxAdd = new DataGridViewLinkColumn();
            ((System.ComponentModel.ISupportInitialize)this.uxFields).BeginInit();
            this.SuspendLayout();
            // 
            // uxFields
            // 
            this.uxFields.AllowDrop = true;
            this.uxFields.AllowUserToAddRows = false;
            this.uxFields.AllowUserToDeleteRows = false;
            this.uxFields.AllowUserToResizeColumns = false;
            this.uxFields.AllowUserToResizeRows = false;
            this.uxFields.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
            this.uxFields.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.uxFields.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.uxFields.ColumnHeadersHeight = 18;
            this.uxFields.Columns.AddRange(new DataGridViewColumn[] {
            this.uxFieldName,
            this.uxAdd});
            resources.ApplyResources(this.uxFields, "uxFields");
            this.uxFields.EditMode = DataGridViewEditMode.EditOnEnter;
            this.uxFields.GridColor = Color.FromArgb(225, 225, 225);
            this.uxFields.Name = "uxFields";
            this.uxFields.RowHeadersVisible = false;
            this.uxFields.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.uxFields.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // 
            // uxFieldName
            // 
            this.uxFieldName.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.uxFieldName.DefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.uxFieldName, FieldNameColumnIndexer);
            this.uxFieldName.MaxInputLength = 32767;
            this.uxFieldName.Name = FieldNameColumnIndexer;
            this.uxFieldName.ReadOnly = true;
            this.uxFieldName.SortMode = DataGridViewColumnSortMode.Programmatic;
            // 
            // uxAdd
            // 
            this.uxAdd.ActiveLinkColor = Color.Empty;
            this.uxAdd.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewCellStyle2.SelectionForeColor = Color.White;
            this.uxAdd.DefaultCellStyle = dataGridViewCellStyle2;
            this.uxAdd.FillWeight = 5F;
            this.uxAdd.HeaderText = string.Empty;
            resources.ApplyResources(this.uxAdd, "uxAdd");
            this.uxAdd.Name = "uxAdd";
            this.uxAdd.ReadOnly = true;
            this.uxAdd.Resizable = DataGridViewTriState.False;
            this.uxAdd.Text = string.Empty;
            this.uxAdd.TrackVisitedState = false;
            this.uxAdd.VisitedLinkColor = Color.Empty;
            // 
            // PDFAddFieldDataGridView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxFields);
            this.Name = "PDFAddFieldDataGridView";
            ((System.ComponentModel.ISupportInitialize)this.uxFields).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
