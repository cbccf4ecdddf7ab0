/*
 * Edits the updater options held in a BaseAddInSettings object: whether an update runs when a
 * session opens, whether the update dialog closes by itself, and whether update logs are written
 * and cleaned. OnBeforeShow copies the settings into the controls, OnApplyChanges copies the
 * controls back into the same object, and both apply and cancel then try to delete log folders
 * that the folder browser created while the page was open. Checkbox handlers mark the page dirty
 * and recompute which controls are enabled; most logging and run options can only be edited in
 * administration mode or when there is no session. Link labels open the log subfolder, delete old
 * *.log files in it, or delete all of them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Obnevio.ComponentModel;
using Obnevio.UI;
using Obnevio.BatchProcessor;

namespace Obnevio.QuickFields.MetadataUpdater.Options
{
    [SROptionGroup("OptionGroup_Updater", "UpdateOptionsIcon")]
    [OptionGroupPriority(OptionPriorityAttribute.OptionPriority.Priority1)]
    [OptionPriority(OptionPriorityAttribute.OptionPriority.Priority8)]
    [HelpTopic("Options - Metadata Updater - General")]
    public class GeneralUpdateOptions : OptionsPageBase
    {
        #region Data Members

        /// <summary>
        /// The object the page reads from and writes into; if it is still null when the page is
        /// shown, a default instance is created so loading, applying and cleanup never see null.
        /// </summary>
        BaseAddInSettings settings;

        // List of created directories that should be removed if the user clicks cancel and if they weren't created at the time the dialog opened.
        List<System.IO.DirectoryInfo> createdDirectories = new List<DirectoryInfo>();

        #endregion

        #region Initialization

        /// <summary>
        /// The icon is loaded at 16x16 and converted to a bitmap; disposing the Icon afterwards is
        /// fine because ToBitmap returns a separate Bitmap.
        /// </summary>
        public GeneralUpdateOptions()
        {
            InitializeComponent();

            using (Icon icon = new Icon(Resources.UpdateGeneralOptionsIcon, 16, 16))
                this.Image = icon.ToBitmap();
        }

        #endregion

        #region Methods (properties)

        /// <summary>
        /// OnApplyChanges writes into this same instance, so whoever assigned it sees the edited
        /// values without reading them back from the page.
        /// </summary>
        public virtual BaseAddInSettings Settings
        {
            get { return settings; }
            set { settings = value; }
        }

        /// <summary>
        /// True when there is no current session or the session is in Administration display mode;
        /// UpdateUIState uses it to gate the run and logging controls.
        /// </summary>
        protected virtual bool IsAdminMode
        {
            get { return QFManager.CurrentSession == null || QFManager.CurrentSession.DisplayMode == SessionDisplayMode.Administration; }
        }

        #endregion

        #region Methods (event handler)

        protected override void OnBeforeShow()
        {
            if (settings == null)
                settings = new BaseAddInSettings();

            // Loading sets Checked values, which raises the CheckedChanged handlers, so those
            // handlers can run while the page is being filled.
            LoadValueIntoUI(settings);
            base.OnBeforeShow();
        }

        protected override void OnApplyChanges()
        {
            // The settings are updated before cleanup, so the comparison in CleanDirectories sees
            // the directory the user just chose.
            SetValueFromUI(settings);
            base.OnApplyChanges();
            CleanDirectories(settings);
        }

        protected override void OnCancelChanges()
        {
            // Cancel leaves the settings untouched, so any folders created by browsing are tried
            // for deletion against the previously saved directory.
            CleanDirectories(settings);
            base.OnCancelChanges();
        }

        #endregion

        #region Methods (virtual)

        /// <summary>
        /// Delete any directories that were created as part of this Snippet.
        /// </summary>
        /// <param name="settings">The settings for the options.</param>
        private void CleanDirectories(BaseAddInSettings settings)
        {
            // Each recorded directory is tried on its own; the list is not cleared here, so a
            // later apply or cancel tries the same entries again.
            foreach (DirectoryInfo deleteable in this.createdDirectories)
            {
                try
                {
                    // DirectoryInfo.Delete() with no argument removes only an empty directory; a
                    // non-empty or missing one throws, and the empty catch lets the loop go on to
                    // the next entry.
                    if (deleteable.FullName != this.settings.Directory)
                        deleteable.Delete();
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Set UI value to the settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        private void SetValueFromUI(BaseAddInSettings settings)
        {
            settings.RunUpdateWhenSessionOpens = this.uxRunWhenOpen.Checked;
            settings.UpdateOnceADay = this.uxStartOfDay.Checked;

            settings.AutoCloseUpdateDialog = this.uxCloseUpdateDialog.Checked;
            settings.KeepDialogOpenIfAddOrRemove = this.uxDontCloseOnAddRemove.Checked;
            settings.KeepDialogOpenIfConflict = this.uxDontCloseOnConflict.Checked;

            settings.LogEvents = this.uxCreateLogFile.Checked;
            settings.Directory = this.uxLogDirectory.Text;

            settings.CleanUpdateLogs = this.uxCleanUpdateLog.Checked;
            // The up-down value is a decimal; the cast is safe for the range the control allows,
            // which starts at 1.
            settings.TimeToLiveInDays = (int)this.uxUpdateLogTimeToLive.Value;
        }

        /// <summary>
        /// Load the UI with values from the settings file.
        /// </summary>
        /// <param name="settings">The settings.</param>
        private void LoadValueIntoUI(BaseAddInSettings settings)
        {
            this.uxRunWhenOpen.Checked = settings.RunUpdateWhenSessionOpens;

            // Start-of-day is loaded only when run-when-open is checked; otherwise the box keeps
            // whatever state it already had. The dialog and log sub-options below follow the same
            // rule.
            if (this.uxRunWhenOpen.Checked)
                this.uxStartOfDay.Checked = settings.UpdateOnceADay;

            this.uxCloseUpdateDialog.Checked = settings.AutoCloseUpdateDialog;

            if (this.uxCloseUpdateDialog.Checked)
            {
                this.uxDontCloseOnConflict.Checked = settings.KeepDialogOpenIfConflict;
                this.uxDontCloseOnAddRemove.Checked = settings.KeepDialogOpenIfAddOrRemove;
            }

            this.uxCreateLogFile.Checked = settings.LogEvents;

            if (this.uxCreateLogFile.Checked)
                this.uxCleanUpdateLog.Checked = settings.CleanUpdateLogs;

            this.uxLogDirectory.Text = settings.Directory;
            // The control's Minimum is 1 and NumericUpDown rejects values below Minimum, so a
            // stored 0 or negative value is shown as 1; for example TimeToLiveInDays = 0 gives
            // Math.Max(1, 0) = 1.
            this.uxUpdateLogTimeToLive.Value = Math.Max(1, settings.TimeToLiveInDays);

            // Runs after every control is filled so the enabled states match the loaded values
            // rather than the defaults.
            UpdateUIState();
        }

        /// <summary>
        /// Update the enabled state of the UI.
        /// </summary>
        private void UpdateUIState()
        {
            bool isAdminMode = IsAdminMode;

            this.uxRunWhenOpen.Enabled = isAdminMode;
            // Start-of-day needs both admin mode and run-when-open; the log options below
            // similarly need admin mode plus their parent checkbox.
            this.uxStartOfDay.Enabled = isAdminMode && this.uxRunWhenOpen.Checked;

            // The two keep-open options depend only on the auto-close checkbox, not on admin mode.
            this.uxDontCloseOnAddRemove.Enabled = this.uxCloseUpdateDialog.Checked;
            this.uxDontCloseOnConflict.Enabled = this.uxCloseUpdateDialog.Checked;

            this.uxCreateLogFile.Enabled = isAdminMode;
            this.uxCleanUpdateLog.Enabled = this.uxCreateLogFile.Checked && isAdminMode;

            this.uxUpdateLogTimeToLive.Enabled = this.uxCleanUpdateLog.Checked && isAdminMode;
            this.uxBrowseLogDirectory.Enabled = this.uxCreateLogFile.Checked && isAdminMode;

            this.uxUpdateLogTimeToLive.Enabled = this.uxCleanUpdateLog.Checked && isAdminMode;
            this.uxCleanLogs.Enabled = this.uxCleanUpdateLog.Checked && isAdminMode;
            this.uxPurgeLogs.Enabled = this.uxCleanUpdateLog.Checked && isAdminMode;
            this.uxViewLogs.Enabled = this.uxCreateLogFile.Checked && isAdminMode;

            // With a session whose display mode is not None, the whole page is enabled only in
            // Administration mode; with no session or mode None, Enabled is left as it is.
            if (QFManager.CurrentSession != null && QFManager.CurrentSession.DisplayMode != SessionDisplayMode.None)
                Enabled = QFManager.CurrentSession.DisplayMode == SessionDisplayMode.Administration;
        }

        #endregion

        #region Methods (UI)

        private void HandleUpdateLogTimeToLive_ValueChanged(object sender, EventArgs e)
        {
            this.SetDirty();
        }

        /// <summary>
        /// Checkboxes that other controls depend on also recompute the enabled states; leaf options
        /// only mark the page dirty.
        /// </summary>
        private void HandleCreateLogFile_CheckedChanged(object sender, EventArgs e)
        {
            this.SetDirty();
            UpdateUIState();
        }

        private void HandleStartOfDay_CheckedChanged(object sender, EventArgs e)
        {
            this.SetDirty();
        }

        private void HandleCloseUpdateDialog_CheckedChanged(object sender, EventArgs e)
        {
            this.SetDirty();
            UpdateUIState();
        }

        private void HandleDontCloseOnConflict_CheckedChanged(object sender, EventArgs e)
        {
            this.SetDirty();
        }

        private void HandleDontCloseOnAddRemove_CheckedChanged(object sender, EventArgs e)
        {
            this.SetDirty();
        }

        private void HandleRunWhenOpen_CheckedChanged(object sender, EventArgs e)
        {
            this.SetDirty();
            UpdateUIState();
        }

        private void HandleCleanUpdateLog_CheckedChanged(object sender, EventArgs e)
        {
            this.SetDirty();
            UpdateUIState();
        }

        private void HandleBrowseLogDirectory_Click(object sender, EventArgs e)
        {
            // SetDirty and UpdateUIState run whether the folder dialog was confirmed or cancelled.
            BrowseForLogDirectory();
            this.SetDirty();
            UpdateUIState();
        }

        private void BrowseForLogDirectory()
        {
            using (FolderBrowserDialog browser = new FolderBrowserDialog())
            {
                browser.ShowNewFolderButton = true;
                browser.Description = Resources.LogFolderBrowse;
                browser.SelectedPath = this.uxLogDirectory.Text;

                if (browser.ShowDialog(this) == DialogResult.OK)
                {
                    try
                    {
                        string value = browser.SelectedPath;
                        // The folder that gets created is the chosen folder combined with
                        // Settings.UniqueDirectory, while the text box and later the settings keep
                        // only the chosen parent folder.
                        string directoryPath = Path.Combine(value, Settings.UniqueDirectory);

                        if (!Directory.Exists(directoryPath))
                            createdDirectories.Add(Directory.CreateDirectory(directoryPath));

                        // The text is updated only after the subfolder exists or was created; on
                        // an IOException it keeps its previous value.
                        uxLogDirectory.Text = value;
                    }
                    catch (IOException ex)
                    {
                        BPManager.ShowErrorBox(ex.Message);
                        Project.BaseProject.ShowErrorMessage(ex, true);
                    }
                }
            }
        }

        private void uxViewLogs_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The logs live in the UniqueDirectory subfolder of the chosen log directory, the same
            // path the clean and purge links use.
            string directoryPath = Path.Combine(this.uxLogDirectory.Text, Settings.UniqueDirectory);

            try
            {
                // Process.Start on a folder path opens it in the shell; a missing folder is thrown
                // as DirectoryNotFoundException so it goes through the same error display as a
                // failed start.
                if (Directory.Exists(directoryPath))
                    Process.Start(directoryPath);
                else
                    throw new DirectoryNotFoundException("Directory not found: " + directoryPath);
            }
            catch (Exception ex)
            {
                BPManager.ShowErrorBox(ex.Message);
                Project.BaseProject.ShowErrorMessage(ex, true);
            }
        }

        private void uxCleanLogs_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            using (MessageBoxPrompt prompt = new MessageBoxPrompt(
                idName: "GeneralUpdateOptions_CleanLogs",
                promptName: Resources.CleanLogFilesPromptName,
                defaultReturnValue: DialogResult.OK,
                allowQuestionToHideAndDisableMessage: true,
                messageBoxIcon: MessageBoxIcon.Question,
                messageBoxButtons: MessageBoxButtons.YesNo,
                messageBoxDefaultButton: MessageBoxDefaultButton.Button1))
            {
                prompt.ButtonsToDisableOnNotShowAgain.Add(MessageBoxDefaultButton.Button2);

                // Read before the prompt so the same number appears in the message and sets the
                // age cutoff.
                int timeToLive = (int)this.uxUpdateLogTimeToLive.Value;

                if (prompt.Show(this, string.Format(Resources.CleanLogFiles, timeToLive), BPManager.Instance.ApplicationName).Result == DialogResult.Yes)
                {
                    DirectoryInfo dir = new DirectoryInfo(Path.Combine(this.uxLogDirectory.Text, Settings.UniqueDirectory));
                    FileInfo[] files;
                    try
                    {
                        // Only *.log files directly in the subfolder are considered; a missing
                        // subfolder shows an error and returns before anything is deleted.
                        files = dir.GetFiles("*.log", SearchOption.TopDirectoryOnly);
                    }
                    catch (DirectoryNotFoundException ex)
                    {
                        BPManager.ShowErrorBox(ex.Message);
                        Project.BaseProject.ShowErrorMessage(ex, true);
                        return;
                    }

                    TimeSpan span = TimeSpan.FromDays(timeToLive);

                    foreach (FileInfo file in files)
                    {
                        // If the log file is older than the time to live
                        if (DateTime.Now - file.LastWriteTime > span)
                        {
                            try
                            {
                                file.Delete();
                            }
                            catch (Exception ex)
                            {
                                // A file that cannot be deleted is reported and the loop continues
                                // with the remaining files.
                                Project.BaseProject.ShowErrorMessage(ex, true);
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as cleaning but with no age check: every top-level *.log file in the log
        /// subfolder is deleted after confirmation.
        /// </summary>
        private void uxPurgeLogs_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            using (MessageBoxPrompt prompt = new MessageBoxPrompt(
                idName: "GeneralUpdateOptions_PurgeLogs",
                promptName: Resources.PurgeLogFilesPromptName,
                defaultReturnValue: DialogResult.OK,
                allowQuestionToHideAndDisableMessage: true,
                messageBoxIcon: MessageBoxIcon.Question,
                messageBoxButtons: MessageBoxButtons.YesNo,
                messageBoxDefaultButton: MessageBoxDefaultButton.Button1))
            {
                prompt.ButtonsToDisableOnNotShowAgain.Add(MessageBoxDefaultButton.Button2);

                if (prompt.Show(this, Resources.PurgeLogFiles, BPManager.Instance.ApplicationName).Result == DialogResult.Yes)
                {
                    DirectoryInfo dir = new DirectoryInfo(Path.Combine(this.uxLogDirectory.Text, Settings.UniqueDirectory));
                    FileInfo[] files;
                    try
                    {
                        files = dir.GetFiles("*.log", SearchOption.TopDirectoryOnly);
                    }
                    catch (DirectoryNotFoundException ex)
                    {
                        BPManager.ShowErrorBox(ex.Message);
                        Project.BaseProject.ShowErrorMessage(ex, true);
                        return;
                    }

                    foreach (FileInfo file in files)
                    {
                        try
                        {
                            file.Delete();
                        }
                        catch (Exception ex)
                        {
                            Project.BaseProject.ShowErrorMessage(ex, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This is the handler wired to the run-when-open checkbox; unchecking it also unchecks
        /// start-of-day, which raises that box's own handler and marks the page dirty.
        /// </summary>
        private void uxRunWhenOpen_CheckedChanged(object sender, EventArgs e)
        {
            if (!uxRunWhenOpen.Checked)
            {
                uxStartOfDay.Checked = false;
            }

            // Enables start-of-day from the run checkbox alone, without the admin check that
            // UpdateUIState applies.
            uxStartOfDay.Enabled = uxRunWhenOpen.Checked;

            this.SetDirty();
        }
        #endregion

        #region Visual Studio Generated Code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls, applies localized layout from resources and wires every handler;
        /// the time-to-live control gets Minimum 1 and Value 1, which LoadValueIntoUI relies on.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GeneralUpdateOptions));
            this.uxRunWhenOpen = new System.Windows.Forms.CheckBox();
            this.uxCloseUpdateDialog = new System.Windows.Forms.CheckBox();
            this.uxDontCloseOnConflict = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.uxPurgeLogs = new System.Windows.Forms.LinkLabel();
            this.uxCleanLogs = new System.Windows.Forms.LinkLabel();
            this.uxViewLogs = new System.Windows.Forms.LinkLabel();
            this.label2 = new System.Windows.Forms.Label();
            this.uxCleanUpdateLog = new System.Windows.Forms.CheckBox();
            this.uxUpdateLogTimeToLive = new Obnevio.UI.LfNumericUpDown();
            this.uxLogDirectory = new Obnevio.UI.LfTextBox();
            this.uxCreateLogFile = new System.Windows.Forms.CheckBox();
            this.uxStartOfDay = new System.Windows.Forms.CheckBox();
            this.uxDontCloseOnAddRemove = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.uxBrowseLogDirectory = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxUpdateLogTimeToLive)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxRunWhenOpen
            // 
            resources.ApplyResources(this.uxRunWhenOpen, "uxRunWhenOpen");
            this.uxRunWhenOpen.Name = "uxRunWhenOpen";
            this.uxRunWhenOpen.UseVisualStyleBackColor = true;
            this.uxRunWhenOpen.CheckedChanged += new System.EventHandler(this.uxRunWhenOpen_CheckedChanged);
            // 
            // uxCloseUpdateDialog
            // 
            resources.ApplyResources(this.uxCloseUpdateDialog, "uxCloseUpdateDialog");
            this.uxCloseUpdateDialog.Name = "uxCloseUpdateDialog";
            this.uxCloseUpdateDialog.UseVisualStyleBackColor = true;
            this.uxCloseUpdateDialog.CheckedChanged += new System.EventHandler(this.HandleCloseUpdateDialog_CheckedChanged);
            // 
            // uxDontCloseOnConflict
            // 
            resources.ApplyResources(this.uxDontCloseOnConflict, "uxDontCloseOnConflict");
            this.uxDontCloseOnConflict.Name = "uxDontCloseOnConflict";
            this.uxDontCloseOnConflict.UseVisualStyleBackColor = true;
            this.uxDontCloseOnConflict.CheckedChanged += new System.EventHandler(this.HandleDontCloseOnConflict_CheckedChanged);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.uxPurgeLogs);
            this.groupBox1.Controls.Add(this.uxCleanLogs);
            this.groupBox1.Controls.Add(this.uxViewLogs);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.uxCleanUpdateLog);
            this.groupBox1.Controls.Add(this.uxUpdateLogTimeToLive);
            this.groupBox1.Controls.Add(this.uxBrowseLogDirectory);
            this.groupBox1.Controls.Add(this.uxLogDirectory);
            this.groupBox1.Controls.Add(this.uxCreateLogFile);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // uxPurgeLogs
            // 
            resources.ApplyResources(this.uxPurgeLogs, "uxPurgeLogs");
            this.uxPurgeLogs.Name = "uxPurgeLogs";
            this.uxPurgeLogs.TabStop = true;
            this.uxPurgeLogs.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.uxPurgeLogs_LinkClicked);
            // 
            // uxCleanLogs
            // 
            resources.ApplyResources(this.uxCleanLogs, "uxCleanLogs");
            this.uxCleanLogs.Name = "uxCleanLogs";
            this.uxCleanLogs.TabStop = true;
            this.uxCleanLogs.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.uxCleanLogs_LinkClicked);
            // 
            // uxViewLogs
            // 
            resources.ApplyResources(this.uxViewLogs, "uxViewLogs");
            this.uxViewLogs.Name = "uxViewLogs";
            this.uxViewLogs.TabStop = true;
            this.uxViewLogs.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.uxViewLogs_LinkClicked);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // uxCleanUpdateLog
            // 
            resources.ApplyResources(this.uxCleanUpdateLog, "uxCleanUpdateLog");
            this.uxCleanUpdateLog.Name = "uxCleanUpdateLog";
            this.uxCleanUpdateLog.UseVisualStyleBackColor = true;
            this.uxCleanUpdateLog.CheckedChanged += new System.EventHandler(this.HandleCleanUpdateLog_CheckedChanged);
            // 
            // uxUpdateLogTimeToLive
            // 
            resources.ApplyResources(this.uxUpdateLogTimeToLive, "uxUpdateLogTimeToLive");
            this.uxUpdateLogTimeToLive.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.uxUpdateLogTimeToLive.Name = "uxUpdateLogTimeToLive";
            this.uxUpdateLogTimeToLive.UseCustomContextMenu = true;
            this.uxUpdateLogTimeToLive.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.uxUpdateLogTimeToLive.ValueChanged += new System.EventHandler(this.HandleUpdateLogTimeToLive_ValueChanged);
            // 
            // uxLogDirectory
            // 
            resources.ApplyResources(this.uxLogDirectory, "uxLogDirectory");
            this.uxLogDirectory.Name = "uxLogDirectory";
            this.uxLogDirectory.ReadOnly = true;
            this.uxLogDirectory.UseInternalContextMenu = true;
            // 
            // uxCreateLogFile
            // 
            resources.ApplyResources(this.uxCreateLogFile, "uxCreateLogFile");
            this.uxCreateLogFile.Name = "uxCreateLogFile";
            this.uxCreateLogFile.UseVisualStyleBackColor = true;
            this.uxCreateLogFile.CheckedChanged += new System.EventHandler(this.HandleCreateLogFile_CheckedChanged);
            // 
            // uxStartOfDay
            // 
            resources.ApplyResources(this.uxStartOfDay, "uxStartOfDay");
            this.uxStartOfDay.Name = "uxStartOfDay";
            this.uxStartOfDay.UseVisualStyleBackColor = true;
            this.uxStartOfDay.CheckedChanged += new System.EventHandler(this.HandleStartOfDay_CheckedChanged);
            // 
            // uxDontCloseOnAddRemove
            // 
            resources.ApplyResources(this.uxDontCloseOnAddRemove, "uxDontCloseOnAddRemove");
            this.uxDontCloseOnAddRemove.Name = "uxDontCloseOnAddRemove";
            this.uxDontCloseOnAddRemove.UseVisualStyleBackColor = true;
            this.uxDontCloseOnAddRemove.CheckedChanged += new System.EventHandler(this.HandleDontCloseOnAddRemove_CheckedChanged);
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.uxCloseUpdateDialog);
            this.groupBox2.Controls.Add(this.uxDontCloseOnAddRemove);
            this.groupBox2.Controls.Add(this.uxRunWhenOpen);
            this.groupBox2.Controls.Add(this.uxStartOfDay);
            this.groupBox2.Controls.Add(this.uxDontCloseOnConflict);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // uxBrowseLogDirectory
            // 
            resources.ApplyResources(this.uxBrowseLogDirectory, "uxBrowseLogDirectory");
            this.uxBrowseLogDirectory.Name = "uxBrowseLogDirectory";
            this.uxBrowseLogDirectory.UseVisualStyleBackColor = true;
            this.uxBrowseLogDirectory.Click += new System.EventHandler(this.HandleBrowseLogDirectory_Click);
            // 
            // GeneralUpdateOptions
            // 
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "GeneralUpdateOptions";
            this.Rank = 1;
            resources.ApplyResources(this, "$this");
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxUpdateLogTimeToLive)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.CheckBox uxRunWhenOpen;

        private System.Windows.Forms.CheckBox uxCloseUpdateDialog;

        private System.Windows.Forms.CheckBox uxDontCloseOnConflict;

        private System.Windows.Forms.GroupBox groupBox1;

        private System.Windows.Forms.CheckBox uxCleanUpdateLog;

        private LfNumericUpDown uxUpdateLogTimeToLive;

        /// <summary>
        /// Read-only, so the log directory can only change through the browse dialog.
        /// </summary>
        private LfTextBox uxLogDirectory;

        private System.Windows.Forms.CheckBox uxCreateLogFile;

        private System.Windows.Forms.Label label2;

        private System.Windows.Forms.CheckBox uxStartOfDay;

        private System.Windows.Forms.CheckBox uxDontCloseOnAddRemove;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.LinkLabel uxViewLogs;
        private System.Windows.Forms.LinkLabel uxCleanLogs;
        private System.Windows.Forms.LinkLabel uxPurgeLogs;

        private System.Windows.Forms.Button uxBrowseLogDirectory;
    }
}
