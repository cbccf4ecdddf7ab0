using System;
using System.Collections.Generic;
using Obnevio.Project;
using Obnevio.QuickFields.MetadataUpdater.UI;
using System.Windows.Forms;
using Obnevio.QuickFields.ComponentModel;
using Obnevio.BatchProcessor;
using Obnevio.QuickFields.Runtime;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using Obnevio.ComponentModel;
using ServiceContainer = Obnevio.ComponentModel.ServiceContainer;

namespace Obnevio.QuickFields.MetadataUpdater
{
    /// <summary>
    /// Represents the base class for a Metadata Updater AddIn project.
    /// </summary>
    public abstract class UpdateAddInBase<T> : IQFAddIn, IInitialize, IDisposable
    {
        #region Member Fields

        private object item;
        private IServiceProvider provider;
        private UpdaterForm updaterDialog;
        private System.Timers.Timer refreshTimer;
        private BaseAddInSettings settings = new BaseAddInSettings();
        private Dictionary<UpdateMessageType, int> messageCountLog = new Dictionary<UpdateMessageType, int>();
        private EmailLogSettings emailLogSettings = new EmailLogSettings();
        #endregion

        #region Abstract/virtual Methods

        /// <summary>
        /// Provide the actions to perform when the actions of a particular item is requested.
        /// </summary>
        /// <param name="sender">The sender of this event.</param>
        /// <param name="e">The event arguments to use for providing actions.</param>
        protected abstract void HandleActionItemsRequested(object sender, UpdateContext.GetActionItemArgs e);

        /// <summary>
        /// When overridden in a base class, executes the update process on the  context.  The <paramref name="context"/> will contain the object that is being updated or checked to see if it should be updated.
        /// </summary>
        /// <param name="context">The context that contains the information about how the update should be run.</param>
        protected abstract void OnExecute(UpdateContext context);

        #endregion

        #region IQFAddIn Members

        /// <summary>
        /// Gets the flags on this add-in.
        /// </summary>
        public AddInFlags Flags
        {
            get { return AddInFlags.None; }
        }

        private AddinExecutionContext executionContext;

        /// <summary>
        /// Gets the <see cref="AddinExecutionContext"/> of the current execution.
        /// </summary>
        protected AddinExecutionContext ExecutionContext
        {
            get { return executionContext; }
        }

        /// <summary>
        /// Invokes the update process
        /// </summary>
        /// <param name="executionContext">The <see cref="AddinExecutionContext"/> containing information about the execution of this update.</param>
        /// <returns>A value indicating if the execution was successful, unsuccessful, or cancelled.</returns>
        public AddInExecutionResult Execute(AddinExecutionContext executionContext)
        {
            this.executionContext = executionContext;
            UpdateContext context = CreateUpdateContext(Provider);

            // A forced update cannot be cancelled from the dialog.
            if (this.executionContext.Properties.ContainsKey("ForceUpdate") && (bool)this.executionContext.Properties["ForceUpdate"])
                context.CanBeCancelled = false;
            context.IsMigrationUpdate = executionContext.HasExecutionSource(AddInExecutionSource.Migration);

            if (OnBeforeExecute(context))
            {
                try
                {
                    // When the dialog is shown, the update runs on a worker thread
                    // while the dialog is displayed.
                    if (ShowUpdaterDialog && updaterDialog != null)
                    {
                        context.StatusEvent += HandleStatusEvent;
                        context.UpdateFinished += HandleUpdateFinished;
                        context.LogEvent += HandleLogEvent;
                        context.ItemsToRunUpdated += HandleItemsToRunUpdated;
                        context.Conflict += HandleConflictReqeust;
                        context.UpdateRan += HandleUpdateRan;
                        context.ActionItemsRequested += HandleActionItemsRequested;
                        // set up the timer, autoreset so that it fires repeatedly

                        this.refreshTimer = new System.Timers.Timer(100);
                        this.refreshTimer.AutoReset = true;
                        this.refreshTimer.Elapsed += HandleRefreshTimerTick;
                        this.refreshTimer.Start();

                        // start the update on a worker thread shortly after the dialog is shown
                        Task.Delay(100).ContinueWith(t =>
                        {
                            // Queued after a 100 ms delay so the dialog is shown before OnExecute
                            // starts raising events against it.
                            ThreadPool.QueueUserWorkItem(OnExecuteHelper, context);
                        });

                        // ShowDialog blocks until the dialog closes; closing with Cancel marks the
                        // context cancelled.
                        context.IsCancelled = (QFManager.BPManager.ShowDialog(updaterDialog, null) == DialogResult.Cancel);
                    }
                    else
                    {
                        // otherwise, just run the code synchronously
                        context.LogEvent += HandleLogEvent;
                        OnExecute(context);
                        // In the synchronous path no dialog events are hooked, so the summary is
                        // written here instead of in HandleUpdateFinished.
                        WriteUpdateSummary();
                    }
                }
              
                finally
                {

                    // Only the status and finished handlers are detached; the others stay on the
                    // context.
                    if (ShowUpdaterDialog)
                    {
                        context.StatusEvent -= HandleStatusEvent;
                        context.UpdateFinished -= HandleUpdateFinished;
                    }
                    OnAfterExecute(context);
                    // The logger is flushed and closed on every run path, even when OnExecute
                    // throws.
                    CloseLogger();
                }
               
            }
            // Returns Success even when skipped or cancelled; cancellation is reported through the
            // "Cancelled" property.
            return AddInExecutionResult.Success;
        }

