namespace Obnevio.QuickFields.MetadataUpdater.Conflicts
{
    partial class RemovedFromTemplateConflict
    {

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RemovedFromTemplateConflict));
            this.uxTemplateInfo = new System.Windows.Forms.DataGridView();
            this.label3 = new System.Windows.Forms.Label();
            this.uxKeepAll = new System.Windows.Forms.LinkLabel();
            this.uxRemoveAll = new System.Windows.Forms.LinkLabel();
            this.Column5 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.uxTemplateInfo)).BeginInit();
            this.SuspendLayout();
            // 
            // uxTemplateInfo
            // 
            this.uxTemplateInfo.AllowUserToAddRows = false;
            this.uxTemplateInfo.AllowUserToDeleteRows = false;
            this.uxTemplateInfo.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uxTemplateInfo.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column5,
            this.Column1,
            this.Column2,
            this.Column3,
            this.Column4});
            resources.ApplyResources(this.uxTemplateInfo, "uxTemplateInfo");
            this.uxTemplateInfo.MultiSelect = false;
            this.uxTemplateInfo.Name = "uxTemplateInfo";
            this.uxTemplateInfo.ReadOnly = true;
            this.uxTemplateInfo.RowHeadersVisible = false;
            this.uxTemplateInfo.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.uxTemplateInfo.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.HandleCellClick);
            this.uxTemplateInfo.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.HandleDoubleClick);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // uxKeepAll
            // 
            resources.ApplyResources(this.uxKeepAll, "uxKeepAll");
            this.uxKeepAll.Name = "uxKeepAll";
            this.uxKeepAll.TabStop = true;
            this.uxKeepAll.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HandleKeepAll_LinkClicked);
            // 
            // uxRemoveAll
            // 
            resources.ApplyResources(this.uxRemoveAll, "uxRemoveAll");
            this.uxRemoveAll.Name = "uxRemoveAll";
            this.uxRemoveAll.TabStop = true;
            this.uxRemoveAll.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HandleRemoveAll_LinkClicked);
            // 
            // Column5
            // 
            resources.ApplyResources(this.Column5, "Column5");
            this.Column5.Name = "Column5";
            this.Column5.ReadOnly = true;
            // 
            // Column1
            // 
            this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            // 
            // Column2
            // 
            this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            // 
            // Column3
            // 
            this.Column3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            resources.ApplyResources(this.Column3, "Column3");
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            // 
            // Column4
            // 
            this.Column4.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            resources.ApplyResources(this.Column4, "Column4");
            this.Column4.Name = "Column4";
            this.Column4.ReadOnly = true;
            // 
            // RemovedFromTemplateConflict
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxRemoveAll);
            this.Controls.Add(this.uxKeepAll);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.uxTemplateInfo);
            this.Name = "RemovedFromTemplateConflict";
            this.Controls.SetChildIndex(this.uxTemplateInfo, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.uxKeepAll, 0);
            this.Controls.SetChildIndex(this.uxRemoveAll, 0);
            ((System.ComponentModel.ISupportInitialize)(this.uxTemplateInfo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.DataGridView uxTemplateInfo;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.LinkLabel uxKeepAll;
        private System.Windows.Forms.LinkLabel uxRemoveAll;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Column5;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
    }
}
