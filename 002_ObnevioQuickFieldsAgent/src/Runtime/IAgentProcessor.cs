namespace Obnevio.QuickFields.Agent.Runtime
{
    using System;

    /// <summary>
    /// Defines a generic QuickFields Agent processor
    /// </summary>
    public interface IAgentProcessor
    {
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IAgentProcessor" /> should move to the shutdown state.
        /// </summary>
        /// <value>
        ///   <c>true</c> if pending destruction; otherwise, <c>false</c>.
        /// </value>
        bool PendingDestruction { get; set; }

        /// <summary>
        /// Gets the current status of this processor.
        /// </summary>
        ProcessorStatus Status { get; }

        /// <summary>
        /// Gets the current processor instance.
        /// </summary>
        /// <value>
        /// The instance that this processor is processing.
        /// </value>
        ScheduleInstance CurrentInstance { get; }

        /// <summary>
        /// Gets the last processor instance.
        /// </summary>
        /// <value>
        /// The last processed instance.
        /// </value>
        ScheduleInstance LastInstance { get; }

        /// <summary>
        /// Gets or sets the application path.
        /// </summary>
        /// <value>
        /// The application path.
        /// </value>
        string ApplicationPath { get; set; }

        /// <summary>
        /// Gets a unique id for this processor
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Runs the specified processor instance.
        /// </summary>
        /// <param name="instance">The instance.</param>
        void RunInstance(ScheduleInstance instance);

        /// <summary>
        /// Refreshes this agent processor and determines its action based upon its state.
        /// </summary>
        /// <param name="inactiveTimer">The inactive timer properties.</param>
        void Refresh(TimeSpan inactiveTimer);

        /// <summary>
        /// Gets the instance for the specified instance name.
        /// </summary>
        /// <param name="instanceId">The instance id to get the instance for</param>
        /// <returns>The instance found</returns>
        ScheduleInstance GetInstance(string instanceId);
    }
}
