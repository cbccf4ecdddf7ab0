/*
 * A WinForms user control that shows one conflict as an icon, a message and Resolve/Skip buttons,
 * then reports the user's choice. Clicking a button records ConflictResult, runs the virtual
 * OnSkipped or OnResolved hook for subclasses, and then raises ConflictResolved. Callers fill in
 * Provider, UpdateContext, ConflictItem and the property bag themselves, and SetButtons decides
 * whether Skip is shown.
 */
using Obnevio.Collections;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.QuickFields.MetadataUpdater.UI
{
    public class ConflictUIBase : UserControl
    {
        private PictureBox uxConflictIcon;
        private Label uxConflictLabel;
        private IServiceProvider provider;

        private UpdateContext updateContext;
        private PropertyBag conflictProperties;
        private ConflictResult conflictResult;
        private Label label2;
        private Button uxSkip;
        private Button uxResolve;
        private Label label1;

        private object conflictItem;

        private IContainer components;

        public ConflictUIBase()
        {
            this.InitializeComponent();
            // The resource image is cloned because the ConflictImage setter disposes whatever
            // image it replaces, so the control should own its copy.
            this.ConflictImage = (Image)Resources.alert.Clone();
        }

        public event EventHandler ConflictResolved;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object ConflictItem
        {
            get => this.conflictItem;
            set => this.conflictItem = value;
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IServiceProvider Provider
        {
            get => this.provider;
            set => this.provider = value;
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual UpdateContext UpdateContext
        {
            get => this.updateContext;
            set => this.updateContext = value;
        }

        [Category("Appearance")]
        public Image ConflictImage
        {
            get => this.uxConflictIcon.Image;
            set
            {
                // The outgoing image is disposed, so the control takes ownership of every image
                // assigned to it, and callers must not reuse an image after replacing it.
                if (this.uxConflictIcon.Image != null)
                {
                    this.uxConflictIcon.Image.Dispose();
                }
                this.uxConflictIcon.Image = value;
            }
        }

        [Category("Appearance")]
        public virtual string ConflictMessage
        {
            get => this.uxConflictLabel.Text;
            set => this.uxConflictLabel.Text = value;
        }

        public ConflictResult ConflictResult
        {
            get => this.conflictResult;
            set => this.conflictResult = value;
        }

        protected PropertyBag ConflictProperties => this.conflictProperties;

        protected bool ResolveEnabled
        {
            get => this.uxResolve.Enabled;
            set => this.uxResolve.Enabled = value;
        }

        protected bool SkipEnabled
        {
            get => this.uxSkip.Enabled;
            set => this.uxSkip.Enabled = value;
        }

        protected internal void SetConflictIcon(Icon conflictIcon)
        {
            // This asks for the 32x32 size of the icon. The bitmap from ToBitmap survives disposal
            // of the temporary Icon and becomes owned by ConflictImage.
            using (Icon icon = new Icon(conflictIcon, 32, 32))
            {
                this.ConflictImage = icon.ToBitmap();
            }
        }

        protected internal void SetButtons(ConflictButtons conflictButtons)
        {
            // Resolve is always shown. Skip is shown only for SkipResolve and hidden for every
            // other value.
            this.uxResolve.Visible = true;
            this.uxSkip.Visible = conflictButtons == ConflictButtons.SkipResolve;
        }

        protected internal void SetPropertyBag(PropertyBag propertyBag)
        {
            this.conflictProperties = propertyBag;
        }

        protected virtual void OnSkipped()
        {
        }

        protected virtual void OnResolved()
        {
        }

        protected void FocusResolveButton()
        {
            this.uxResolve.Focus();
        }

        protected virtual void FireConflictResolved()
        {
            // The event is raised only when something is subscribed and a result other than the
            // zero default has been recorded.
            if (this.ConflictResolved != null && this.conflictResult != 0)
            {
                this.ConflictResolved(this, EventArgs.Empty);
            }
        }

        private void HandleSkip_Click(object sender, EventArgs e)
        {
            // The result is stored before the hook runs, so an override of OnSkipped can read
            // ConflictResult, and FireConflictResolved sees a non-default value.
            this.conflictResult = ConflictResult.Skip;
            this.OnSkipped();
            this.FireConflictResolved();
        }

        private void HandleResolve_Click(object sender, EventArgs e)
        {
            this.conflictResult = ConflictResult.Resolve;
            this.OnResolved();
            this.FireConflictResolved();
        }

        protected override void Dispose(bool disposing)
        {
            // The components field may be null because InitializeComponent never assigns it.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the child controls from localized resources, wires both button handlers and pins
        /// the control to a fixed 490x280 size through equal minimum and maximum sizes.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(ConflictUIBase));
            this.uxConflictIcon = new System.Windows.Forms.PictureBox();
            this.uxConflictLabel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.uxSkip = new System.Windows.Forms.Button();
            this.uxResolve = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.uxConflictIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // uxConflictIcon
            // 
            componentResourceManager.ApplyResources(this.uxConflictIcon, "uxConflictIcon");
            this.uxConflictIcon.Name = "uxConflictIcon";
            this.uxConflictIcon.TabStop = false;
            // 
            // uxConflictLabel
            // 
            componentResourceManager.ApplyResources(this.uxConflictLabel, "uxConflictLabel");
            this.uxConflictLabel.Name = "uxConflictLabel";
            // 
            // label2
            // 
            this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            componentResourceManager.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // uxSkip
            // 
            componentResourceManager.ApplyResources(this.uxSkip, "uxSkip");
            this.uxSkip.Name = "uxSkip";
            this.uxSkip.UseVisualStyleBackColor = true;
            this.uxSkip.Click += new System.EventHandler(this.HandleSkip_Click);
            // 
            // uxResolve
            // 
            componentResourceManager.ApplyResources(this.uxResolve, "uxResolve");
            this.uxResolve.Name = "uxResolve";
            this.uxResolve.UseVisualStyleBackColor = true;
            this.uxResolve.Click += new System.EventHandler(this.HandleResolve_Click);
            // 
            // label1
            // 
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            componentResourceManager.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // ConflictUIBase
            // 
            componentResourceManager.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.uxResolve);
            this.Controls.Add(this.uxSkip);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.uxConflictLabel);
            this.Controls.Add(this.uxConflictIcon);
            this.MaximumSize = new System.Drawing.Size(490, 280);
            this.MinimumSize = new System.Drawing.Size(490, 280);
            this.Name = "ConflictUIBase";
            ((System.ComponentModel.ISupportInitialize)(this.uxConflictIcon)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
