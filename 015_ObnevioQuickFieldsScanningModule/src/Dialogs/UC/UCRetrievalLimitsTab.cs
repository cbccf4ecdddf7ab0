/*
 * The Universal Capture retrieval limits page is a WinForms control with two check box and number
 * pairs. The internal properties turn the pairs into settings values and back. Every change to
 * either pair goes to HandleValueChanged. It enables each number box only while its check box is
 * ticked and raises ValueChanged for the page's host.
 */
using Obnevio.ComponentModel;
using Obnevio.UI;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.UC
{
    /// <summary>
    /// The retrieval limits page of the Universal Capture settings: how many files are queued at
    /// once, and whether retrieval goes on waiting for new files until a time-out.
    /// </summary>
    [HelpTopic(Keyword = "Configuring Universal Capture Properties")]
    public class UCRetrievalLimitsTab : RtlUserControl, ICustomSelectionFocus, IHelpTopicID
    {
        private CheckBox uxQueueLimitEnabled;
        private NumericUpDown uxQueueLimit;
        private CheckBox uxContinueUntilTimer;
        private NumericUpDown uxTimeOut;
        private Label uxSeconds;

        public event EventHandler ValueChanged;

        public UCRetrievalLimitsTab()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The most files queued at once; 0 means no limit.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal int QueueLimit
        {
            // Unticked gives 0 whatever the box holds; ticked with 250 gives 250.
            get { return this.uxQueueLimitEnabled.Checked ? (int)this.uxQueueLimit.Value : 0; }
            set
            {
                this.uxQueueLimitEnabled.Checked = value > 0;
                // NumericUpDown throws for a value outside its range, hence the clamp: 0 unticks
                // the box and shows 1, and 200000 shows 100000.
                this.uxQueueLimit.Value = Math.Max(this.uxQueueLimit.Minimum, Math.Min(this.uxQueueLimit.Maximum, value));
            }
        }

        /// <summary>
        /// Whether retrieval keeps waiting for new files until ContinueUntilTimeOut passes without one.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal bool ContinueUntilTimer
        {
            get { return this.uxContinueUntilTimer.Checked; }
            set { this.uxContinueUntilTimer.Checked = value; }
        }

        /// <summary>
        /// The time-out in seconds.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal int ContinueUntilTimeOut
        {
            get { return (int)this.uxTimeOut.Value; }
            // Clamped to 1–86400 seconds; the value is kept even while the wait box is unticked.
            set { this.uxTimeOut.Value = Math.Max(this.uxTimeOut.Minimum, Math.Min(this.uxTimeOut.Maximum, value)); }
        }

        public string HelpTopicID
        {
            get { return "UC Retrieval Limits"; }
        }

        /// <summary>
        /// fromBack is not used; focus always goes to the first check box.
        /// </summary>
        public void SetSelectionFocus(bool fromBack)
        {
            this.uxQueueLimitEnabled.Focus();
        }

        private void HandleValueChanged(object sender, EventArgs e)
        {
            this.uxQueueLimit.Enabled = this.uxQueueLimitEnabled.Checked;
            this.uxTimeOut.Enabled = this.uxContinueUntilTimer.Checked;
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The number boxes start disabled to match their unticked check boxes. The handlers are
        /// attached only after every starting Value is set, so building the controls raises no
        /// ValueChanged.
        /// </summary>
        private void InitializeComponent()
        {
            this.uxQueueLimitEnabled = new CheckBox { Text = "Limit the files queued at once to:", AutoSize = true, Left = 3, Top = 6, Name = "uxQueueLimitEnabled", TabIndex = 0 };
            this.uxQueueLimit = new NumericUpDown { Minimum = 1, Maximum = 100000, Value = 100, Width = 80, Left = 24, Top = 30, Enabled = false, Name = "uxQueueLimit", TabIndex = 1 };
            this.uxContinueUntilTimer = new CheckBox { Text = "Keep waiting for new files until none arrives for:", AutoSize = true, Left = 3, Top = 64, Name = "uxContinueUntilTimer", TabIndex = 2 };
            this.uxTimeOut = new NumericUpDown { Minimum = 1, Maximum = 86400, Value = 30, Width = 80, Left = 24, Top = 88, Enabled = false, Name = "uxTimeOut", TabIndex = 3 };
            this.uxSeconds = new Label { Text = "seconds", AutoSize = true, Left = 110, Top = 91, Name = "uxSeconds" };
            this.uxQueueLimitEnabled.CheckedChanged += this.HandleValueChanged;
            this.uxQueueLimit.ValueChanged += this.HandleValueChanged;
            this.uxContinueUntilTimer.CheckedChanged += this.HandleValueChanged;
            this.uxTimeOut.ValueChanged += this.HandleValueChanged;
            this.Controls.AddRange(new Control[] { this.uxQueueLimitEnabled, this.uxQueueLimit, this.uxContinueUntilTimer, this.uxTimeOut, this.uxSeconds });
            this.Name = "UCRetrievalLimitsTab";
            this.Size = new System.Drawing.Size(400, 130);
        }
    }
}
