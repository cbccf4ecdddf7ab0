namespace Obnevio.QuickFields.Connection
{
    using Microsoft.Practices.EnterpriseLibrary.Logging;

    /// <summary>
    /// Logging contract for the service. Implementations may drop entries without notice when
    /// logging is disabled, and StartTraceLogging may return null instead of a tracer, so callers
    /// must tolerate both. The controller and database methods fix their own category, so only
    /// LogInfo and LogError take one.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Determines whether this instance is logging.
        /// </summary>
        /// <returns>If logging, <c>true</c>; otherwise, <c>false</c>.</returns>
        bool IsLogging();

        /// <summary>
        /// Writes an entry to the log.
        /// </summary>
        /// <param name="entry"></param>
        void WriteLogEntry(LogEntry entry);

        /// <summary>
        /// Writes an Information entry in the event log system.
        /// </summary>
        /// <param name="message">Message to be written in the event log.</param>
        /// <param name="category">Category name used to categorize the the log entry. </param>
        /// <param name="priority">Priority of the message. </param>
        /// <param name="eventid">The event id of the log entry.</param>
        void LogInfo(string message, string category = "General", int priority = 1, int eventid = 1);

        /// <summary>
        /// Writes an Error in the event log system.
        /// </summary>
        /// <param name="message">Message to be written in the event log.</param>
        /// <param name="category">Category name used to categorize the the log entry. </param>
        /// <param name="priority">Priority of the message. </param>
        /// <param name="eventid">The event id of the log entry.</param>
        void LogError(string message, string category = "General", int priority = 1, int eventid = 1);

        /// <summary>
        /// Writes a controller error in event log system.
        /// </summary>
        /// <param name="message">Message to be written in the event log</param>
        /// <param name="priority">Priority of the message. </param>
        /// <param name="eventid">The event id of the log entry.</param>
        void LogControllerError(string message, int priority = 1, int eventid = 1);

        /// <summary>
        /// Writes a database error in event log system.
        /// </summary>
        /// <param name="message">Message to be written in the event log</param>
        /// <param name="priority">Priority of the message. </param>
        /// <param name="eventid">The event id of the log entry.</param>
        void LogDatabaseError(string message, int priority = 1, int eventid = 1);

        /// <summary>
        /// Starts a tracer that measures benchmark times.
        /// </summary>
        /// <returns></returns>
        Obnevio.QuickFields.Connection.ITracer StartTraceLogging();

        ///<summary>
        /// Checks to see if this category of logging is enabled.
        ///</summary>
        ///<param name="category">Name of the log category.</param>
        bool IsCategoryEnabled(string category);
    }
}
