// Stand-in for Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners.FormattedEventLogTraceListener:
// writes each log entry, formatted as text, to an event log.
namespace Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners
{
    using System.Diagnostics;

    public class FormattedEventLogTraceListener : TraceListener
    {
        private readonly EventLog eventLog;

        /// <summary>
        /// Enterprise Library's listener can also take an ILogFormatter; this stub has none and
        /// writes data.ToString() instead.
        /// </summary>
        public FormattedEventLogTraceListener(EventLog eventLog)
        {
            this.eventLog = eventLog;
        }

        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            EventLogEntryType type = eventType <= TraceEventType.Error ? EventLogEntryType.Error
                : eventType == TraceEventType.Warning ? EventLogEntryType.Warning : EventLogEntryType.Information;
            eventLog.WriteEntry(data?.ToString(), type, id);
        }

        public override void Write(string message)
        {
            eventLog.WriteEntry(message);
        }

        public override void WriteLine(string message)
        {
            Write(message);
        }
    }
}
