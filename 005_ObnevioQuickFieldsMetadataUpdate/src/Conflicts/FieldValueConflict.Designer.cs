namespace Obnevio.QuickFields.MetadataUpdater.Conflicts
{
    partial class FieldValueConflict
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FieldValueConflict));
            this.uxChooseTemplateField = new System.Windows.Forms.RadioButton();
            this.uxTemplateFieldCombo = new Obnevio.UI.ComboBoxEx();
            this.uxChooseIndieField = new System.Windows.Forms.RadioButton();
            this.uxIndieFieldCombo = new Obnevio.UI.ComboBoxEx();
            this.uxDiscardValue = new System.Windows.Forms.RadioButton();
            this.label3 = new System.Windows.Forms.Label();
            this.uxFieldValue = new Obnevio.UI.LfTextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // uxChooseTemplateField
            // 
            resources.ApplyResources(this.uxChooseTemplateField, "uxChooseTemplateField");
            this.uxChooseTemplateField.Name = "uxChooseTemplateField";
            this.uxChooseTemplateField.TabStop = true;
            this.uxChooseTemplateField.UseVisualStyleBackColor = true;
            this.uxChooseTemplateField.CheckedChanged += new System.EventHandler(this.HandleChooseTemplateField_CheckedChanged);
            // 
            // uxTemplateFieldCombo
            // 
            this.uxTemplateFieldCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.uxTemplateFieldCombo, "uxTemplateFieldCombo");
            this.uxTemplateFieldCombo.FormattingEnabled = true;
            this.uxTemplateFieldCombo.IsDataLoaded = false;
            this.uxTemplateFieldCombo.Name = "uxTemplateFieldCombo";
            this.uxTemplateFieldCombo.ShouldDelayLoad = true;
            this.uxTemplateFieldCombo.ShowMessageBoxOnDelayLoadError = true;
            this.uxTemplateFieldCombo.UserDelayLoadData = null;
            this.uxTemplateFieldCombo.SelectedIndexChanged += new System.EventHandler(this.HandleTemplateFieldCombo_SelectedIndexChanged);
            this.uxTemplateFieldCombo.DelayLoadData += new System.EventHandler<Obnevio.UI.ComboBoxEx.DelayLoadEventArgs>(this.HandleTemplateFieldCombo_DelayLoadData);
            // 
            // uxChooseIndieField
            // 
            resources.ApplyResources(this.uxChooseIndieField, "uxChooseIndieField");
            this.uxChooseIndieField.Name = "uxChooseIndieField";
            this.uxChooseIndieField.TabStop = true;
            this.uxChooseIndieField.UseVisualStyleBackColor = true;
            this.uxChooseIndieField.CheckedChanged += new System.EventHandler(this.HandleChooseIndieField_CheckedChanged);
            // 
            // uxIndieFieldCombo
            // 
            this.uxIndieFieldCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.uxIndieFieldCombo, "uxIndieFieldCombo");
            this.uxIndieFieldCombo.FormattingEnabled = true;
            this.uxIndieFieldCombo.IsDataLoaded = false;
            this.uxIndieFieldCombo.Name = "uxIndieFieldCombo";
            this.uxIndieFieldCombo.ShouldDelayLoad = true;
            this.uxIndieFieldCombo.ShowMessageBoxOnDelayLoadError = true;
            this.uxIndieFieldCombo.UserDelayLoadData = null;
            this.uxIndieFieldCombo.SelectedIndexChanged += new System.EventHandler(this.HandleIndieFieldCombo_SelectedIndexChanged);
            this.uxIndieFieldCombo.DelayLoadData += new System.EventHandler<Obnevio.UI.ComboBoxEx.DelayLoadEventArgs>(this.HandleIndieFieldCombo_DelayLoadData);
            // 
            // uxDiscardValue
            // 
            resources.ApplyResources(this.uxDiscardValue, "uxDiscardValue");
            this.uxDiscardValue.Checked = true;
            this.uxDiscardValue.Name = "uxDiscardValue";
            this.uxDiscardValue.TabStop = true;
            this.uxDiscardValue.UseVisualStyleBackColor = true;
            this.uxDiscardValue.CheckedChanged += new System.EventHandler(this.HandleDiscardValue_CheckedChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // uxFieldValue
            // 
            resources.ApplyResources(this.uxFieldValue, "uxFieldValue");
            this.uxFieldValue.Name = "uxFieldValue";
            this.uxFieldValue.ReadOnly = true;
            this.uxFieldValue.UseInternalContextMenu = true;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // FieldValueConflict
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label4);
            this.Controls.Add(this.uxFieldValue);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.uxDiscardValue);
            this.Controls.Add(this.uxIndieFieldCombo);
            this.Controls.Add(this.uxChooseIndieField);
            this.Controls.Add(this.uxTemplateFieldCombo);
            this.Controls.Add(this.uxChooseTemplateField);
            this.Name = "FieldValueConflict";
            this.Controls.SetChildIndex(this.uxChooseTemplateField, 0);
            this.Controls.SetChildIndex(this.uxTemplateFieldCombo, 0);
            this.Controls.SetChildIndex(this.uxChooseIndieField, 0);
            this.Controls.SetChildIndex(this.uxIndieFieldCombo, 0);
            this.Controls.SetChildIndex(this.uxDiscardValue, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.uxFieldValue, 0);
            this.Controls.SetChildIndex(this.label4, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.RadioButton uxChooseTemplateField;
        private Obnevio.UI.ComboBoxEx uxTemplateFieldCombo;
        private System.Windows.Forms.RadioButton uxChooseIndieField;
        private Obnevio.UI.ComboBoxEx uxIndieFieldCombo;
        private System.Windows.Forms.RadioButton uxDiscardValue;
        private System.Windows.Forms.Label label3;
        private Obnevio.UI.LfTextBox uxFieldValue;
        private System.Windows.Forms.Label label4;
    }
}
