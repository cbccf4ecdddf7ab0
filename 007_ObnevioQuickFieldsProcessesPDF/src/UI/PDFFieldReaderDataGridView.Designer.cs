namespace Obnevio.QuickFields.Processes.PDF.UI
{
    partial class PDFFieldReaderDataGridView
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PDFFieldReaderDataGridView));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.uxFields = new DragDataGridView();
            this.uxTokenName = new Obnevio.UI.DataGridViewLfTextBoxColumn();
            this.uxValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxRemove = new System.Windows.Forms.DataGridViewLinkColumn();
            ((System.ComponentModel.ISupportInitialize)(this.uxFields)).BeginInit();
            this.SuspendLayout();
            // 
            // uxFields
            // 
            this.uxFields.AllowDrop = true;
            this.uxFields.AllowUserToAddRows = false;
            this.uxFields.AllowUserToDeleteRows = false;
            this.uxFields.AllowUserToResizeRows = false;
            this.uxFields.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.uxFields.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.uxFields.ColumnHeadersHeight = 18;
            this.uxFields.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.uxTokenName,
            this.uxValue,
            this.uxRemove});
            resources.ApplyResources(this.uxFields, "uxFields");
            this.uxFields.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.uxFields.GridColor = System.Drawing.Color.FromArgb(225, 225, 225);
            this.uxFields.Name = "uxFields";
            this.uxFields.RowHeadersVisible = false;
            this.uxFields.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.uxFields.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            // 
            // uxTokenName
            // 
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.uxTokenName.DefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.uxTokenName, "uxTokenName");
            this.uxTokenName.MaxInputLength = 32767;
            this.uxTokenName.Name = "uxTokenName";
            this.uxTokenName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // uxValue
            // 
            this.uxValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.uxValue, "uxValue");
            this.uxValue.Name = "uxValue";
            this.uxValue.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // uxRemove
            // 
            this.uxRemove.ActiveLinkColor = System.Drawing.Color.Blue;
            this.uxRemove.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.Color.White;
            this.uxRemove.DefaultCellStyle = dataGridViewCellStyle2;
            this.uxRemove.FillWeight = 5F;
            this.uxRemove.HeaderText = string.Empty;
            resources.ApplyResources(this.uxRemove, "uxRemove");
            this.uxRemove.Name = "uxRemove";
            this.uxRemove.ReadOnly = true;
            this.uxRemove.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.uxRemove.Text = string.Empty;
            this.uxRemove.TrackVisitedState = false;
            this.uxRemove.ActiveLinkColor = System.Drawing.Color.Blue;
            // 
            // PDFFieldReaderDataGridView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxFields);
            this.Name = "PDFFieldReaderDataGridView";
            ((System.ComponentModel.ISupportInitialize)(this.uxFields)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DragDataGridView uxFields;
        private Obnevio.UI.DataGridViewLfTextBoxColumn uxTokenName;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxValue;
        private System.Windows.Forms.DataGridViewLinkColumn uxRemove;
    }
}
