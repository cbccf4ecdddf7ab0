using Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.ComponentModel;
using Obnevio.Project;
using Obnevio.UI;
using System;
using System.Threading;
using System.Windows.Forms;

namespace Obnevio.QuickFields.MetadataUpdater.UI
{
    /// <summary>
    /// Represents a view that shows Metadata Updater's progress
    /// </summary>
    [HelpTopic(Keyword = "Updating a Session")]
    public partial class UpdaterForm : Form
    {
        #region Members

        private delegate void CreateConflictUIInvokeCallback(ConflictResolveRequest request, UpdateContext context);
        private delegate void SetCancelVisibleCallback(bool isVisible);
        private delegate void UpdateItemProgressCallback(string message, int progress);
        private delegate void UpdateItemsProgressCallback(int currentProgress, int totalProgress);

        int totalUpdates;
        DateTime? timeStarted;
        int workItemsRemaining = -1;
        ConflictUIBase currentConflict;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor. This constructor sets the messages in individual categories.
        /// </summary>
        public UpdaterForm()
        {
            InitializeComponent();

            // Overrides the designer setting so callers control line breaks in messages. URL
            // detection is enabled here for the LinkClicked handler.
            uxOutputView.AutoAddNewLineBetweenMessages = false;
            this.SetupOutputViewMessages();
            uxOutputView.DetectUrls = true;

            // Set up help provider
            this.CancelButton = uxCancel;
            LfHelpProvider.RegisterControl(this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether to enable or disable the cancel button
        /// </summary>
        public bool AllowCancel
        {
            get { return uxCancel.Visible; }
            set { this.SetCancelButtonVisible(value); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Tells the form that an update related logic has been run, so it can
        /// keep an accurate count of how many updates ran.
        /// </summary>
        public void NotifyUpdateRan()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new VoidDelegate(this.NotifyUpdateRan));
                return;
            }

            totalUpdates++;
            uxTotalUpdates.Text = totalUpdates.ToString();
            // The first notice only records a start time when none is set. Elapsed time is shown
            // from the second call on.
            if (timeStarted == null)
            {
                timeStarted = DateTime.Now;
            }
            else
            {
                TimeSpan timeElasped = DateTime.Now - timeStarted.Value;
                uxTotalTime.Text = timeElasped.ToString();
            }
        }

        /// <summary>
        /// Writes an information message to the UI
        /// </summary>
        /// <param name="message">The message string</param>
        public virtual void WriteMessage(string message)
        {
            this.uxOutputView.AddMessage(new OutputMessage(message, OutputMessageType.Information));
        }

        /// <summary>
        /// Writes an output message <see cref="OutputMessage"/> to the output view <see cref="OutputView2"/>
        /// </summary>
        /// <param name="message"></param>
        public virtual void WriteMessage(OutputMessage message)
        {
            this.uxOutputView.AddMessage(message);
        }

        /// <summary>
        /// Sets the item to update progress on the UI
        /// </summary>
        /// <param name="currentCount"></param>
        /// <param name="totalCount"></param>
        public void SetItemToUpdateProgress(int currentCount, int totalCount)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new UpdateItemsProgressCallback(this.SetItemToUpdateProgress), new object[] { currentCount, totalCount });
                }
                else
                {
                    // Maximum is set before Value, because Value has to lie within the bar's
                    // range. For example, 3 of 10 shows 7 remaining.
                    this.uxTotalProgress.Maximum = totalCount;
                    this.uxTotalProgress.Value = currentCount;
                    this.workItemsRemaining = totalCount - currentCount;
                    this.uxWorkItemsRemaining.Text = this.workItemsRemaining.ToString();
                }
            }
            catch (ObjectDisposedException) { }
        }

        /// <summary>
        /// Sets the item progress on the UI
        /// </summary>
        /// <param name="message"></param>
        /// <param name="progress"></param>
        public void SetItemProgress(string message, int progress)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new UpdateItemProgressCallback(this.SetItemProgress), new object[] { message, progress });
                }
                else
                {
                    if (message != null)
                    {
                        this.uxCurrentItemUpdating.Text = message;
                    }

                    // Values outside the bar's range are ignored rather than letting the bar
                    // throw. A null message keeps the current text.
                    if (progress >= 0 && progress <= this.uxCurrentProgress.Maximum && progress >= this.uxCurrentProgress.Minimum)
                    {
                        this.uxCurrentProgress.Value = progress;
                    }
                }
            }
            catch (ObjectDisposedException) { }
        }

        /// <summary>
        /// Changes the cancel button to a close button
        /// </summary>
        public void ChangeCancelToClose()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new VoidDelegate(this.ChangeCancelToClose));
                return;
            }

            // The OK result marks the run as finished. SetCancelButtonVisible and the closing
            // checks test for a Cancel result, so after this change the button can no longer be
            // hidden.
            this.uxCancel.Text = Resources.Close;
            this.uxCancel.DialogResult = DialogResult.OK;
            this.uxCancel.Visible = true;
        }

        /// <summary>
        /// Changes the close button to a cancel button
        /// </summary>
        public void ChangeCloseToCancel()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new VoidDelegate(this.ChangeCloseToCancel));
                return;
            }

            this.uxCancel.Text = Resources.Cancel;
            this.uxCancel.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Writes a log message on the view
        /// </summary>
        /// <param name="message">The message content</param>
        /// <param name="messageType">The type of log message</param>
        public void WriteLogMessage(string message, UpdateMessageType messageType)
        {
            OutputMessage customMessage = new OutputMessage(message, this.GetOutputMessageType(messageType));
            this.uxOutputView.AddMessage(customMessage);
        }

        /// <summary>
        /// Resets the time on the view to be a new start time.
        /// </summary>
        public void ResetTime()
        {
            timeStarted = DateTime.Now;
        }

        /// <summary>
        /// Resolves any conflicts. This method will return when the conflict is resolved.
        /// </summary>
        /// <param name="request">The request information for the conflict resolver.</param>
        /// <param name="context">Update Context</param>
        /// <param name="conflictItem">The item that is conflicted that will be
        /// be passed into the conflict resolver <see cref="IConflictUI.ConflictItem" />.</param>
        /// <returns>The resolved conflict result <see cref="IConflictUI.ConflictResult" />.</returns>
        public ConflictResult ResolveConflict(ConflictResolveRequest request, UpdateContext context, ref object conflictItem)
        {
            // Marshals to the UI thread so the conflict control is created there; currentConflict
            // must be set before its ConflictItem and handler are assigned below.
            this.CreateConflictUI(request, context);

            int waitingPeriod = 50;
            bool resolved = false;

            // The handler sets the captured flag that ends the wait loop below, and takes the
            // panel off the form. It must be attached before the panel is shown, or an early
            // resolution would be missed.
            EventHandler conflictResolvedCallback = (e, h) =>
            {
                resolved = true;
                RemoveConflictUI();
            };

            currentConflict.ConflictItem = conflictItem;
            currentConflict.ConflictResolved += conflictResolvedCallback;

            this.ShowConflictUI();

            // Blocks the caller until the conflict panel raises ConflictResolved or the form gets
            // a DialogResult, such as from a cancel or close. On a UI thread DoEvents keeps the
            // form responsive while waiting; on a background thread the loop polls every 50 ms
            // while the UI thread handles the clicks.
            while (!resolved && this.DialogResult == DialogResult.None)
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    // sleep when we're running on a background thread and
                    // do not have a native message loop to pump messages.
                    Thread.Sleep(waitingPeriod);
                }
                else
                {
                    Application.DoEvents();
                }
            }

            // Reads the result and the possibly replaced item from the panel before dropping the
            // reference, since conflictItem is passed by ref so the resolver can hand back a
            // different object.
            ConflictResult result = currentConflict.ConflictResult;
            conflictItem = currentConflict.ConflictItem;
            currentConflict = null;
            return result;
        }

        /// <summary>
        ///  Forces the completion of a process.
        /// </summary>
        internal void CloseDialog()
        {
            // ensure the right result is returned
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        #endregion

        #region Overrides

        protected override void OnLoad(EventArgs e)
        {
            timeStarted = DateTime.Now;        // reset start time
            base.OnLoad(e);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // True only while the button still acts as Cancel but is hidden and the user closes
            // the window. Closing is then refused while work items remain; at zero it ends as OK.
            bool closingByXoutsideOfCancelButton = !uxCancel.Visible && (uxCancel.DialogResult == DialogResult.Cancel) && e.CloseReason == CloseReason.UserClosing;
            if (closingByXoutsideOfCancelButton)
            {
                // workItemsRemaining starts at -1, so before any progress report this never blocks
                // closing.
                e.Cancel = workItemsRemaining > 0;
                if (!e.Cancel)
                {
                    DialogResult = DialogResult.OK;
                }
                else if (e.Cancel && BPManager.Instance.OpeningSession)
                {
                    //User has opened new session, but wants to cancel the current one in process so the new session can be shown.
                    DialogResult = DialogResult.Cancel;
                    e.Cancel = false;
                }
            }

            base.OnFormClosing(e);
        }

        #endregion

        #region Event Handlers

        private void HandleSaveLog_Clicked(object sender, EventArgs e)
        {
            // The file name uses tick counts so each save gets a new name, relative to the working
            // directory.
            string outputFileName = $"{DateTime.Now.Ticks}.txt";
            uxOutputView.SaveToText(outputFileName);
        }

        private void SetupOutputViewMessages()
        {
            var theme = new UpdateLogSettings();
            uxOutputView.Theme = theme;
            this.uxOutputView.SetCustomizeColorMessage(OutputMessageType.Information, Resources.CustomizeMessage);
            this.uxOutputView.SetCustomizeColorMessage(OutputMessageType.Modified, Resources.CustomizeModified);
            this.uxOutputView.SetCustomizeColorMessage(OutputMessageType.Conflict, Resources.CustomizeConflict);
            this.uxOutputView.SetCustomizeColorMessage(OutputMessageType.Added, Resources.CustomizeAdded);
            this.uxOutputView.SetCustomizeColorMessage(OutputMessageType.Removed, Resources.CustomizeDeleted);
            this.uxOutputView.ResetCustomizeColorMenu();
        }

        private void CreateConflictUI(ConflictResolveRequest request, UpdateContext context)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new CreateConflictUIInvokeCallback(this.CreateConflictUI), new object[] { request, context });
            }
            else
            {
                currentConflict = request.CreateConflictInterface(context);
            }
        }

        private void ShowConflictUI()
        {
            if (currentConflict != null)
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new VoidDelegate(this.ShowConflictUI));
                    return;
                }

                this.SuspendLayout();
                // The conflict panel takes the position, size and anchor of the progress panel and
                // is brought to the front over it, with layout suspended until all changes are
                // made.
                currentConflict.Size = uxActionPanel.Size;
                currentConflict.Location = uxActionPanel.Location;
                currentConflict.Anchor = uxActionPanel.Anchor;
                currentConflict.Visible = true;
                currentConflict.TabIndex = uxActionPanel.TabIndex;
                this.Controls.Add(currentConflict);
                this.AllowCancel = true;
                currentConflict.BringToFront();
                groupBox1.Visible = false;
                this.ResumeLayout(true);
            }
        }

        private void RemoveConflictUI()
        {
            if (currentConflict != null)
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new VoidDelegate(this.RemoveConflictUI));
                    return;
                }

                groupBox1.Visible = true;
                // The panel is removed but not disposed here.
                this.Controls.Remove(currentConflict);
            }
        }

        #endregion

        #region UI Callbacks

        private void HandleOutputView_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(e.LinkText);
            }
            catch (Exception ex)
            {
                BaseProject.ShowErrorMessage((ex), true);
                BPManager.ShowErrorBox(ex.Message);
            }
        }

        private void HandleHelpClicked(object sender, EventArgs e)
        {
            LfHelpProvider.ShowHelp(this);
        }

        private void HandleCancelClicked(object sender, EventArgs e)
        {
            // A click on the hidden button, such as through the Escape key acting as CancelButton,
            // must not close the form with a Cancel result.
            if (!uxCancel.Visible)
            {
                this.DialogResult = DialogResult.None;
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Removed and Delete share one colour, and Update is logged as plain information.
        /// </summary>
        private OutputMessageType GetOutputMessageType(UpdateMessageType messageType)
        {
            switch (messageType)
            {
                case UpdateMessageType.Added:
                    return OutputMessageType.Added;
                case UpdateMessageType.Removed:
                case UpdateMessageType.Delete:
                    return OutputMessageType.Removed;
                case UpdateMessageType.Update:
                    return OutputMessageType.Information;
                case UpdateMessageType.Modify:
                    return OutputMessageType.Modified;
                case UpdateMessageType.Conflict:
                    return OutputMessageType.Conflict;
                case UpdateMessageType.Message:
                default:
                    return OutputMessageType.Information;
            };
        }

        private void SetCancelButtonVisible(bool value)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new SetCancelVisibleCallback(this.SetCancelButtonVisible), new object[] { value });
                return;
            }

            // We only don't want to show cancel when done. Show close instead of cancel.
            if (uxCancel.DialogResult == DialogResult.Cancel)
            {
                this.uxCancel.Visible = value;
            }
        }

        /// <summary>
        /// Wired as a FormClosing handler from the designer, so it runs as well as the
        /// OnFormClosing override. Refuses user closes while the cancel button is hidden and
        /// work items remain, unless a new session is opening.
        /// </summary>
        private void UpdaterForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing && !this.AllowCancel && workItemsRemaining > 0 && !BPManager.Instance.OpeningSession)
            {
                e.Cancel = true;
            }
        }

        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            // Unregisters the help provider that the constructor registered, so the form is
            // released from it.
            LfHelpProvider.UnregisterControl(this);
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

    }
}
