/*
 * Options page for emailing the updater log, which shows the fields of a settings object in
 * checkboxes and token text boxes. OnBeforeShow loads the shared settings field into the controls,
 * creating a new object if none was assigned. OnApplyChanges copies the controls back into that
 * same object. Every control change marks the page dirty, and toggling the email checkbox also
 * recomputes which controls are enabled. That depends on admin mode, the current session's display
 * mode and whether the application config file names an SMTP sender and host.
 */
using Obnevio.ComponentModel;
using Obnevio.UI;
using System;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.QuickFields.MetadataUpdater.Options
{
    /// <summary>
    /// Log option group.
    /// </summary>
    [SROptionGroup("OptionGroup_Updater", "UpdateOptionsIcon")]
    [OptionGroupPriority((OptionPriorityAttribute.OptionPriority)1000)]
    [OptionPriority((OptionPriorityAttribute.OptionPriority)100)]
    [DesignerVisible(false)]
    public class EmailUpdateOptions : OptionsPageBase
    {
        /// <summary>
        /// Object the page edits in place. The caller reads applied values through this same
        /// reference, so it must assign Settings before the page is shown to edit an existing
        /// object.
        /// </summary>
        MetadataUpdater.EmailLogSettings settings;
        private IContainer components;
        private CheckBox uxEmailUpdateLog;
        private CheckBox uxOnlyIfConflicts;
        private CheckBox uxOnlyIfItemsWereAddedOrDeleted;
        private Label label1;
        private LfTextBox uxToList;
        private Label label2;
        private LfTextBox uxCCList;
        private CheckBox uxOnlyIfUnattended;
        private Label label4;
        private Label label3;
        private TokenTextBox uxSubject;
        private TokenTextBox uxBody;
        private GroupBox groupBox1;

        /// <summary>
        /// Create a instance of EmailUpdateOptions
        /// </summary>
        public EmailUpdateOptions()
        {
            this.InitializeComponent();
            // The icon is requested at 16 by 16 and only its bitmap is kept, because the using
            // block disposes the icon right after ToBitmap.
            using (Icon icon = new Icon(Resources.UpdateEmailOptionsIcon, 16, 16))
            {
                this.Image = icon.ToBitmap();
            }
        }

        /// <summary>
        /// Gets or sets the mail settings
        /// </summary>
        public virtual MetadataUpdater.EmailLogSettings Settings { get { return this.settings; } set { this.settings = value; } }

        /// <summary>
        /// True when there is no current session or the session is in the metadata updater admin
        /// mode. It is virtual so a derived page can decide otherwise; UpdateUIState uses it to
        /// allow the email checkbox at all.
        /// </summary>
        protected virtual bool IsAdminMode
        {
            get
            {
                return QFManager.CurrentSession == null || QFManager.CurrentSession.DisplayMode == SessionDisplayMode.AdminToolMetadataUpdaterMode;
            }
        }

        /// <inheritdoc />
        protected override void OnBeforeShow()
        {
            if (this.settings == null)
            {
                // The saved settings, the ones the add-ins read (not the unsaved Options copy).
                this.settings = new MetadataUpdater.EmailLogSettings();
            }

            // Values go into the controls before the base call. Setting Checked or Text here can
            // raise the change handlers, which mark the page dirty.
            this.LoadValueIntoUI(this.settings);
            base.OnBeforeShow();
        }

        // Applies changes to the email log settings object
        // when the Apply or OK buttons are clicked
        /// <summary>
        /// Applies option page changes.
        /// </summary>
        /// <remarks>
        /// With the exception of a call to the base method, any changes made from this method should
        /// be UI independent as this method is called semi-regularly by the UI to force values into
        /// the collection before validation.
        /// </remarks>
        protected override void OnApplyChanges()
        {
            // Needs a non-null settings field, which OnBeforeShow or the Settings setter provides.
            this.SetValueFromUI(this.settings);
            base.OnApplyChanges();
        }

        /// <summary>
        /// Copies all eight values, including those of disabled controls, so a disabled option
        /// keeps the value that was loaded into it.
        /// </summary>
        private void SetValueFromUI(MetadataUpdater.EmailLogSettings settings)
        {
            settings.EmailUpdateLog = this.uxEmailUpdateLog.Checked;
            settings.OnlyIfConflict = this.uxOnlyIfConflicts.Checked;
            settings.OnlyIfAddedOrRemoved = this.uxOnlyIfItemsWereAddedOrDeleted.Checked;
            settings.OnlyIfUnattended = this.uxOnlyIfUnattended.Checked;
            settings.ToList = this.uxToList.Text;
            settings.CCList = this.uxCCList.Text;
            settings.EmailSubject = this.uxSubject.Text;
            settings.EmailBody = this.uxBody.Text;
        }

        // Load email log settings into the UI
        // from the EmailLogSettings object
        private void LoadValueIntoUI(MetadataUpdater.EmailLogSettings settings)
        {
            // Every control is loaded, also when emailing is off, so the next apply writes back
            // what the settings hold.
            this.uxEmailUpdateLog.Checked = settings.EmailUpdateLog;
            this.uxOnlyIfConflicts.Checked = settings.OnlyIfConflict;
            this.uxOnlyIfItemsWereAddedOrDeleted.Checked = settings.OnlyIfAddedOrRemoved;
            this.uxOnlyIfUnattended.Checked = settings.OnlyIfUnattended;
            this.uxToList.Text = settings.ToList;
            this.uxCCList.Text = settings.CCList;
            this.uxSubject.Text = settings.EmailSubject;
            this.uxBody.Text = settings.EmailBody;
            // Called directly because the email checkbox handler, which also refreshes enabling,
            // runs only when Checked actually changes.
            UpdateUIState();
        }

        private void UpdateUIState()
        {
            bool emailServerConfigured = DetermineEmailServerConfigured();

            bool isAdminMode = this.IsAdminMode;
            // The dependent controls need the email checkbox ticked, as well as admin mode and a
            // configured server. For example, admin mode with a server but the box unticked leaves
            // the checkbox usable and everything under it greyed out.
            bool isEnabled = this.uxEmailUpdateLog.Checked && isAdminMode && emailServerConfigured;
            this.uxEmailUpdateLog.Enabled = isAdminMode && emailServerConfigured;
            this.uxOnlyIfConflicts.Enabled = isEnabled;
            this.uxOnlyIfItemsWereAddedOrDeleted.Enabled = isEnabled;
            // The unattended option stays disabled in every case, though its value is still loaded
            // and saved.
            this.uxOnlyIfUnattended.Enabled = false;
            this.uxSubject.Enabled = isEnabled;
            this.uxToList.Enabled = isEnabled;
            this.uxCCList.Enabled = isEnabled;
            this.uxSubject.Enabled = isEnabled;
            this.uxBody.Enabled = isEnabled;
            // With no session, or a display mode of None, the page's own Enabled state is left as
            // it is. Otherwise the whole page is usable only in the metadata updater admin mode.
            if (QFManager.CurrentSession != null && QFManager.CurrentSession.DisplayMode != SessionDisplayMode.None)
            {
                this.Enabled = QFManager.CurrentSession.DisplayMode == SessionDisplayMode.AdminToolMetadataUpdaterMode;
            }
        }

        /// <summary>
        /// Track whether or not an email server has been configured.
        /// </summary>
        private bool DetermineEmailServerConfigured()
        {
            // Look for the email server configuration that may be provided within the application configuration file
            // and track whether or not it has been provided.
            System.Configuration.Configuration exeConfiguration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // The application's config file is reread on every call. A missing or differently
            // typed system.net group ends in false.
            System.Net.Configuration.NetSectionGroup netSectionGroup = exeConfiguration.GetSectionGroup("system.net") as System.Net.Configuration.NetSectionGroup;
            if (netSectionGroup != null)
            {
                System.Net.Configuration.MailSettingsSectionGroup mailSettings = netSectionGroup.MailSettings;
                if (mailSettings != null)
                {
                    if (mailSettings.Smtp != null)
                    {
                        // Both a sender address and a network host are required, so a config with
                        // From set but an empty Host still returns false.
                        if (string.IsNullOrEmpty(mailSettings.Smtp.From))
                        {
                            return false;
                        }
                        else if (string.IsNullOrEmpty(mailSettings.Smtp.Network.Host))
                        {
                            return false;
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        private void HandleOnlyIfUnattended_CheckedChanged(object sender, EventArgs e)
        {
            SetDirty();
        }

        #region email updater event
        private void HandleOnlyIfConflicts_CheckedChanged(object sender, EventArgs e)
        {
            SetDirty();
        }

        private void HandleOnlyIfItemsWereAddedOrDeleted_CheckedChanged(object sender, EventArgs e)
        {
            SetDirty();
        }

        /// <summary>
        /// This is the only handler that also recomputes enabling, because the other controls
        /// depend on this checkbox.
        /// </summary>
        private void HandleEmailUpdateLog_CheckedChanged(object sender, EventArgs e)
        {
            SetDirty();
            UpdateUIState();
        }

        private void HandleBody_TextChanged(object sender, EventArgs e)
        {
            SetDirty();
        }

        private void HandleCCList_TextChanged(object sender, EventArgs e)
        {
            SetDirty();
        }

        private void HandleSubject_TextChanged(object sender, EventArgs e)
        {
            SetDirty();
        }

        private void HandleToList_TextChanged(object sender, EventArgs e)
        {
            SetDirty();
        }
        #endregion email updater event

        /// <summary>
        /// Releases the resources used by the page.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer components are released only on an explicit dispose; the base call runs
            // in both cases.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls with their localized resources and wires every change handler, so
        /// the later assignments in LoadValueIntoUI reach those handlers. Subject and body each get
        /// their own TokenResolver with ConvertStringNewLinesToSpaces set, and only the body
        /// accepts Return. Layout stays suspended until all controls are in the group box.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(EmailUpdateOptions));
            TokenResolver subjectTokenResolver = new TokenResolver();
            TokenResolver bodyTokenResolver = new TokenResolver();
            this.uxEmailUpdateLog = new CheckBox();
            this.uxOnlyIfConflicts = new CheckBox();
            this.uxOnlyIfItemsWereAddedOrDeleted = new CheckBox();
            this.label1 = new Label();
            this.uxToList = new LfTextBox();
            this.label2 = new Label();
            this.uxCCList = new LfTextBox();
            this.uxOnlyIfUnattended = new CheckBox();
            this.label4 = new Label();
            this.label3 = new Label();
            this.uxSubject = new TokenTextBox();
            this.uxBody = new TokenTextBox();
            this.groupBox1 = new GroupBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxEmailUpdateLog
            // 
            resources.ApplyResources(this.uxEmailUpdateLog, "uxEmailUpdateLog");
            this.uxEmailUpdateLog.Name = "uxEmailUpdateLog";
            this.uxEmailUpdateLog.UseVisualStyleBackColor = true;
            this.uxEmailUpdateLog.CheckedChanged += new EventHandler(this.HandleEmailUpdateLog_CheckedChanged);
            // 
            // uxOnlyIfConflicts
            // 
            resources.ApplyResources(this.uxOnlyIfConflicts, "uxOnlyIfConflicts");
            this.uxOnlyIfConflicts.Name = "uxOnlyIfConflicts";
            this.uxOnlyIfConflicts.UseVisualStyleBackColor = true;
            this.uxOnlyIfConflicts.CheckedChanged += new EventHandler(this.HandleOnlyIfConflicts_CheckedChanged);
            // 
            // uxOnlyIfItemsWereAddedOrDeleted
            // 
            resources.ApplyResources(this.uxOnlyIfItemsWereAddedOrDeleted, "uxOnlyIfItemsWereAddedOrDeleted");
            this.uxOnlyIfItemsWereAddedOrDeleted.Name = "uxOnlyIfItemsWereAddedOrDeleted";
            this.uxOnlyIfItemsWereAddedOrDeleted.UseVisualStyleBackColor = true;
            this.uxOnlyIfItemsWereAddedOrDeleted.CheckedChanged += new EventHandler(this.HandleOnlyIfItemsWereAddedOrDeleted_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // uxToList
            // 
            resources.ApplyResources(this.uxToList, "uxToList");
            this.uxToList.Name = "uxToList";
            this.uxToList.UseInternalContextMenu = true;
            this.uxToList.TextChanged += new EventHandler(this.HandleToList_TextChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // uxCCList
            // 
            resources.ApplyResources(this.uxCCList, "uxCCList");
            this.uxCCList.Name = "uxCCList";
            this.uxCCList.UseInternalContextMenu = true;
            this.uxCCList.TextChanged += new EventHandler(this.HandleCCList_TextChanged);
            // 
            // uxOnlyIfUnattended
            // 
            resources.ApplyResources(this.uxOnlyIfUnattended, "uxOnlyIfUnattended");
            this.uxOnlyIfUnattended.Name = "uxOnlyIfUnattended";
            this.uxOnlyIfUnattended.UseVisualStyleBackColor = true;
            this.uxOnlyIfUnattended.CheckedChanged += new EventHandler(this.HandleOnlyIfUnattended_CheckedChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // uxSubject
            // 
            this.uxSubject.AllowDrop = true;
            resources.ApplyResources(this.uxSubject, "uxSubject");
            this.uxSubject.CaptionText = null;
            this.uxSubject.DisableFeatures = false;
            this.uxSubject.FieldValue = "";
            this.uxSubject.Name = "uxSubject";
            this.uxSubject.SupportsTokenEditor = true;
            subjectTokenResolver.ConvertStringNewLinesToSpaces = true;
            this.uxSubject.TokenResolver = subjectTokenResolver;
            this.uxSubject.UseInternalContextMenu = true;
            this.uxSubject.WarningTokenColor = Color.FromArgb(255, 100, 0);
            this.uxSubject.TextChanged += new EventHandler(this.HandleSubject_TextChanged);
            // 
            // uxBody
            // 
            this.uxBody.AcceptsReturn = true;
            this.uxBody.AllowDrop = true;
            resources.ApplyResources(this.uxBody, "uxBody");
            this.uxBody.CaptionText = null;
            this.uxBody.DisableFeatures = false;
            this.uxBody.FieldValue = "";
            this.uxBody.Name = "uxBody";
            this.uxBody.SupportsTokenEditor = true;
            bodyTokenResolver.ConvertStringNewLinesToSpaces = true;
            this.uxBody.TokenResolver = bodyTokenResolver;
            this.uxBody.UseInternalContextMenu = true;
            this.uxBody.WarningTokenColor = Color.FromArgb(255, 100, 0);
            this.uxBody.TextChanged += new EventHandler(this.HandleBody_TextChanged);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.uxBody);
            this.groupBox1.Controls.Add(this.uxEmailUpdateLog);
            this.groupBox1.Controls.Add(this.uxSubject);
            this.groupBox1.Controls.Add(this.uxOnlyIfConflicts);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.uxOnlyIfItemsWereAddedOrDeleted);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.uxOnlyIfUnattended);
            this.groupBox1.Controls.Add(this.uxToList);
            this.groupBox1.Controls.Add(this.uxCCList);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // EmailUpdateOptions
            // 
            this.Controls.Add(this.groupBox1);
            this.Name = "EmailUpdateOptions";
            resources.ApplyResources(this, "$this");
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