        /// <summary>
        /// Initializes the add-in with the specific service and item.
        /// </summary>
        /// <param name="provider">The service provider that provides services for this addin.</param>
        /// <param name="value">The QuickFields item to execute on.</param>
        public void Initialize(IServiceProvider provider, object value)
        {
            this.item = value;
            this.provider = provider;
            OnInitialize();
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposes the objects created in this updater.
        /// </summary>
        public void Dispose()
        {
            // Subclass cleanup runs before the timer, dialog and log writer are disposed.
            this.Dispose(true);
            if (refreshTimer != null)
            {
                refreshTimer.Dispose();
                refreshTimer = null;
            }
            if (updaterDialog != null)
            {
                updaterDialog.Dispose();
                updaterDialog = null;
            }
            if (logWriter != null)
            {
                logWriter.Dispose();
                logWriter = null;
            }
        }

        #endregion

        #region Protected Methods/Properties
        /// <summary>
        /// Gets the current item being updated.
        /// </summary>
        protected virtual T Item
        {
            get { return (T)this.RawItem; }
        }

        /// <summary>
        /// Gets the raw item being updated.
        /// </summary>
        protected object RawItem
        {
            get { return item; }
        }

        /// <summary>
        /// Gets the service provider for the application.
        /// </summary>
        protected virtual IServiceProvider Provider
        {
            get { return provider; }
        }

        /// <summary>
        /// Gets if the updater dialog should be shown.
        /// </summary>
        protected virtual bool ShowUpdaterDialog
        {
            get { return !BPManager.Application.IsSilent; }
        }

        /// <summary>
        /// Gets if the dialog should be automatically closed when the process is finished.
        /// </summary>
        protected virtual bool AutoCloseUpdateDialog
        {
            get { return settings.AutoCloseUpdateDialog; }
        }

        /// <summary>
        /// Gets the <see cref="LogWriter"/> the updater log is written to.  It is created on first use.
        /// </summary>
        protected virtual LogWriter Logger
        {
            get
            {
                if (logWriter == null)
                {
                    logWriter = CreateLogWriter();
                    // Initialization reads logWriter, so it must be assigned before
                    // InitializeLogWriter runs.
                    InitializeLogWriter();
                }
                return logWriter;
            }
        }

        /// <summary>
        /// Gets if the update messages are written to the log.
        /// </summary>
        protected virtual bool IsLogging
        {
            // The log is written when either file logging or e-mailing is on, since the e-mail
            // attaches the log file.
            get { return settings.LogEvents || emailLogSettings.EmailUpdateLog; }
        }

        /// <summary>
        /// Writes a message to the updater log.
        /// </summary>
        /// <param name="message">The message to write.</param>
        internal virtual void WriteLogMessage(string message)
        {
            WriteMessage(message);
            if (updaterDialog != null)
                updaterDialog.WriteLogMessage(message, UpdateMessageType.Message);
        }

        /// <summary>
        /// Writes a message to the updater log.
        /// </summary>
        /// <param name="message">The message to write.</param>
        /// <param name="formatArgs">Additional formatting args.</param>
        internal virtual void WriteLogMessage(string message, params object[] formatArgs)
        {
            message = string.Format(message, formatArgs);
            WriteMessage(message);
            if (updaterDialog != null)
                updaterDialog.WriteLogMessage(message, UpdateMessageType.Message);
        }

        /// <summary>
        /// When overridden in a base case handles the <see cref="QuickFields.ComponentModel.UpdateContext.LogEvent"/> the occurs.
        /// </summary>
        /// <param name="sender">The sender of this event.</param>
        /// <param name="e">The event arguments that contains information about the log event, such as the message type and message.</param>
        internal virtual void HandleLogEvent(object sender, UpdateContext.LogMessageArgs e)
        {
            WriteMessage(e.Message);
            // Trace messages go only to the file and are not counted, so they never keep the
            // dialog open.
            if (updaterDialog != null && e.MessageType != UpdateMessageType.Trace)
            {
                UpdateContext context = sender as UpdateContext;
                if (context != null)
                    this.updaterDialog.AllowCancel = context.CanBeCancelled;
                updaterDialog.WriteLogMessage(e.Message, e.MessageType);
                LogMessageCount(e.MessageType);
            }
           
        }

        /// <summary>
        /// When overriden in a base class handles the <see cref="QuickFields.ComponentModel.UpdateContext.ItemsToRunUpdated"/> event that occurs.
        /// </summary>
        /// <param name="sender">The sender of this event.</param>
        /// <param name="e">The event arguments that contains information about how many items there are to run updates on.</param>
        internal virtual void HandleItemsToRunUpdated(object sender, UpdateContext.ItemsToRunArgs e)
        {
            WriteMessage(string.Format("Items to run {0} of {1}", e.CurrentItem, e.TotalCount));
            if (updaterDialog != null)
            {
                UpdateContext context = sender as UpdateContext;
                if (context != null)
                    this.updaterDialog.AllowCancel = context.CanBeCancelled;
                updaterDialog.SetItemToUpdateProgress(e.CurrentItem, e.TotalCount);
            }
            
        }

        /// <summary>
        /// Creates the log writer.
        /// </summary>
        /// <returns>An instance of <see cref="LogWriter"/>.</returns>
        protected virtual LogWriter CreateLogWriter()
        {
            return new LogWriterWithCleanup();
        }

        /// <summary>
        /// Initializes the settings in the log writer.
        /// </summary>
        protected virtual void InitializeLogWriter()
        {
            // A direct cast throws, rather than yielding null, if CreateLogWriter is overridden to
            // return another type.
            LogWriterWithCleanup cleanLogWriter = (LogWriterWithCleanup)logWriter;
            if (cleanLogWriter != null)
            {
                cleanLogWriter.UniquelyNamed = true;
                cleanLogWriter.LogDirectory = settings.Directory;
                // The subdirectory comes from the UniqueDirectory setting, the one the options page uses.
                cleanLogWriter.UniqueDirectory = settings.UniqueDirectory;
                if (settings.CleanUpdateLogs)
                {
                    cleanLogWriter.TimeToLive = settings.TimeToLive;
                }
                else
                    cleanLogWriter.TimeToLive = TimeSpan.MaxValue;
            }
        }

        /// <summary>
        /// Called when the update process is finished.
        /// </summary>
        /// <param name="context">The context that was used during the update.</param>
        protected virtual void OnAfterExecute(UpdateContext context)
        {
            // The timestamp is set whether the update finished, was cancelled or threw.
            settings.SetLastUpdateTime(this.item);
            ExecutionContext.Properties["Cancelled"] = context.IsCancelled;
        }

        /// <summary>
        /// Writes the absolute location of the updater log to the update dialog.
        /// </summary>
        protected virtual void WriteLogLocation()
        {
            if (IsLogging)
            {
                Uri absolutePath = new Uri(this.Logger.Filename);
                WriteLogMessage(string.Empty);
                WriteLogMessage(Resources.LogFileLocatedAt, absolutePath.AbsoluteUri);
                WriteLogMessage(string.Empty);
            }
        }

        /// <summary>
        /// Closes and flushes the <see cref="Logger"/>.
        /// </summary>
        protected void CloseLogger()
        {
            // Touching Logger creates a log writer even when logging is off.
            Logger.Flush();
            Logger.Close();
            OnLoggerClosed();
        }

        /// <summary>
        /// Called after the logger is closed.
        /// </summary>
        protected virtual void OnLoggerClosed()
        {
            ProcessEmail();
        }


        /// <summary>
        /// Creates the <see cref="TokenResolver"/> used when the log is emailed.
        /// </summary>
        /// <returns>A token resolver that can resolve the session id, name, path, host ip's, user name and computer name.</returns>
        protected virtual TokenResolver CreateTokenResolver()
        {
            return new Obnevio.BatchProcessor.ComponentModel.BPTokenResolver(emailLogSettings.CreateTokenMap());
        }

        /// <summary>
        /// Counts the message that has been logged.
        /// </summary>
        /// <param name="type">The type of message to count.</param>
        protected virtual void LogMessageCount(UpdateMessageType type)
        {
            int count = 0;
            // First occurrence of a type starts at 1; counts drive dialog auto-close and e-mail
            // conditions.
            if (!messageCountLog.TryGetValue(type, out count))
                count = 0;
            messageCountLog[type] = count + 1;

        }

        /// <summary>
        /// Called before the update is run.  Resets the message counts and creates the update dialog.
        /// </summary>
        /// <param name="context">The <see cref="UpdateContext"/> used for the update.</param>
        /// <returns>True if the update should be run.</returns>
        protected virtual bool OnBeforeExecute(UpdateContext context)
        {
            if (ShouldExecute(context))
            {
                // Counts are reset per run so earlier conflicts do not affect this run.
                messageCountLog = new Dictionary<UpdateMessageType, int>();
                if (ShowUpdaterDialog)
                    updaterDialog = CreateUpdateDialog(context);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets if the update should be run for the current execution.
        /// </summary>
        /// <param name="context">The <see cref="UpdateContext"/> used for the update.</param>
        /// <returns>True if the update should be run.</returns>
        protected virtual bool ShouldExecute(UpdateContext context)
        {
            // ForceUpdate skips both session-open checks.
            if (executionContext.Properties.ContainsKey("ForceUpdate") && (bool)executionContext.Properties["ForceUpdate"])
                return true;
            if (executionContext.HasExecutionSource(AddInExecutionSource.SessionOpen) && !settings.RunUpdateWhenSessionOpens)
                return false;
            // The once-a-day limit only applies when the run comes from a session open.
            if (settings.UpdateOnceADay && settings.UpdatedToday(item) && executionContext.HasExecutionSource(AddInExecutionSource.SessionOpen))
                return false;
            return true;
        }

        /// <summary>
        /// When overridden in a base class releases the resources used by the updater.
        /// </summary>
        /// <param name="dispose">True if called from <see cref="Dispose()"/>.</param>
        protected virtual void Dispose(bool dispose)
        {
        }

        /// <summary>
        /// Called after the add-in has been initialized.
        /// </summary>
        protected virtual void OnInitialize()
        {
        }

        /// <summary>
        /// Creates the <see cref="UpdateContext"/> used for the update.
        /// </summary>
        /// <param name="provider">The service provider for the update.</param>
        /// <returns>A new <see cref="UpdateContext"/>.</returns>
        protected virtual UpdateContext CreateUpdateContext(IServiceProvider provider)
        {
            return new UpdateContext(provider);
        }

        /// <summary>
        /// Create the dialog to show update progress.
        /// </summary>
        /// <param name="context">The <see cref="UpdateContext"/> used for the update.</param>
        /// <returns>The <see cref="UpdaterForm"/> to display to the user.</returns>
        protected virtual UpdaterForm CreateUpdateDialog(UpdateContext context)
        {
            return new UpdaterForm();
        }

        /// <summary>
        /// When overridden in a base class handles the <see cref="QuickFields.ComponentModel.UpdateContext.StatusEvent"/> that occurs.
        /// </summary>
        /// <param name="sender">The sender of this event.</param>
        /// <param name="e">The event arguments that contains the information about the status event, such as the item being updated
        /// and the update progress.</param>
        protected virtual void HandleStatusEvent(object sender, UpdateStatusEventArgs e)
        {
            // Throws if the status item has no current updater.
            WriteMessage(string.Format("{0} {1}%: {2}", e.Item.CurrentUpdater.Name, e.Progress, e.Message));
            if (updaterDialog != null)
                updaterDialog.SetItemProgress(e.Message, e.Progress);
        }

        protected virtual void WriteMessage(string message)
        {
            if (IsLogging)
            {
                this.Logger.WriteLine(message);
            }
        }

        protected virtual void WriteUpdateSummary()
        {
        }

        #endregion

        #region Private Methods
        private void HandleUpdateFinished(object sender, EventArgs e)
        {
            try
            {
                WriteUpdateSummary();

                // Auto-close is vetoed by the keep-open settings below when conflicts or
                // added/removed properties were logged.
                bool closeNow = AutoCloseUpdateDialog && updaterDialog != null;

                if (closeNow && settings.KeepDialogOpenIfConflict)
                {
                    closeNow &= !messageCountLog.ContainsKey(UpdateMessageType.Conflict);
                }
                if (closeNow && settings.KeepDialogOpenIfAddOrRemove)
                {
                    closeNow &= !messageCountLog.ContainsKey(UpdateMessageType.Added);
                    closeNow &= !messageCountLog.ContainsKey(UpdateMessageType.Removed);
                }

                // if the dialog is to not close, change the cancel button to close and wait for user to close it
                if (updaterDialog != null)
                {
                    // Called before the close decision, so an open dialog offers Close instead of
                    // Cancel.
                    updaterDialog.ChangeCancelToClose();

                    if (closeNow)
                    {
                        if (updaterDialog.InvokeRequired)
                            updaterDialog.Invoke(new VoidDelegate(updaterDialog.CloseDialog));
                        else
                            updaterDialog.BeginInvoke(new VoidDelegate(updaterDialog.CloseDialog));
                    }
                    else
                    {
                        WriteLogLocation();
                        if (IsLogging)
                            Logger.Flush();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void OnExecuteHelper(object state)
        {
            try
            {
                OnExecute((UpdateContext)state);
            }
            catch (Exception ex)
            {
                // On the worker thread an exception would end the process, and the dialog would
                // wait for a finish that never comes: it is logged and the update finished.
                ((UpdateContext)state).WriteLogMessage(ex.Message);
                HandleUpdateFinished(state, EventArgs.Empty);
            }
        }

        private void HandleRefreshTimerTick(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Runs on a timer thread, so the refresh is marshalled to the UI thread.
            if (updaterDialog != null && updaterDialog.Visible)
                updaterDialog.Invoke(new VoidDelegate(updaterDialog.Refresh));
        }

        private void HandleUpdateRan(object sender, EventArgs e)
        {
            UpdateContext context = sender as UpdateContext;
            this.WriteMessage(string.Format("Updater {0} finished", context.CurrentUpdater.Name));
            if (updaterDialog != null)
            {
                updaterDialog.NotifyUpdateRan();
                // Lets the update stop between updaters once the user cancelled the dialog.
                context.IsCancelled = (updaterDialog.DialogResult == DialogResult.Cancel);
            }
               
        }

        private void HandleConflictReqeust(object sender, ConflictArgs e)
        {
            // Without a dialog there is no one to ask, so the conflict stays unresolved.
            if (updaterDialog == null)
            {
                e.Result = ConflictResult.None;
                return;
            }


                try
                {
                    object conflictItem = e.ConflictItem;
                    e.Result = updaterDialog.ResolveConflict(e.Request, e.Context,
                        ref conflictItem);
                        // The UI may replace the conflict item through the ref parameter.
                        e.ConflictItem = conflictItem;
                }
                catch (Exception ex)
                {
                    // Errors from the conflict UI are shown to the user and leave Result
                    // unchanged.
                    Obnevio.Project.BaseProject.ShowErrorMessage(ex, true);
                }
           
        }

        private void ProcessEmail()
        {
            bool sendEmail = false;
            // With no "only if" option set, the log is sent whenever e-mailing is enabled.
            bool onlyIfUnAttendedMet = true;
            if (emailLogSettings.OnlyIfAddedOrRemoved)
            {
                sendEmail |= this.messageCountLog.ContainsKey(UpdateMessageType.Added)
                    || this.messageCountLog.ContainsKey(UpdateMessageType.Removed);
                onlyIfUnAttendedMet = false;
            }
            if (emailLogSettings.OnlyIfConflict)
            {
                sendEmail |= messageCountLog.ContainsKey(UpdateMessageType.Conflict);
                onlyIfUnAttendedMet = false;
            }
            if (emailLogSettings.OnlyIfUnattended)
            {
                // An unattended run is required: alone it is the condition, with the others it
                // must hold as well.
                sendEmail = (sendEmail || onlyIfUnAttendedMet) && BPManager.Application.IsSilent;
                onlyIfUnAttendedMet = false;
            }

            if (emailLogSettings.EmailUpdateLog && (onlyIfUnAttendedMet || sendEmail))
            {
                string logFile = this.Logger.Filename;
                TokenResolver resolver = CreateTokenResolver();
                using (Obnevio.Project.Mail.MailWrapper emailSender = new Obnevio.Project.Mail.MailWrapper(string.Empty,
                    this.emailLogSettings.ToList, this.emailLogSettings.CCList, string.Empty, emailLogSettings.EmailSubject,
                    emailLogSettings.EmailBody, resolver))
                {
                    // When file logging is off the flag passed is true, tied to the log existing
                    // only for the e-mail.
                    emailSender.AddFileToAttachments(logFile, !settings.LogEvents);
                    emailSender.Send();
                }
            }
        }



        #endregion

        private Obnevio.Project.LogWriter logWriter;
    }
}
