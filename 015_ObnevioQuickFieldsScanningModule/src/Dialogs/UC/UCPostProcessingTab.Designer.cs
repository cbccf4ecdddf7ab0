namespace Obnevio.QuickFields.ScanningModule.Dialogs.UC
{
    partial class UCPostProcessingTab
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UCPostProcessingTab));
            this.uxMoveImagesPath = new System.Windows.Forms.TextBox();
            this.uxBrowse = new System.Windows.Forms.Button();
            this.uxMoveImages = new System.Windows.Forms.RadioButton();
            this.uxDeleteImages = new System.Windows.Forms.RadioButton();
            this.uxDoNothing = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.uxMoveImagesContainer = new Obnevio.UI.FlowPanel();
            this.uxMoveImagesValidation = new Obnevio.UI.ValidationButton();
            this.uxMoveImagesContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxMoveImagesPath
            // 
            resources.ApplyResources(this.uxMoveImagesPath, "uxMoveImagesPath");
            this.uxMoveImagesPath.Name = "uxMoveImagesPath";
            this.uxMoveImagesPath.TextChanged += new System.EventHandler(this.HandleMoveImagesPath_TextChanged);
            // 
            // uxBrowse
            // 
            resources.ApplyResources(this.uxBrowse, "uxBrowse");
            this.uxBrowse.Name = "uxBrowse";
            this.uxBrowse.UseVisualStyleBackColor = true;
            this.uxBrowse.Click += new System.EventHandler(this.HandleMovePathPicker_Click);
            // 
            // uxMoveImages
            // 
            resources.ApplyResources(this.uxMoveImages, "uxMoveImages");
            this.uxMoveImages.Name = "uxMoveImages";
            this.uxMoveImages.TabStop = true;
            this.uxMoveImages.UseVisualStyleBackColor = true;
            this.uxMoveImages.CheckedChanged += new System.EventHandler(this.HandleMoveImages_CheckedChanged);
            // 
            // uxDeleteImages
            // 
            resources.ApplyResources(this.uxDeleteImages, "uxDeleteImages");
            this.uxDeleteImages.Name = "uxDeleteImages";
            this.uxDeleteImages.TabStop = true;
            this.uxDeleteImages.UseVisualStyleBackColor = true;
            this.uxDeleteImages.CheckedChanged += new System.EventHandler(this.HandleValueChanged);
            // 
            // uxDoNothing
            // 
            resources.ApplyResources(this.uxDoNothing, "uxDoNothing");
            this.uxDoNothing.Name = "uxDoNothing";
            this.uxDoNothing.TabStop = true;
            this.uxDoNothing.UseVisualStyleBackColor = true;
            this.uxDoNothing.CheckedChanged += new System.EventHandler(this.HandleValueChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.AutoEllipsis = true;
            this.label1.Name = "label1";
            // 
            // uxMoveImagesContainer
            // 
            resources.ApplyResources(this.uxMoveImagesContainer, "uxMoveImagesContainer");
            this.uxMoveImagesContainer.ArrangeByTabOrder = true;
            this.uxMoveImagesContainer.Controls.Add(this.uxMoveImagesValidation);
            this.uxMoveImagesContainer.Controls.Add(this.uxBrowse);
            this.uxMoveImagesContainer.Controls.Add(this.uxMoveImagesPath);
            this.uxMoveImagesContainer.Name = "uxMoveImagesContainer";
            this.uxMoveImagesContainer.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.TextBox | Obnevio.UI.FlowPanel.AutoResize.ComboBox;
            // 
            // uxMoveImagesValidation
            // 
            this.uxMoveImagesValidation.DisabledAlpha = 200;
            resources.ApplyResources(this.uxMoveImagesValidation, "uxMoveImagesValidation");
            this.uxMoveImagesValidation.Name = "uxMoveImagesValidation";
            this.uxMoveImagesValidation.RightToLeftLayout = false;
            // 
            // UCPostProcessingTab
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.uxDoNothing);
            this.Controls.Add(this.uxDeleteImages);
            this.Controls.Add(this.uxMoveImages);
            this.Controls.Add(this.uxMoveImagesContainer);
            this.Name = "UCPostProcessingTab";
            this.uxMoveImagesContainer.ResumeLayout(false);
            this.uxMoveImagesContainer.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox uxMoveImagesPath;
        private System.Windows.Forms.Button uxBrowse;
        private System.Windows.Forms.RadioButton uxMoveImages;
        private System.Windows.Forms.RadioButton uxDeleteImages;
        private System.Windows.Forms.RadioButton uxDoNothing;
        private System.Windows.Forms.Label label1;
        private Obnevio.UI.FlowPanel uxMoveImagesContainer;
        private Obnevio.UI.ValidationButton uxMoveImagesValidation;
    }
}
