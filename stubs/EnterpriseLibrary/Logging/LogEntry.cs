// Stand-in for Microsoft.Practices.EnterpriseLibrary.Logging.LogEntry: one log message with its categories.
namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    public class LogEntry
    {
        public string Message { get; set; }

        public string Title { get; set; } = string.Empty;

        public ICollection<string> Categories { get; set; } = new List<string>();

        public int Priority { get; set; } = -1;

        public int EventId { get; set; }

        public TraceEventType Severity { get; set; } = TraceEventType.Information;

        public DateTime TimeStamp { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// Enterprise Library uses a TextFormatter template with more fields; this stub shows only
        /// these seven.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Timestamp: {0:u}\r\nMessage: {1}\r\nCategory: {2}\r\nPriority: {3}\r\nEventId: {4}\r\nSeverity: {5}\r\nTitle: {6}",
                TimeStamp, Message, string.Join(", ", Categories), Priority, EventId, Severity, Title);
        }
    }
}
