/*
 * Resolves a conflict over a connection profile by letting the user edit its repository details in
 * a CompactRepositoryInfo control. On load, the profile taken from ConflictItem is loaded into the
 * control and Resolve is turned off. Resolve turns back on only after the control reports it has
 * been validated and found valid. On resolve, the profile is handed back to the control through
 * SetConnectionProfile before the base resolution runs.
 */
using System;
using System.ComponentModel;
using Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.UI;
using Obnevio.Project;
using Obnevio.QuickFields.MetadataUpdater.Properties;
using Obnevio.QuickFields.MetadataUpdater.UI;
using Obnevio.QuickFields.Runtime;

namespace Obnevio.QuickFields.MetadataUpdater.Conflicts
{
    internal class ConnectionProfileConflict : ConflictUIBase
    {
        public ConnectionProfileConflict()
        {
            InitializeComponent();
            // When the control asks which profile type to validate against, this handler always
            // answers SessionConnectionProfile.
            this.uxRepoInfo.RequestValidationProfileType += new CancelEventHandler<Type>(this.HandleValidationProfileTypeRequested);
        }

        /// <summary>
        /// Null when ConflictItem is not a ConnectionProfile.
        /// </summary>
        protected ConnectionProfile Profile => this.ConflictItem as ConnectionProfile;

        protected override void OnLoad(EventArgs e)
        {
            this.LoadProfile(this.Profile);
            this.uxRepoInfo.SelectFirst();
            base.OnLoad(e);
        }

        protected override void OnResolved()
        {
            this.uxRepoInfo.SetConnectionProfile(this.Profile);
            base.OnResolved();
        }
        private void LoadProfile(ConnectionProfile connectionProfile)
        {
            this.uxRepoInfo.LoadFromProfile(connectionProfile, false);
            // Resolve stays off until HandleProfileValidated sees a profile that is both validated
            // and valid.
            this.ResolveEnabled = false;
        }

        private void HandleProfileValidated(object sender, EventArgs e)
        {
            bool wasValid = this.ResolveEnabled;
            this.ResolveEnabled = this.uxRepoInfo.HasBeenValidated && this.uxRepoInfo.IsValid;
            // Focus jumps to Resolve only when Resolve goes from off to on, so repeated validation
            // events do not keep pulling focus away from the user.
            if (this.ResolveEnabled && !wasValid)
                FocusResolveButton();
        }

        private void HandleValidationProfileTypeRequested(object sender, CancelEventArgs<Type> e)
        {
            // Setting e.Value replaces whatever type the control would otherwise validate with.
            e.Value = typeof(SessionConnectionProfile);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) { components.Dispose(); }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectionProfileConflict));
            this.uxRepoInfo = new Obnevio.BatchProcessor.UI.CompactRepositoryInfo();
            this.SuspendLayout();
            // 
            // uxRepoInfo
            // 
            this.uxRepoInfo.ApplicationName = "Quick Fields";
            resources.ApplyResources(this.uxRepoInfo, "uxRepoInfo");
            this.uxRepoInfo.MinimumSize = new System.Drawing.Size(165, 225);
            this.uxRepoInfo.Name = "uxRepoInfo";
            this.uxRepoInfo.ReadOnly = false;
            this.uxRepoInfo.HasBeenValidatedChanged += new System.EventHandler(this.HandleProfileValidated);
            // 
            // ConnectionProfileConflict
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ConflictMessage = "The server for repository \'{0}\' could not be found.";
            this.Controls.Add(this.uxRepoInfo);
            this.Name = "ConnectionProfileConflict";
            this.Controls.SetChildIndex(this.uxRepoInfo, 0);
            this.ResumeLayout(false);
        }

        private CompactRepositoryInfo uxRepoInfo;

        #endregion
    }
}
