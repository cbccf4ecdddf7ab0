namespace Obnevio.QuickFields.ScanningModule.Dialogs.UC
{
    partial class UCFilterTab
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

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UCFilterTab));
            this.uxFileTypes = new Obnevio.UI.ComboBoxEx();
            this.uxSearchSubfolders = new System.Windows.Forms.CheckBox();
            this.uxSearchPathPicker = new System.Windows.Forms.Button();
            this.uxSearchPath = new Obnevio.UI.LfComboBox();
            this.uxFileTypesLabel = new System.Windows.Forms.Label();
            this.uxSearchPathLabel = new System.Windows.Forms.Label();
            this.uxFileTypePicker = new Obnevio.UI.LfLinkLabel();
            this.uxSearchPathContainer = new Obnevio.UI.FlowPanel();
            this.uxSearchPathValidation = new Obnevio.UI.ValidationButton();
            this.uxSearchPathContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxFileTypes
            // 
            resources.ApplyResources(this.uxFileTypes, "uxFileTypes");
            this.uxFileTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxFileTypes.DropDownWidth = 334;
            this.uxFileTypes.FormattingEnabled = true;
            this.uxFileTypes.InstructionText = string.Empty;
            this.uxFileTypes.InstructionTextColor = System.Drawing.SystemColors.GrayText;
            this.uxFileTypes.IsDataLoaded = false;
            this.uxFileTypes.Name = "uxFileTypes";
            this.uxFileTypes.UseDisplayNameAttributeToDisplay = false;
            this.uxFileTypes.UserDelayLoadData = null;
            this.uxFileTypes.SelectedValueChanged += new System.EventHandler(this.HandleValueChanged);
            // 
            // uxSearchSubfolders
            // 
            resources.ApplyResources(this.uxSearchSubfolders, "uxSearchSubfolders");
            this.uxSearchSubfolders.Name = "uxSearchSubfolders";
            this.uxSearchSubfolders.UseVisualStyleBackColor = true;
            this.uxSearchSubfolders.CheckedChanged += new System.EventHandler(this.HandleValueChanged);
            // 
            // uxSearchPathPicker
            // 
            resources.ApplyResources(this.uxSearchPathPicker, "uxSearchPathPicker");
            this.uxSearchPathPicker.Name = "uxSearchPathPicker";
            this.uxSearchPathPicker.UseVisualStyleBackColor = true;
            this.uxSearchPathPicker.Click += new System.EventHandler(this.HandleSearchPathPicker_Click);
            // 
            // uxSearchPath
            // 
            resources.ApplyResources(this.uxSearchPath, "uxSearchPath");
            this.uxSearchPath.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.uxSearchPath.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.uxSearchPath.FormattingEnabled = true;
            this.uxSearchPath.Name = "uxSearchPath";
            this.uxSearchPath.TextChanged += new System.EventHandler(this.HandleSearchPath_TextChanged);
            // 
            // uxFileTypesLabel
            // 
            resources.ApplyResources(this.uxFileTypesLabel, "uxFileTypesLabel");
            this.uxFileTypesLabel.Name = "uxFileTypesLabel";
            // 
            // uxSearchPathLabel
            // 
            resources.ApplyResources(this.uxSearchPathLabel, "uxSearchPathLabel");
            this.uxSearchPathLabel.Name = "uxSearchPathLabel";
            // 
            // uxFileTypePicker
            // 
            resources.ApplyResources(this.uxFileTypePicker, "uxFileTypePicker");
            this.uxFileTypePicker.Cursor = System.Windows.Forms.Cursors.Hand;
            this.uxFileTypePicker.LookStupidLikeStandardLinkLabel = true;
            this.uxFileTypePicker.Name = "uxFileTypePicker";
            this.uxFileTypePicker.SpaceClicksLink = true;
            this.uxFileTypePicker.UseSystemPainting = true;
            this.uxFileTypePicker.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HandleFileTypePicker_LinkClicked);
            // 
            // uxSearchPathContainer
            // 
            resources.ApplyResources(this.uxSearchPathContainer, "uxSearchPathContainer");
            this.uxSearchPathContainer.ArrangeByTabOrder = true;
            this.uxSearchPathContainer.Controls.Add(this.uxSearchPathValidation);
            this.uxSearchPathContainer.Controls.Add(this.uxSearchPathPicker);
            this.uxSearchPathContainer.Controls.Add(this.uxSearchPath);
            this.uxSearchPathContainer.Name = "uxSearchPathContainer";
            // 
            // uxSearchPathValidation
            // 
            this.uxSearchPathValidation.DisabledAlpha = 200;
            resources.ApplyResources(this.uxSearchPathValidation, "uxSearchPathValidation");
            this.uxSearchPathValidation.Name = "uxSearchPathValidation";
            this.uxSearchPathValidation.RightToLeftLayout = false;
            // 
            // UCFilterTab
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxFileTypePicker);
            this.Controls.Add(this.uxFileTypes);
            this.Controls.Add(this.uxSearchSubfolders);
            this.Controls.Add(this.uxFileTypesLabel);
            this.Controls.Add(this.uxSearchPathLabel);
            this.Controls.Add(this.uxSearchPathContainer);
            this.Name = "UCFilterTab";
            this.uxSearchPathContainer.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Obnevio.UI.ComboBoxEx uxFileTypes;
        private System.Windows.Forms.CheckBox uxSearchSubfolders;
        private System.Windows.Forms.Button uxSearchPathPicker;
        private Obnevio.UI.LfComboBox uxSearchPath;
        private System.Windows.Forms.Label uxFileTypesLabel;
        private System.Windows.Forms.Label uxSearchPathLabel;
        private Obnevio.UI.LfLinkLabel uxFileTypePicker;
        private Obnevio.UI.FlowPanel uxSearchPathContainer;
        private Obnevio.UI.ValidationButton uxSearchPathValidation;
    }
}
