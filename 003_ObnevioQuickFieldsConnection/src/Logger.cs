namespace Obnevio.QuickFields.Connection
{
    using Microsoft.Practices.EnterpriseLibrary.Logging;
    using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;
    using System;
    using System.Diagnostics;
    using System.Linq;

    /// <summary>
    /// Send log messages to the logging application block.
    /// </summary>
    public class Logger : ILogger
    {
        /// <summary>
        /// Guards the one-time creation of the shared log writer.
        /// </summary>
        private static readonly object lockObj = new object();

        /// <summary>
        /// The enterprise log writer.
        /// </summary>
        private static LogWriter logWriter = null;

        /// <summary>
        /// Provides a singleton instance.
        /// </summary>
        public static LogWriter Instance
        {
            get
            {
                // The outer test skips the lock once a writer exists. The inner test stops a
                // second waiting thread from building another writer.
                if (logWriter == null)
                {
                    lock (lockObj)
                    {
                        if (logWriter == null)
                        {
                            try
                            {
                                // Built from the application's logging configuration. Any failure,
                                // such as absent configuration, falls back to the event log
                                // writer.
                                logWriter = (new LogWriterFactory()).Create();
                            }
                            catch
                            {
                                logWriter = CreateDefaultLogWriter();
                                // Written through the fallback writer itself: category General,
                                // priority 10, event id 1, as an Error.
                                logWriter.Write(Resource.CustomLoggerError, "General", 10, 1, System.Diagnostics.TraceEventType.Error);
                            }

                            // Registers the same writer with the static Enterprise Library Logger
                            // facade, so code using the facade writes to the same place.
                            Microsoft.Practices.EnterpriseLibrary.Logging.Logger.SetLogWriter(logWriter, true);
                        }
                    }
                }

                return logWriter;
            }
        }

        /// <summary>
        /// Only the "General" source is added, so entries in other categories, such as "Controller"
        /// or "Database", have no listener in this writer. General goes to the Application event
        /// log under the source "Quick Fields Web Service".
        /// </summary>
        private static LogWriter CreateDefaultLogWriter()
        {
            LoggingConfiguration config = new LoggingConfiguration();
            var tracer = new FormattedEventLogTraceListener(new EventLog("Application", ".", "Quick Fields Web Service"));
            config.AddLogSource("General", SourceLevels.All, true).AddTraceListener(tracer);
            return new LogWriter(config);
        }

        /// <summary>
        /// Checks if the event log is being used.
        /// </summary>
        /// <returns></returns>
        public bool IsLogging()
        {
            // This is the first use of Instance, so calling any logging method creates the writer.
            return Instance.IsLoggingEnabled();
        }

        /// <summary>
        /// Logs an entry.
        /// </summary>
        /// <param name="entry"></param>
        public void WriteLogEntry(LogEntry entry)
        {
            if (IsLogging())
            {
                Instance.Write(entry);
            }
        }

        /// <summary>
        /// Logs Information.
        /// </summary>
        /// <param name="message">The body of the message.</param>
        /// <param name="category">The destination category</param>
        /// <param name="priority">Defines the log entry priority</param>
        /// <param name="eventid">The event id of the log entry.</param>
        /// <remarks> Sample Entry:
        ///
        ///        WriteLogEntry( "This is an example of a specific category", "Communications", 1, 2001); </remarks>
        public void LogInfo(string message, string category = "General", int priority = 1, int eventid = 1)
        {
            if (IsLogging())
            {
                // Appends the current correlation activity id so that entries from one activity
                // can be matched up.
                message += Environment.NewLine + "(Activity '" + Trace.CorrelationManager.ActivityId.ToString() + "')";
                Instance.Write(message, category, priority, eventid, System.Diagnostics.TraceEventType.Information);
            }
        }

        /// <summary>
        /// Logs Errors.
        /// </summary>
        /// <param name="message">The body of the message.</param>
        /// <param name="category">The destination category</param>
        /// <param name="priority">Defines the log entry priority</param>
        /// <param name="eventid">The event id of the log entry.</param>
        /// <remarks> Sample Entry:
        ///
        ///        WriteLogEntry( "This is an example of a specific category", "Communications", 1, 2001); </remarks>
        public void LogError(string message, string category = "General", int priority = 1, int eventid = 1)
        {
            if (IsLogging())
            {
                message += Environment.NewLine + "(Activity '" + Trace.CorrelationManager.ActivityId.ToString() + "')";
                Instance.Write(message, category, priority, eventid, System.Diagnostics.TraceEventType.Error);
            }
        }

        /// <summary>
        /// Logs a Controller Error
        /// </summary>
        /// <param name="message">The error message</param>
        /// <param name="priority">Priority of the message. </param>
        /// <param name="eventid">The event id of the log entry.</param>
        public void LogControllerError(string message, int priority = 1, int eventid = 1)
        {
            if (IsLogging())
            {
                message += Environment.NewLine + "(Activity '" + Trace.CorrelationManager.ActivityId.ToString() + "')";
                Instance.Write(message, "Controller", priority, eventid, System.Diagnostics.TraceEventType.Error);
            }
        }

        /// <summary>
        ///  Logs an Database Error
        /// </summary>
        /// <param name="message">The error message</param>
        /// <param name="priority">Priority of the message. </param>
        /// <param name="eventid">The event id of the log entry.</param>
        public void LogDatabaseError(string message, int priority = 1, int eventid = 1)
        {
            if (IsLogging())
            {
                message += Environment.NewLine + "(Activity '" + Trace.CorrelationManager.ActivityId.ToString() + "')";
                Instance.Write(message, "Database", priority, eventid, System.Diagnostics.TraceEventType.Error);
            }
        }

        /// <summary>
        /// Starts a tracer for benchmark testing.
        /// </summary>
        /// <returns></returns>
        public ITracer StartTraceLogging()
        {
            if (IsLogging())
            {
                // Returns null when logging is off. A using statement accepts null, but other
                // callers must check for it.
                return new ELTracer("Trace", Instance);
            }
            return null;
        }

        /// <summary>
        /// Checks if logging is enabled for a specific category.
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        public bool IsCategoryEnabled(string category)
        {
            var categoryFilter = Instance.GetFilter<Microsoft.Practices.EnterpriseLibrary.Logging.Filters.CategoryFilter>();
            // With no category filter configured, no category is filtered out.
            if (categoryFilter == null)
            {
                return true;
            }
            // In allow-list mode a category is enabled only when it is listed. Otherwise the list
            // is a deny list and listed categories are disabled. Names are compared exactly,
            // including case.
            if (categoryFilter.CategoryFilterMode == CategoryFilterMode.DenyAllExceptAllowed)
            {
                return categoryFilter.CategoryFilters.Contains(category);
            }
            else
            {
                return !categoryFilter.CategoryFilters.Contains(category);
            }
        }
    }
}
