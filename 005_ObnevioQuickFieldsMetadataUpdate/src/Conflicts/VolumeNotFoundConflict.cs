/*
 * Provides a conflict panel where the user picks a writable volume from a drop-down. The combo box
 * is filled on demand: first an entry wrapping a new VolumeProperties, then one entry per writable
 * volume from the database service taken from Provider. Any selection enables resolve. On resolve,
 * the chosen volume's COM object moves into ConflictItem and is cleared from its entry. On
 * disposal, DisposeVolumes releases the volumes held by every entry except the selected one.
 */
using Obnevio.Collections;
using Obnevio.UI;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Obnevio.QuickFields.MetadataUpdater.Conflicts
{
    [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "These are windows form controls.")]
    public class VolumeNotFoundConflict : UI.ConflictUIBase
    {
        private System.ComponentModel.IContainer components;
        private Label label3;
        private ComboBoxEx uxVolumeCombo;

        public VolumeNotFoundConflict()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Sets focus to the combo box on load.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            // Resolve stays disabled until HandleIndexChanged sees a selection.
            ResolveEnabled = false;

            uxVolumeCombo.Select();

            base.OnLoad(e);
        }

        protected override void OnResolved()
        {
            // A VolumeProperties selection or no selection leaves ConflictItem unchanged.
            if (uxVolumeCombo.SelectedItem is Display<LFSO110Lib.ILFVolume> vol)
            {
                ConflictItem = vol.Value;
                // Clearing Value hands the COM reference over to ConflictItem.
                vol.Value = null;
            }

            base.OnResolved();
        }
        /// <summary>
        /// Handles the enter key.
        /// </summary>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // When the combo box has focus and resolve is enabled, Enter moves focus to the
            // resolve button and is consumed.
            if (keyData == Keys.Enter && uxVolumeCombo.ContainsFocus && ResolveEnabled)
            {
                FocusResolveButton();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }
        /// <summary>
        /// Releases all volumes in the combo box except for the selected item.
        /// </summary>
        private void DisposeVolumes()
        {
            // The selected index is read once and its entry is skipped; with index 2 selected,
            // entries 0, 1 and 3 onward are released. When nothing is selected the index is -1, so
            // no entry is skipped.
            int index = uxVolumeCombo.SelectedIndex;

            for (int i = 0; i < uxVolumeCombo.Items.Count; i++)
            {
                if (index != i && uxVolumeCombo.Items[i] is Display<LFSO110Lib.ILFVolume> vol)
                {
                    if (Marshal.IsComObject(vol.Value)) Marshal.ReleaseComObject(vol.Value);
                }
            }
        }
        /// <summary>
        /// Sets the resolve.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleIndexChanged(object sender, EventArgs e)
        {
            // Any non-null selection enables resolve, including the VolumeProperties entry.
            ResolveEnabled = uxVolumeCombo.SelectedItem != null;
        }
        /// <summary>
        /// Delay loads the volumes into the combo box.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleDelayLoad(object sender, ComboBoxEx.DelayLoadEventArgs e)
        {
            LFSO110Lib.ILFDatabase db = (LFSO110Lib.ILFDatabase)Provider.GetService(typeof(LFSO110Lib.ILFDatabase));
            // The VolumeProperties entry is added before the volumes, so it sits at index 0 and is
            // the only entry when no database service is found.
            e.Add(new Display<BatchProcessor.ComponentModel.VolumeProperties>(new BatchProcessor.ComponentModel.VolumeProperties()));

            if (db != null)
            {
                // Only writable volumes are listed, and the collection is indexed from 1 through
                // Count inclusive.
                LFSO110Lib.ILFCollection volumes = db.GetWritableVolumes();
                for (int i = 1; i <= volumes.Count; i++)
                {
                    LFSO110Lib.ILFVolume vol = (LFSO110Lib.ILFVolume)volumes[i];
                    Display<LFSO110Lib.ILFVolume> item = new Display<LFSO110Lib.ILFVolume>(vol, vol.Name);
                    e.Add(item);
                }

            }
        }
        /// <summary>
        /// Releases all resources used by this <see cref="VolumeNotFoundConflict"/> instance.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // DisposeVolumes runs on both the disposing and the finalizing path, before
            // base.Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            DisposeVolumes();

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VolumeNotFoundConflict));
            this.label3 = new System.Windows.Forms.Label();
            this.uxVolumeCombo = new ComboBoxEx();
            this.SuspendLayout();
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // uxVolumeCombo
            // 
            this.uxVolumeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxVolumeCombo.FormattingEnabled = true;
            resources.ApplyResources(this.uxVolumeCombo, "uxVolumeCombo");
            this.uxVolumeCombo.IsDataLoaded = false;
            this.uxVolumeCombo.ShouldDelayLoad = true;
            this.uxVolumeCombo.Name = "uxVolumeCombo";
            this.uxVolumeCombo.UserDelayLoadData = null;
            this.uxVolumeCombo.SelectedIndexChanged += new System.EventHandler(this.HandleIndexChanged);
            this.uxVolumeCombo.DelayLoadData += new System.EventHandler<ComboBoxEx.DelayLoadEventArgs>(this.HandleDelayLoad);
            // 
            // VolumeNotFoundConflict
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxVolumeCombo);
            this.Controls.Add(this.label3);
            this.Name = "VolumeNotFoundConflict";
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.uxVolumeCombo, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
