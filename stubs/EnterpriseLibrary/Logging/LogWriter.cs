// Stand-in for Microsoft.Practices.EnterpriseLibrary.Logging.LogWriter, LogWriterFactory and the static Logger
// facade. LogWriterFactory reads no configuration file here: Create() fails, as it does when the application
// holds no logging configuration, and callers fall back to a writer they build in code.
namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    using System.Configuration;
    using System.Diagnostics;
    using System.Linq;
    using Microsoft.Practices.EnterpriseLibrary.Logging.Filters;

    public class LogWriter
    {
        private readonly LoggingConfiguration configuration;

        public LogWriter(LoggingConfiguration configuration)
        {
            this.configuration = configuration;
        }

        public bool IsLoggingEnabled()
        {
            return configuration.IsLoggingEnabled;
        }

        public T GetFilter<T>() where T : class, ILogFilter
        {
            return configuration.Filters.OfType<T>().FirstOrDefault();
        }

        public void Write(object message, string category, int priority, int eventId, TraceEventType severity)
        {
            LogEntry entry = new LogEntry { Message = message?.ToString(), Priority = priority, EventId = eventId, Severity = severity };
            entry.Categories.Add(category);
            Write(entry);
        }

        public void Write(LogEntry entry)
        {
            if (!IsLoggingEnabled() || configuration.Filters.Any(f => !f.Filter(entry)))
            {
                return;
            }
            // Enterprise Library also writes to an all-events source and sends categories without
            // a source to an unprocessed-category source; here they are just skipped.
            foreach (string category in entry.Categories)
            {
                LogSource source;
                if (configuration.LogSources.TryGetValue(category, out source))
                {
                    source.TraceData(entry);
                }
            }
        }
    }

    public class LogWriterFactory
    {
        public LogWriter Create()
        {
            throw new ConfigurationErrorsException("The logging configuration section can't be read by this stand-in.");
        }
    }

    /// <summary>
    /// Enterprise Library's Logger also has static Write methods; this stub has none.
    /// </summary>
    public static class Logger
    {
        public static LogWriter Writer { get; private set; }

        public static void SetLogWriter(LogWriter logWriter, bool throwIfSet = true)
        {
            if (throwIfSet && Writer != null)
            {
                throw new System.InvalidOperationException("The log writer is already set.");
            }
            Writer = logWriter;
        }
    }
}
