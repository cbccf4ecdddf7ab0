using Obnevio.Collections;
using Obnevio.ComponentModel;
using Obnevio.Project;
using System;
using System.Collections.Generic;

namespace Obnevio.QuickFields.MetadataUpdater
{
    /// <summary>
    /// Contains values and methods which are used in facilitating metadata migration from
    /// one schema to another
    /// </summary>
    public sealed class UpdateContext : PropertyBag, IServiceProvider
    {
        #region Fields

        private Dictionary<string, Queue<ActionBase>> actions = new Dictionary<string, Queue<ActionBase>>();
        
        private UpdaterBase currentUpdater = null;
        private object contextItem = null;
        private object currentUpdateItem = null;
        /// <summary>
        /// Starts at Pass1 but reads ActionsPass during actions and the last pass that ran
        /// afterwards. It is not reset between iterations.
        /// </summary>
        private UpdatePass currentUpdatePass = UpdatePass.Pass1;
        private ServiceContainer container = null;
        private bool isCancelled = false;
        private Dictionary<UpdatePass, Queue<Pair<UpdaterBase, object>>> updateDictionary = null;
        private bool isMigrationUpdate = false;
        private List<string> trackedProperties = null;
        private bool trackProperties = false;
        /// <summary>
        /// False only while an in-place run is active.
        /// </summary>
        private bool canRunUpdatesInPlace = true;
        private bool canBeCancelled = true;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateContext"/> class
        /// </summary>
        /// <param name="provider">The service that will be resolved for this <see cref="UpdateContext"/> object</param>
        public UpdateContext(IServiceProvider provider)
        {
            // Services added to this container are resolved first. Requests it cannot satisfy go
            // to the given provider.
            this.container = new ServiceContainer(provider);

            // One queue for each pass that can be queued into. The action pass uses the separate
            // actions map instead.
            this.updateDictionary = new Dictionary<UpdatePass, Queue<Pair<UpdaterBase, object>>>();
            this.updateDictionary[UpdatePass.IterativeUpdate] = new Queue<Pair<UpdaterBase, object>>();
            this.updateDictionary[UpdatePass.Pass1] = new Queue<Pair<UpdaterBase, object>>();
            this.updateDictionary[UpdatePass.Pass2] = new Queue<Pair<UpdaterBase, object>>();
            this.updateDictionary[UpdatePass.Pass3] = new Queue<Pair<UpdaterBase, object>>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateContext"/> class
        /// </summary>
        /// <param name="provider">The service that will be resolved for this <see cref="UpdateContext"/> object</param>
        /// <param name="contextItem">The item to update</param>
        public UpdateContext(IServiceProvider provider, object contextItem)
            : this(provider)
        {
            this.contextItem = contextItem;
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when a metadata conflict occurs and
        /// needs to be resolved when metadata is being migrated.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Handle this event to be made aware of metadata conflicts.
        /// </para>
        /// </remarks>
        /// <event cref="EventHandler{ConflictArgs}"/>
        public event EventHandler<ConflictArgs> Conflict;

        /// <summary>
        /// Raised when the <see cref="UpdateContext"/> is
        /// finished updating
        /// </summary>
        /// <event cref="EventHandler"/>
        public event EventHandler UpdateFinished;

        /// <summary>
        /// Raised when a status event needs to be fired
        /// </summary>
        public event EventHandler<UpdateStatusEventArgs> StatusEvent;

        /// <summary>
        /// UpdaterBase objects use this event to 
        /// try to determine what items the current
        /// <see cref="ActionBase"/> needs to update.
        /// </summary>
        /// <example>
        /// <para>This example demonstrates how to hook into the <see cref="ActionItemsRequested"/> event
        /// and return a list of strings.
        /// </para>
        /// <para>
        /// This example is self contained, however the remarks area also contains another source code example for a DocumentUpdater class.
        /// </para>
        /// <code language="c#">
        /// <![CDATA[
        /// UpdateContext context; // Provided elsewhere in code
        /// public DocumentUpdater() : ActionBase()
        /// {
        ///     context.ActionItemsRequested += new System.EventHandler<UpdateContext.GetActionItemArgs>(context_ActionItemsRequested);
        /// }
        /// 
        /// private void context_ActionItemsRequested(object sender, UpdateContext.GetActionItemArgs e)
        /// {
        ///     if (e.ItemKey == "Documents")
        ///     {
        ///         List<string> myStrings = new List<string>();
        ///         myStrings.Add("My String 01");
        ///         myStrings.Add("My String 02");
        ///         myStrings.Add("My String 03");
        ///         myStrings.Add("My String 04");
        ///         myStrings.Add("My String 05");
        ///         e.Value = myStrings;
        ///     }
        /// }
        /// 
        /// ]]>
        /// </code>
        /// </example>
        /// <remarks>
        /// <para>The example below demonstrates a properly formed and implemented <see cref="ActionBase"/> class.</para>
        /// <code language="c#">
        /// <![CDATA[
        /// using System;
        /// using System.Collections.Generic;
        /// using System.Text;
        /// 
        /// /// <summary>
        /// /// Implements actions for Documents
        /// /// </summary>
        /// public class DocumentUpdater : ActionBase
        /// {
        ///     #region Fields
        ///     private string basicGuid = "1FAEFB96-634B-4DB8-87DD-27133529E8B5";
        ///     #endregion
        /// 
        ///     #region Constructors
        ///     /// <summary>
        ///     /// Initializes a new instance of the <see cref="DocumentUpdater"/> class
        ///     /// </summary>
        ///     public DocumentUpdater() : ActionBase()
        ///     {
        ///         // This is the ActionItemsRequested handler.  Use this to tell the updater which items this action works on.
        ///         this.Context.ActionItemsRequested += new EventHandler<UpdateContext.GetActionItemArgs>(Context_ActionItemsRequested);
        ///     }
        ///     #endregion
        /// 
        ///     #region Event Handlers
        ///     private void Context_ActionItemsRequested(object sender, UpdateContext.GetActionItemArgs e)
        ///     {
        ///         if (e.ItemKey == "Documents")
        ///         {
        ///             List<string> myStrings = new List<string>();
        ///             myStrings.Add("My String 01");
        ///             myStrings.Add("My String 02");
        ///             myStrings.Add("My String 03");
        ///             myStrings.Add("My String 04");
        ///             myStrings.Add("My String 05");
        ///             e.Value = myStrings;
        ///         }
        ///     }
        ///     #endregion
        /// 
        ///     #region ActionBase Overrides
        ///     internal override UpdatePass UpdatePass
        ///     {
        ///         get { return UpdatePass.IterativeUpdate; }
        ///     }
        /// 
        ///     /// <summary>
        ///     /// Run the updates for this class
        ///     /// </summary>
        ///     public override void RunUpdate()
        ///     {
        ///         // process items
        ///     }
        ///     #endregion
        /// }
        /// ]]>
        /// </code>
        /// </remarks>
        public event EventHandler<GetActionItemArgs> ActionItemsRequested;

        /// <summary>
        /// Raised whenever an update is run
        /// </summary>
        public event EventHandler UpdateRan;

        internal event EventHandler<LogMessageArgs> LogEvent;

        internal event EventHandler<ItemsToRunArgs> ItemsToRunUpdated;

        /// <summary>
        /// Subscribed only while RunCurrentUpdater is executing an updater.
        /// </summary>
        private event RunUpdateNowCallback RunUpdateNow;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the <see cref="UpdateContext"/>
        /// has been cancelled
        /// </summary>
        public bool IsCancelled
        {
            get { return isCancelled; }
            set { isCancelled = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this 
        /// <see cref="UpdateContext"/> can be cancelled
        /// </summary>
        public bool CanBeCancelled
        {
            get { return canBeCancelled; }
            set { canBeCancelled = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this
        /// <see cref="UpdateContext"/> is running as a metadata migration
        /// </summary>
        public bool IsMigrationUpdate
        {
            get { return isMigrationUpdate; }
            set { isMigrationUpdate = value; }
        }

        /// <summary>
        /// Gets the item of the current update
        /// </summary>
        public object ItemToUpdate
        {
            get { return currentUpdateItem; }
        }

        /// <summary>
        /// Gets the current updater
        /// </summary>
        public UpdaterBase CurrentUpdater
        {
            get { return currentUpdater; }
        }

        /// <summary>
        /// Gets or sets the item to update
        /// </summary>
        public object ContextItem
        {
            get { return contextItem; }
            set { contextItem = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this
        /// <see cref="UpdateContext"/> will track added
        /// objects to the <see cref="PropertyBag"/> until after
        /// the updater is done.
        /// </summary>
        public bool TrackProperties
        {
            get { return trackProperties; }
            set { trackProperties = value; }
        }

        /// <summary>
        /// Gets the current update pass
        /// </summary>
        public UpdatePass CurrentUpdatePass
        {
            get { return currentUpdatePass; }
        }

        /// <summary>
        /// Gets the services container for the update
        /// </summary>
        public ServiceContainer Services
        {
            get { return container; }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="UpdateContext"/> can run an update in place
        /// </summary>
        public bool CanRunUpdateInPlace
        {
            get { return canRunUpdatesInPlace; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Raises a metadata conflict event
        /// </summary>
        /// <param name="request">The request for conflict resolving whether or not to abort the metadata update</param>
        /// <returns>
        /// The result of the conflict
        /// </returns>
        public ConflictResult RaiseConflict(ConflictResolveRequest request)
        {
            // With no subscribers the result is ConflictResult.None and nothing is resolved.
            if (Conflict != null)
            {
                ConflictArgs args = new ConflictArgs(request, this);
                Conflict(this, args);
                return args.Result;
            }
            return ConflictResult.None;
        }

        /// <summary>
        /// Raise a conflict request event
        /// </summary>
        /// <typeparam name="T">The type of conflicting object</typeparam>
        /// <param name="request">The reason for the conflict</param>
        /// <param name="conflictItem">The item that is in conflict</param>
        /// <returns>The new item</returns>
        public ConflictResult RaiseConflict<T>(ConflictResolveRequest request, ref T conflictItem)
        {
            if (Conflict != null)
            {
                ConflictArgs args = new ConflictArgs(request, this, conflictItem);
                Conflict(this, args);
                // A handler may replace the item. The cast throws InvalidCastException if the
                // replacement is not a T.
                conflictItem = (T)args.ConflictItem;
                return args.Result;
            }
            return ConflictResult.None;
        }

        /// <summary>
        /// Writes an action message to the server log
        /// </summary>
        /// <param name="message">The message to log</param>
        /// <param name="actionType">The type of message being logged</param>
        public void WriteUpdateAction(string message, UpdateMessageType actionType)
        {
            WriteLogMessage(message, actionType);
        }

        /// <summary>
        /// Writes an action message to the server log
        /// </summary>
        /// <param name="message">The message to log</param>
        /// <param name="arg0">An argument object to encode into the message for formatting</param>
        /// <param name="actionType">The type of message being logged</param>
        public void WriteUpdateAction(string message, object arg0, UpdateMessageType actionType)
        {
            // message is a composite format string. Literal braces must be doubled or
            // String.Format throws FormatException.
            WriteUpdateAction(String.Format(message, arg0), actionType);
        }

        /// <summary>
        /// Writes an action message to the server log
        /// </summary>
        /// <param name="message">The message to log</param>
        /// <param name="arg0">An argument object to encode into the message for formatting</param>
        /// <param name="arg1">An argument object to encode into the message for formatting</param>
        /// <param name="actionType">The type of message being logged</param>
        public void WriteUpdateAction(string message, object arg0, object arg1, UpdateMessageType actionType)
        {
            WriteUpdateAction(String.Format(message, arg0, arg1), actionType);
        }

        /// <summary>
        /// Writes an action message to the server log
        /// </summary>
        /// <param name="message">The message to log</param>
        /// <param name="arg0">An argument object to encode into the message for formatting</param>
        /// <param name="arg1">An argument object to encode into the message for formatting</param>
        /// <param name="arg2">An argument object to encode into the message for formatting</param>
        /// <param name="actionType">The type of message being logged</param>
        public void WriteUpdateAction(string message, object arg0, object arg1, object arg2, UpdateMessageType actionType)
        {
            WriteUpdateAction(String.Format(message, arg0, arg1, arg2), actionType);
        }

        /// <summary>
        /// Writes a log message to the server log using the LogMessage <see cref="UpdateMessageType"/>
        /// </summary>
        /// <param name="message">The message to log</param>
        public void WriteLogMessage(string message)
        {
            WriteLogMessage(message, UpdateMessageType.Message);
        }

        /// <summary>
        /// Writes a log message to the server log using the LogMessage <see cref="UpdateMessageType"/>
        /// </summary>
        /// <param name="message">The message to log</param>
        /// <param name="args">The required arguments for the message</param>
        public void WriteLogMessage(string message, params object[] args)
        {
            // A call with only a message binds to the single-string overload. This overload is
            // reached with an explicit null or an array; a non-null array, even an empty one,
            // still goes through String.Format.
            if (args != null)
                WriteLogMessage(String.Format(message, args), UpdateMessageType.Message);
            else
                WriteLogMessage(message, UpdateMessageType.Message);
        }

        /// <summary>
        /// Writes a log message to the server log using the Trace <see cref="UpdateMessageType"/>
        /// </summary>
        /// <param name="message">The message to log</param>
        public void WriteTraceMessage(string message)
        {
            WriteLogMessage(message, UpdateMessageType.Trace);
        }

        /// <summary>
        /// Writes a log message to the server log using the Trace <see cref="UpdateMessageType"/>
        /// </summary>
        /// <param name="message">The message to log</param>
        /// <param name="arg0">An argument object to encode into the message for formatting</param>
        public void WriteTraceMessage(string message, object arg0)
        {
            WriteLogMessage(String.Format(message, arg0), UpdateMessageType.Trace);
        }

        /// <summary>
        /// Writes a log message to the server log using the Trace <see cref="UpdateMessageType"/>
        /// </summary>
        /// <param name="message">The message to log</param>
        /// <param name="arg0">An argument object to encode into the message for formatting</param>
        /// <param name="arg1">An argument object to encode into the message for formatting</param>
        public void WriteTraceMessage(string message, object arg0, object arg1)
        {
            WriteLogMessage(String.Format(message, arg0, arg1), UpdateMessageType.Trace);
        }

        /// <summary>
        /// Writes a log message to the server log using the Trace <see cref="UpdateMessageType"/>
        /// </summary>
        /// <param name="message">The message to log</param>
        /// <param name="args">The required arguments for the message</param>
        public void WriteTraceMessage(string message, params object[] args)
        {
            // An empty or null argument list skips String.Format, so a message with literal braces
            // is logged as written.
            if (args != null && args.Length > 0)
                WriteLogMessage(String.Format(message, args), UpdateMessageType.Trace);
            else
                WriteLogMessage(message, UpdateMessageType.Trace);
        }

        /// <summary>
        /// Fires a status event for the <see cref="CurrentUpdater"/> object
        /// </summary>
        /// <param name="message">The message to write to the application status bar</param>
        /// <param name="progress">The progress of the update</param>
        public void FireStatusEvent(string message, int progress)
        {
            // Only raised when someone subscribes, so an unsubscribed context drops status updates
            // silently.
            if (StatusEvent != null)
                StatusEvent(this, new UpdateStatusEventArgs(this, message, progress));
        }

        /// <summary>
        /// Fires a status event for the <see cref="CurrentUpdater"/> object
        /// </summary>
        /// <param name="message">The message to write to the application status bar</param>
        /// <param name="arg0">An argument object to encode into the message for formatting</param>
        /// <param name="progress">The progress of the update</param>
        public void FireStatusEvent(string message, object arg0, int progress)
        {
            FireStatusEvent(string.Format(message, arg0), progress);
        }

        /// <summary>
        /// Fires a status event for the <see cref="CurrentUpdater"/> object
        /// </summary>
        /// <param name="message">The message to write to the application status bar</param>
        /// <param name="arg0">An argument object to encode into the message for formatting</param>
        /// <param name="arg1">An argument object to encode into the message for formatting</param>
        /// <param name="progress">The progress of the update</param>
        public void FireStatusEvent(string message, object arg0, object arg1, int progress)
        {
            FireStatusEvent(string.Format(message, arg0, arg1), progress);
        }

        /// <summary>
        /// Fires a status event for the <see cref="CurrentUpdater"/> object
        /// </summary>
        /// <param name="message">The message to write to the application status bar</param>
        /// <param name="arg0">An argument object to encode into the message for formatting</param>
        /// <param name="arg1">An argument object to encode into the message for formatting</param>
        /// <param name="arg2">An argument object to encode into the message for formatting</param>
        /// <param name="progress">The progress of the update</param>
        public void FireStatusEvent(string message, object arg0, object arg1, object arg2, int progress)
        {
            FireStatusEvent(string.Format(message, arg0, arg1, arg2), progress);
        }

        /// <summary>
        /// Enqueues an updater with the context's update list for
        /// later processing
        /// </summary>
        /// <param name="itemToUpdate">The item to update</param>
        /// <param name="updater">The updater to run the update against</param>
        /// <param name="pass">The time of running the update.</param>
        public void QueueUpdate(object itemToUpdate, UpdaterBase updater, UpdatePass pass)
        {
            // pass must be IterativeUpdate, Pass1, Pass2 or Pass3, the only queues created in the
            // constructor. Any other value, such as ActionsPass, throws KeyNotFoundException, and
            // in that case the updater is not initialized.
            Pair<UpdaterBase, object> update = new Pair<UpdaterBase, object>(updater, itemToUpdate);
            updateDictionary[pass].Enqueue(update);

            // Initialize runs when the update is queued, not when it runs. The updater is bound to
            // this context and item from that point on.
            updater.Initialize(this, itemToUpdate);
        }

        /// <summary>
        /// Queues an action with the context for later processing.
        /// </summary>
        /// <param name="actionKey">The key used to identify this action.  
        /// <remarks>
        /// This is used in the <see cref="ActionItemsRequested"/> method
        /// to help sent the correct item keys to the <see cref="ActionBase"/> object
        /// for updating.</remarks></param>
        /// <param name="action">The action to queue in the list.</param>
        /// <seealso cref="ActionBase"/>
        public void QueueAction(string actionKey, ActionBase action)
        {
            Queue<ActionBase> queue = null;
            // Actions sharing a key form one queue and run in the order they were queued. The key
            // is also what GetActionItems passes to ActionItemsRequested.
            if (!actions.TryGetValue(actionKey, out queue))
            {
                queue = new Queue<ActionBase>();
                actions[actionKey] = queue;
            }
            queue.Enqueue(action);
        }

        /// <summary>
        /// Runs an updater in place
        /// </summary>
        /// <param name="itemToUpdate">An updatable item</param>
        /// <param name="updater">The updater to run the update</param>
        /// <returns>Always false</returns>
        public bool RunUpdateInPlace(object itemToUpdate, UpdaterBase updater)
        {
            // In-place runs happen only while a queued updater is running and no other in-place
            // run is active; otherwise nothing happens. Initialize is called only when the run
            // actually takes place.
            if (RunUpdateNow != null && canRunUpdatesInPlace)
            {
                updater.Initialize(this, itemToUpdate);
                RunUpdateNow(itemToUpdate, updater);
            }

            // The result never reports whether the update ran.
            return false;
        }

        /// <summary>
        /// Runs updates on the objects that were queued to this <see cref="UpdateContext"/>
        /// object and causes all the updaters to process the items that they were targeted against.
        /// </summary>
        /// <returns>True if the update was cancelled, false otherwise</returns>
        public bool RunUpdates()
        {
            // Iterative updates are taken one per loop iteration; after each one, all three passes
            // and the action pass run again. The loop body always runs at least once, so passes
            // and actions still run when the iterative queue starts empty. The loop ends when that
            // queue is empty or the context is cancelled.
            Queue<Pair<UpdaterBase, object>> iterativeUpdates = updateDictionary[UpdatePass.IterativeUpdate];

            do
            {
                Pair<UpdaterBase, object> iterativeUpdate = null;

                // Reset on every iteration. An iterative updater sets this to true from inside
                // RunUpdate to ask that keys added to the property bag after it ran be removed
                // once this iteration's passes and actions finish.
                trackProperties = false;

                // do just the  stuff in the Iterative queue first because they were added during another update
                if (iterativeUpdates.Count > 0)
                {
                    // Only the iterative updater that was dequeued here is disposed at the end of
                    // this iteration. Updaters that run from the numbered passes or as actions are
                    // not disposed here.
                    iterativeUpdate = iterativeUpdates.Dequeue();
                    currentUpdater = iterativeUpdate.First;
                    currentUpdateItem = iterativeUpdate.Second;

                    RunCurrentUpdater();

                    // track properties that get added by the updater we just ran
                    if (trackProperties)
                        TrackNewProperties();
                }

                // Passes always run in the order Pass1, Pass2, Pass3, then actions. Anything an
                // updater queues into a later pass runs in the same iteration. Anything queued
                // into an earlier pass waits for the next iteration, and only if the iterative
                // queue still holds an item.
                RunUpdates(UpdatePass.Pass1);
                RunUpdates(UpdatePass.Pass2);
                RunUpdates(UpdatePass.Pass3);

                RunActions();

                if (iterativeUpdate != null)
                {
                    // Removal of tracked keys happens after Dispose, so the disposing updater can
                    // still read the values it caused to be added.
                    iterativeUpdate.First.Dispose();

                    // remove the properties that were added
                    if (trackProperties)
                        ResetTrackedProperties();
                }
            } while (iterativeUpdates.Count != 0 && !IsCancelled);

            // Raised whether the run finished or was cancelled. The return value tells the two
            // apart.
            OnUpdateFinished();

            return isCancelled;
        }

        #region IServiceProvider Members

        /// <summary>
        /// Gets the service object of the specified type
        /// </summary>
        /// <param name="serviceType">The type of service to retrieve</param>
        /// <returns>A service object of type <paramref name="serviceType"/>.
        /// </returns>
        public object GetService(Type serviceType)
        {
            if (container != null)
                return container.GetService(serviceType);

            return null;
        }

        #endregion

        #endregion

        #region Overrides

        /// <summary>
        /// Called whenever a new item is added to the <see cref="PropertyBag"/> in the <see cref="UpdateContext"/>.
        /// </summary>
        /// <param name="key">Key that was added to the <see cref="PropertyBag"/></param>
        /// <param name="value">Value that was added to the <see cref="PropertyBag"/></param>
        protected override void OnPropertyAdded(string key, object value)
        {
            // track the key if we need to.
            if (trackedProperties != null)
                trackedProperties.Add(key);
        }

        /// <summary>
        /// Raises the <see cref="UpdateFinished"/> event
        /// </summary>
        private void OnUpdateFinished()
        {
            if (UpdateFinished != null)
                UpdateFinished(this, EventArgs.Empty);
        }

        /// <summary>
        /// Writes the log message to the server.
        /// </summary>
        /// <param name="message">The message being sent</param>
        /// <param name="messageType">The type of message being sent</param>
        private void WriteLogMessage(string message, UpdateMessageType messageType)
        {
            // Every log and trace overload ends here. With no LogEvent subscriber, messages are
            // discarded.
            if (LogEvent != null)
                LogEvent(this, new LogMessageArgs(message, messageType));
        }

        #endregion

        #region Private Methods

        private void RunActions()
        {
            int count = 0;

            // get all items count
            int totalCount = 0;
            foreach (string k in actions.Keys)
                totalCount += actions[k].Count;

            currentUpdatePass = UpdatePass.ActionsPass;

            WriteLogMessage("Running action pass");

            // Every action under a key runs against the same item collection, which is requested
            // once per key.
            foreach (string key in actions.Keys)
            {
                if (IsCancelled)
                    break;

                Queue<ActionBase> updateQueue = actions[key];

                // get the items that we're going to update
                ICollection<object> actionItems = GetActionItems(key);

                foreach (ActionBase action in updateQueue)
                {
                    // Action progress is reported before any item runs, so an action with no items
                    // still advances the count.
                    FireUpdateItemsToRun(++count, totalCount);

                    int itemProgress = 0;

                    currentUpdater = action;

                    foreach (object actionItem in actionItems)
                    {
                        try
                        {
                            // Initialize is called again for each item, so the action is rebound
                            // to every item it processes.
                            action.Initialize(this, actionItem);

                            // Percent is item-based. Example: item 3 of 4 gives (int)(3 * 100f /
                            // 4) = 75. The item loop runs only when there are items, so the
                            // division never sees zero.
                            FireStatusEvent("Updating item {0} of {1}", ++itemProgress, actionItems.Count, (int)(itemProgress * 100f / actionItems.Count));

                            currentUpdateItem = actionItem;

                            RunCurrentUpdater();

                            FireUpdateRan();
                        }
                        catch (Exception ex)
                        {
                            BaseProject.ShowErrorMessage(ex, true);
                        }
                    }

                    if (IsCancelled)
                        break;
                }
            }

            // Cleared even after cancellation, so queued actions that were skipped are discarded,
            // not kept for a later run.
            actions.Clear();
        }

        private ICollection<object> GetActionItems(string key)
        {
            // When several handlers are attached, each receives the same args, and the collection
            // left in Value after the last handler is used. Value starts as an empty list.
            if (ActionItemsRequested != null)
            {
                GetActionItemArgs args = new GetActionItemArgs(key);
                ActionItemsRequested(this, args);
                return args.Value;
            }

            // make a default list
            return new List<object>();
        }

        private void RunUpdates(UpdatePass pass)
        {
            currentUpdatePass = pass;

            int count = 0;
            int totalCount = updateDictionary[pass].Count;

            // Resources.UpdatePassFormat gets the numeric value of the pass enum as its only
            // argument.
            WriteLogMessage(string.Format(Resources.UpdatePassFormat, (int)pass));

            // The queue is re-read on every iteration because updaters may enqueue more work into
            // the pass that is running. Cancellation stops the loop but leaves the remaining items
            // queued.
            while (updateDictionary[pass].Count != 0 && !isCancelled)
            {
                try
                {
                    // Raised before the dequeue, so "count" is the 1-based position of the item
                    // about to run.
                    FireUpdateItemsToRun(++count, totalCount);

                    Pair<UpdaterBase, object> update = updateDictionary[pass].Dequeue();

                    // compare how many as items we've started up with.
                    // if they're different then we need to update the total count
                    // so that the status event will report correctly
                    int oldItemCount = updateDictionary[pass].Count;

                    currentUpdater = update.First;
                    currentUpdateItem = update.Second;

                    RunCurrentUpdater();
                    FireUpdateRan();

                    int newItemCount = updateDictionary[pass].Count;

                    if (newItemCount != oldItemCount)
                        totalCount += (newItemCount - oldItemCount);
                }
                catch (Exception ex)
                {
                    BaseProject.ShowErrorMessage(ex, true);
                }
            }

            // An empty pass reports 1 of 1 rather than 0 of 0. Listeners then see the pass as
            // complete and never get a zero total.
            if (count == 0 && totalCount == 0)
            {
                count = 1;
                totalCount = 1;
            }

            FireUpdateItemsToRun(count, totalCount);
        }

        private void RunCurrentUpdater()
        {
            // The in-place handler is attached only while the current updater runs.
            // RunUpdateInPlace therefore does nothing outside RunUpdate. Detaching with a new
            // delegate instance works because delegates compare equal by target and method.
            RunUpdateNow += new RunUpdateNowCallback(UpdateContext_RunUpdateNow);
            try
            {
                this.currentUpdater.RunUpdate();
            }
            finally
            {
                RunUpdateNow -= new RunUpdateNowCallback(UpdateContext_RunUpdateNow);
            }
        }

        private void UpdateContext_RunUpdateNow(object itemToUpdate, UpdaterBase updater)
        {
            if (canRunUpdatesInPlace)
            {
                // Blocks nested in-place runs: an updater started here that calls RunUpdateInPlace
                // is ignored until this one returns.
                canRunUpdatesInPlace = false; // stop any other callers.

                // store off the current updater
                UpdaterBase oldUpdater = currentUpdater;
                object oldItemToUpdate = currentUpdateItem;

                try
                {
                    // The current updater and item are swapped for the nested run and restored in
                    // finally. The outer updater then sees its own context again, even if the
                    // nested run throws.
                    currentUpdateItem = itemToUpdate;
                    currentUpdater = updater;
                    currentUpdater.RunUpdate();
                    FireUpdateRan();
                }
                finally
                {
                    canRunUpdatesInPlace = true; // reset
                    currentUpdateItem = oldItemToUpdate;
                    this.currentUpdater = oldUpdater;
                }
            }
        }

        private void FireUpdateItemsToRun(int currentCount, int totalCount)
        {
            if (ItemsToRunUpdated != null)
            {
                ItemsToRunUpdated(this, new ItemsToRunArgs(currentCount, totalCount));
            }
        }

        private void FireUpdateRan()
        {
            if (UpdateRan != null)
                UpdateRan(this, EventArgs.Empty);
        }

        private void ResetTrackedProperties()
        {
            if (trackedProperties != null)
            {
                foreach (string key in trackedProperties)
                {
                    // Removes every key added while tracking was active. This includes keys that
                    // may have been added by passes and actions, not just by the iterative
                    // updater.
                    this.Remove(key);
                }
            }

            // Clearing the list ends tracking, so later additions stay in the bag.
            trackedProperties = null;
        }

        private void TrackNewProperties()
        {
            trackedProperties = new List<string>();
        }

        #endregion

        #region Event args

        /// <summary>
        /// Event argument for getting action item keys
        /// </summary>
        /// <seealso cref="UpdateContext.ActionItemsRequested"/>
        public class GetActionItemArgs : Obnevio.EventArgs<ICollection<object>>
        {
            #region Fields

            private string itemKey;

            #endregion

            #region Constructors

            /// <summary>
            /// Initializes a new instance of the <see cref="GetActionItemArgs"/> class
            /// </summary>
            /// <param name="key">The action key identifier</param>
            public GetActionItemArgs(string key)
                : base(new List<object>())
            {
                this.itemKey = key;
            }

            #endregion

            #region Properties

            /// <summary>
            /// Gets the action key identifier
            /// </summary>
            public string ItemKey
            {
                get { return this.itemKey; }
            }

            #endregion
        }

        /// <summary>
        /// First is the 1-based position of the current item and Second is the running total, which
        /// may grow during a pass.
        /// </summary>
        internal class ItemsToRunArgs : PairEventArgs<int, int>
        {
            #region Constructors

            public ItemsToRunArgs(int count, int totalCount)
                : base(count, totalCount)
            {
            }

            #endregion

            #region Properties

            public int CurrentItem
            {
                get { return First; }
            }

            public int TotalCount
            {
                get { return Second; }
            }

            #endregion
        }

        /// <summary>
        /// Represents a log message event argument
        /// </summary>
        internal class LogMessageArgs : PairEventArgs<string, UpdateMessageType>
        {
            #region Constructors

            /// <summary>
            /// Initializes a new instance of the <see cref="LogMessageArgs"/> class
            /// </summary>
            /// <param name="message">The message to log</param>
            /// <param name="messageType">The type of message being logged</param>
            public LogMessageArgs(string message, UpdateMessageType messageType)
                : base(message, messageType)
            {
            }

            #endregion

            #region Properties

            /// <summary>
            /// Gets the message to log
            /// </summary>
            public string Message
            {
                get { return First; }
            }

            /// <summary>
            /// Gets the type of message being logged
            /// </summary>
            public UpdateMessageType MessageType
            {
                get { return Second; }
            }

            #endregion
        }

        #endregion

        #region Referenced delegates

        /// <summary>
        /// Signature of the callback used for running an updater immediately, inside the updater
        /// that is running now.
        /// </summary>
        private delegate void RunUpdateNowCallback(object itemToUpdate, UpdaterBase updater);

        #endregion
    }
}
