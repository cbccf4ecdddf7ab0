// Stand-in for Microsoft.Practices.EnterpriseLibrary.Logging.LoggingConfiguration and LogSource: the log sources
// (one per category, each with its trace listeners) and filters a LogWriter writes through.
namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using Microsoft.Practices.EnterpriseLibrary.Logging.Filters;

    /// <summary>
    /// Enterprise Library's configuration also has special sources for all events, unprocessed
    /// categories and errors; this stub has none.
    /// </summary>
    public class LoggingConfiguration
    {
        public bool IsLoggingEnabled { get; set; } = true;

        public IDictionary<string, LogSource> LogSources { get; } = new Dictionary<string, LogSource>();

        public ICollection<ILogFilter> Filters { get; } = new List<ILogFilter>();

        public LogSource AddLogSource(string name, SourceLevels level, bool autoFlush)
        {
            LogSource source = new LogSource(name, level, autoFlush);
            LogSources[name] = source;
            return source;
        }
    }

    public class LogSource
    {
        public LogSource(string name, SourceLevels level, bool autoFlush)
        {
            Name = name;
            Level = level;
            AutoFlush = autoFlush;
        }

        public string Name { get; }

        public SourceLevels Level { get; }

        public bool AutoFlush { get; }

        public IList<TraceListener> Listeners { get; } = new List<TraceListener>();

        public LogSource AddTraceListener(TraceListener listener)
        {
            Listeners.Add(listener);
            return this;
        }

        public void TraceData(LogEntry entry)
        {
            if (!new SourceSwitch(Name) { Level = Level }.ShouldTrace(entry.Severity))
            {
                return;
            }
            foreach (TraceListener listener in Listeners)
            {
                listener.TraceData(new TraceEventCache(), Name, entry.Severity, entry.EventId, entry);
                if (AutoFlush)
                {
                    listener.Flush();
                }
            }
        }
    }
}
