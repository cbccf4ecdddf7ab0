namespace Obnevio.QuickFields.MetadataUpdater.UI
{
    partial class UpdaterForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager componentResources = new System.ComponentModel.ComponentResourceManager(typeof(UpdaterForm));
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxSaveLog = new System.Windows.Forms.Button();
            this.groupBox1 = new Obnevio.UI.RtlGroupBox();
            this.uxTotalTime = new System.Windows.Forms.Label();
            this.uxTotalUpdates = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label4 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label3 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label2 = new System.Windows.Forms.Label();
            this.uxActionPanel = new Obnevio.UI.RtlPanel();
            this.uxCurrentProgress = new System.Windows.Forms.ProgressBar();
            this.uxTotalProgress = new System.Windows.Forms.ProgressBar();
            this.uxCurrentItemUpdating = new System.Windows.Forms.Label();
            this.uxWorkItemsRemaining = new System.Windows.Forms.Label();
            this.uxOutputView = new Obnevio.BatchProcessor.UI.OutputView2();
            this.groupBox1.SuspendLayout();
            this.uxActionPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxCancel
            // 
            componentResources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            this.uxCancel.Click += new System.EventHandler(this.HandleCancelClicked);
            // 
            // uxHelp
            // 
            componentResources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            this.uxHelp.Click += new System.EventHandler(this.HandleHelpClicked);
            // 
            // uxSaveLog
            // 
            componentResources.ApplyResources(this.uxSaveLog, "uxSaveLog");
            this.uxSaveLog.Name = "uxSaveLog";
            this.uxSaveLog.UseVisualStyleBackColor = true;
            this.uxSaveLog.Click += new System.EventHandler(this.HandleSaveLog_Clicked);
            // 
            // groupBox1
            // 
            componentResources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.uxTotalTime);
            this.groupBox1.Controls.Add(this.uxTotalUpdates);
            this.groupBox1.Controls.Add(label4);
            this.groupBox1.Controls.Add(label3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.RightToLeftLayout = false;
            this.groupBox1.TabStop = false;
            // 
            // uxTotalTime
            // 
            this.uxTotalTime.AutoEllipsis = true;
            componentResources.ApplyResources(this.uxTotalTime, "uxTotalTime");
            this.uxTotalTime.Name = "uxTotalTime";
            // 
            // uxTotalUpdates
            // 
            this.uxTotalUpdates.AutoEllipsis = true;
            componentResources.ApplyResources(this.uxTotalUpdates, "uxTotalUpdates");
            this.uxTotalUpdates.Name = "uxTotalUpdates";
            // 
            // label4
            // 
            label4.AutoEllipsis = true;
            componentResources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // label3
            // 
            label3.AutoEllipsis = true;
            componentResources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // label1
            // 
            componentResources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // label2
            // 
            componentResources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // uxActionPanel
            // 
            componentResources.ApplyResources(this.uxActionPanel, "uxActionPanel");
            this.uxActionPanel.Controls.Add(this.groupBox1);
            this.uxActionPanel.Controls.Add(this.uxCurrentProgress);
            this.uxActionPanel.Controls.Add(this.uxTotalProgress);
            this.uxActionPanel.Controls.Add(this.uxCurrentItemUpdating);
            this.uxActionPanel.Controls.Add(this.uxWorkItemsRemaining);
            this.uxActionPanel.Controls.Add(label2);
            this.uxActionPanel.Name = "uxActionPanel";
            this.uxActionPanel.RightToLeftLayout = false;
            // 
            // uxCurrentProgress
            // 
            componentResources.ApplyResources(this.uxCurrentProgress, "uxCurrentProgress");
            this.uxCurrentProgress.Name = "uxCurrentProgress";
            // 
            // uxTotalProgress
            // 
            componentResources.ApplyResources(this.uxTotalProgress, "uxTotalProgress");
            this.uxTotalProgress.Maximum = 0;
            this.uxTotalProgress.Name = "uxTotalProgress";
            // 
            // uxCurrentItemUpdating
            // 
            componentResources.ApplyResources(this.uxCurrentItemUpdating, "uxCurrentItemUpdating");
            this.uxCurrentItemUpdating.Name = "uxCurrentItemUpdating";
            // 
            // uxWorkItemsRemaining
            // 
            componentResources.ApplyResources(this.uxWorkItemsRemaining, "uxWorkItemsRemaining");
            this.uxWorkItemsRemaining.Name = "uxWorkItemsRemaining";
            // 
            // uxOutputView
            // 
            this.uxOutputView.AllowCustomizeErrors = true;
            this.uxOutputView.AllowCustomizeFont = true;
            this.uxOutputView.AllowCustomizeMessages = true;
            this.uxOutputView.AllowCustomizeProcessingSummaries = false;
            this.uxOutputView.AllowCustomizeProcessNames = false;
            this.uxOutputView.AllowCustomizeTokens = true;
            this.uxOutputView.AllowCustomizeWarnings = true;
            componentResources.ApplyResources(this.uxOutputView, "uxOutputView");
            this.uxOutputView.AutoAddNewLineBetweenMessages = true;
            this.uxOutputView.AutoSave = false;
            this.uxOutputView.AutoSaveFrequency = 300000;
            this.uxOutputView.AutoSavePath = null;
            this.uxOutputView.AutoShowEnabled = true;
            this.uxOutputView.BackColor = System.Drawing.SystemColors.Window;
            this.uxOutputView.DetectUrls = false;
            this.uxOutputView.ErrorColor = System.Drawing.Color.FromArgb(((int)(((byte)(225)))), ((int)(((byte)(0)))), ((int)(((byte)(40)))));
            this.uxOutputView.ForeColor = System.Drawing.SystemColors.WindowText;
            this.uxOutputView.HighlightProcessNames = false;
            this.uxOutputView.HighlightTokens = false;
            this.uxOutputView.InformationColor = System.Drawing.Color.Black;
            this.uxOutputView.Name = "uxOutputView";
            this.uxOutputView.ProcessingSummaryColor = System.Drawing.Color.DarkBlue;
            this.uxOutputView.ProcessNameColor = System.Drawing.Color.DarkGreen;
            this.uxOutputView.ReadOnly = true;
            this.uxOutputView.Title = "uxOutputView";
            this.uxOutputView.TokenColor = System.Drawing.Color.Gray;
            this.uxOutputView.UseColors = true;
            this.uxOutputView.WarningColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(100)))), ((int)(((byte)(0)))));
            this.uxOutputView.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.HandleOutputView_LinkClicked);
            // 
            // UpdaterForm
            // 
            componentResources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxOutputView);
            this.Controls.Add(this.uxSaveLog);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxActionPanel);
            this.Controls.Add(label1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdaterForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UpdaterForm_FormClosing);
            this.groupBox1.ResumeLayout(false);
            this.uxActionPanel.ResumeLayout(false);
            this.uxActionPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Obnevio.UI.RtlPanel uxActionPanel;
        private System.Windows.Forms.Button uxCancel;
        private System.Windows.Forms.Button uxHelp;
        private System.Windows.Forms.Button uxSaveLog;
        private System.Windows.Forms.Label uxWorkItemsRemaining;
        private System.Windows.Forms.ProgressBar uxTotalProgress;
        private System.Windows.Forms.Label uxCurrentItemUpdating;
        private System.Windows.Forms.ProgressBar uxCurrentProgress;
        private Obnevio.BatchProcessor.UI.OutputView2 uxOutputView;
        private System.Windows.Forms.Label uxTotalUpdates;
        private System.Windows.Forms.Label uxTotalTime;
        private Obnevio.UI.RtlGroupBox groupBox1;
    }
}
