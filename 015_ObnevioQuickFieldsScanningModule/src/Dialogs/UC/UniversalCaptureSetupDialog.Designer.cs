using Obnevio.UI;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.UC
{
    partial class UniversalCaptureSetupDialog
    {
        private System.ComponentModel.IContainer components;
        private Button uxHelp;
        private Button uxOK;
        private Button uxCancel;
        private UCRetrievalLimitsTab uxTabRetrievalLimits;
        private UCDocDataTab uxTabDocData;
        private UCPostProcessingTab uxTabPostProcessing;
        private UCFilterTab uxTabRetrieveFiles;
        private Label uxHeaderSeparator;
        private Label uxTitle;
        private Label uxDescription;
        private Panel uxTabContainer;
        private ToolStrip uxSidebar;
        private ToolStripLabel toolStripLabel1;
        private ToolStripButton uxPickRetrieveFiles;
        private ToolStripButton uxPickDocData;
        private ToolStripButton uxPickPostProcessing;
        private ToolStripButton uxPickLimits;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UniversalCaptureSetupDialog));
            this.uxHelp = new Button();
            this.uxOK = new Button();
            this.uxCancel = new Button();
            this.uxHeaderSeparator = new Label();
            this.uxTitle = new Label();
            this.uxDescription = new Label();
            this.uxTabContainer = new Panel();
            this.uxSidebar = new ToolStrip();
            this.toolStripLabel1 = new ToolStripLabel();
            this.uxPickRetrieveFiles = new ToolStripButton();
            this.uxPickDocData = new ToolStripButton();
            this.uxPickPostProcessing = new ToolStripButton();
            this.uxPickLimits = new ToolStripButton();
            this.uxTabRetrievalLimits = new UCRetrievalLimitsTab();
            this.uxTabPostProcessing = new UCPostProcessingTab();
            this.uxTabDocData = new UCDocDataTab();
            this.uxTabRetrieveFiles = new UCFilterTab();
            this.uxTabContainer.SuspendLayout();
            this.uxSidebar.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            this.uxHelp.Click += new System.EventHandler(this.HandleHelp_Click);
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
            // uxHeaderSeparator
            // 
            resources.ApplyResources(this.uxHeaderSeparator, "uxHeaderSeparator");
            this.uxHeaderSeparator.BorderStyle = BorderStyle.Fixed3D;
            this.uxHeaderSeparator.Name = "uxHeaderSeparator";
            // 
            // uxTitle
            // 
            resources.ApplyResources(this.uxTitle, "uxTitle");
            this.uxTitle.Name = "uxTitle";
            // 
            // uxDescription
            // 
            resources.ApplyResources(this.uxDescription, "uxDescription");
            this.uxDescription.AutoEllipsis = true;
            this.uxDescription.Name = "uxDescription";
            // 
            // uxTabContainer
            // 
            resources.ApplyResources(this.uxTabContainer, "uxTabContainer");
            this.uxTabContainer.Controls.Add(this.uxTabRetrievalLimits);
            this.uxTabContainer.Controls.Add(this.uxTabPostProcessing);
            this.uxTabContainer.Controls.Add(this.uxTabDocData);
            this.uxTabContainer.Controls.Add(this.uxTabRetrieveFiles);
            this.uxTabContainer.Name = "uxTabContainer";
            // 
            // uxSidebar
            // 
            this.uxSidebar.BackColor = SystemColors.Control;
            this.uxSidebar.CanOverflow = false;
            resources.ApplyResources(this.uxSidebar, "uxSidebar");
            this.uxSidebar.GripStyle = ToolStripGripStyle.Hidden;
            this.uxSidebar.ImageScalingSize = new Size(10, 10);
            this.uxSidebar.Items.AddRange(new ToolStripItem[] {
                this.toolStripLabel1,
                this.uxPickRetrieveFiles,
                this.uxPickDocData,
                this.uxPickPostProcessing,
                this.uxPickLimits});
            this.uxSidebar.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.uxSidebar.Name = "uxSidebar";
            this.uxSidebar.ShowItemToolTips = false;
            this.uxSidebar.Resize += new System.EventHandler(this.HandleSidebar_Resize);
            // 
            // toolStripLabel1
            // 
            resources.ApplyResources(this.toolStripLabel1, "toolStripLabel1");
            this.toolStripLabel1.Margin = new Padding(0, 12, 0, 27);
            this.toolStripLabel1.Name = "toolStripLabel1";
            // 
            // uxPickRetrieveFiles
            // 
            this.uxPickRetrieveFiles.CheckOnClick = true;
            resources.ApplyResources(this.uxPickRetrieveFiles, "uxPickRetrieveFiles");
            this.uxPickRetrieveFiles.Margin = new Padding(0, 3, 0, 2);
            this.uxPickRetrieveFiles.Name = "uxPickRetrieveFiles";
            this.uxPickRetrieveFiles.Click += new System.EventHandler(this.HandleTabClicked);
            // 
            // uxPickDocData
            // 
            this.uxPickDocData.CheckOnClick = true;
            resources.ApplyResources(this.uxPickDocData, "uxPickDocData");
            this.uxPickDocData.Margin = new Padding(0, 3, 0, 2);
            this.uxPickDocData.Name = "uxPickDocData";
            this.uxPickDocData.Click += new System.EventHandler(this.HandleTabClicked);
            // 
            // uxPickPostProcessing
            // 
            this.uxPickPostProcessing.CheckOnClick = true;
            resources.ApplyResources(this.uxPickPostProcessing, "uxPickPostProcessing");
            this.uxPickPostProcessing.Margin = new Padding(0, 3, 0, 2);
            this.uxPickPostProcessing.Name = "uxPickPostProcessing";
            this.uxPickPostProcessing.Click += new System.EventHandler(this.HandleTabClicked);
            // 
            // uxPickLimits
            // 
            this.uxPickLimits.CheckOnClick = true;
            resources.ApplyResources(this.uxPickLimits, "uxPickLimits");
            this.uxPickLimits.Margin = new Padding(0, 3, 0, 2);
            this.uxPickLimits.Name = "uxPickLimits";
            this.uxPickLimits.Click += new System.EventHandler(this.HandleTabClicked);
            // 
            // uxTabRetrievalLimits
            // 
            resources.ApplyResources(this.uxTabRetrievalLimits, "uxTabRetrievalLimits");
            this.uxTabRetrievalLimits.Name = "uxTabRetrievalLimits";
            this.uxTabRetrievalLimits.RightToLeftLayout = false;
            // 
            // uxTabPostProcessing
            // 
            resources.ApplyResources(this.uxTabPostProcessing, "uxTabPostProcessing");
            this.uxTabPostProcessing.IsValid = true;
            this.uxTabPostProcessing.Name = "uxTabPostProcessing";
            this.uxTabPostProcessing.RightToLeftLayout = false;
            // 
            // uxTabDocData
            // 
            resources.ApplyResources(this.uxTabDocData, "uxTabDocData");
            this.uxTabDocData.ArrangeByTabOrder = true;
            this.uxTabDocData.Name = "uxTabDocData";
            this.uxTabDocData.Orientation = Orientation.Vertical;
            this.uxTabDocData.ResizeControlsToFitHorizontally = FlowPanel.AutoResize.Enabled | FlowPanel.AutoResize.FillToWidth;
            // 
            // uxTabRetrieveFiles
            // 
            resources.ApplyResources(this.uxTabRetrieveFiles, "uxTabRetrieveFiles");
            this.uxTabRetrieveFiles.IsValid = false;
            this.uxTabRetrieveFiles.Name = "uxTabRetrieveFiles";
            this.uxTabRetrieveFiles.RightToLeftLayout = false;
            // 
            // UniversalCaptureSetupDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.ControlLightLight;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxSidebar);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxHeaderSeparator);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxTitle);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxDescription);
            this.Controls.Add(this.uxTabContainer);
            this.KeyPreview = true;
            this.Name = "UniversalCaptureSetupDialog";
            this.uxTabContainer.ResumeLayout(false);
            this.uxSidebar.ResumeLayout(false);
            this.uxSidebar.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
