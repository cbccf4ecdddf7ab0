/*
 * Defines log entries and a per-batch summary that counts them. A LogMessage compares by value
 * over every field except Time. BatchLogSummary.ErrorMessageCounts uses entries as dictionary
 * keys, so identical messages share one count. The summary's counters and class counts are filled
 * in from outside.
 */
using System;
using System.Collections.Generic;

namespace Obnevio.QuickFields.Models
{
    public enum LogMessageSeverity
    {
        Information,
        /// <summary>
        /// Info is an alias with the same value as Information, so the two compare equal.
        /// </summary>
        Info = Information,
        Warning,
        Error
    }

    public enum LogMessageType
    {
        DocumentError,
        Process
    }

    /// <summary>
    /// One entry of the message log. Equal entries (same code, type, text, severity, page and
    /// source) are grouped in the batch summary.
    /// </summary>
    public class LogMessage : IEquatable<LogMessage>
    {
        public LogMessage(int errorCode, LogMessageType type, string message, LogMessageSeverity severity, int pageNumber, string source)
        {
            ErrorCode = errorCode;
            Type = type;
            Message = message;
            Severity = severity;
            PageNumber = pageNumber;
            Source = source;
            // The time is the local clock at construction. It is left out of Equals, so entries
            // made at different times still group together.
            Time = DateTime.Now;
        }

        public int ErrorCode { get; private set; }

        public LogMessageType Type { get; private set; }

        public string Message { get; private set; }

        public LogMessageSeverity Severity { get; private set; }

        public int PageNumber { get; private set; }

        public string Source { get; private set; }

        public DateTime Time { get; private set; }

        public bool Equals(LogMessage other)
        {
            // A null other gives false. Strings compare with ==, which is ordinal and
            // case-sensitive.
            return other != null && ErrorCode == other.ErrorCode && Type == other.Type && Message == other.Message
                && Severity == other.Severity && PageNumber == other.PageNumber && Source == other.Source;
        }

        public override bool Equals(object obj) => Equals(obj as LogMessage);

        /// <summary>
        /// Only message, code and severity are hashed. They are a subset of the fields Equals
        /// checks, so equal entries always hash alike. Entries that differ only in page or source
        /// collide but stay unequal.
        /// </summary>
        public override int GetHashCode() => (Message ?? string.Empty).GetHashCode() ^ ErrorCode ^ (int)Severity;
    }

    /// <summary>
    /// Counts over the documents of one batch.
    /// </summary>
    public class BatchLogSummary
    {
        public BatchLogSummary(string batchID)
        {
            BatchID = batchID;
            DocumentClassCounts = new Dictionary<string, int>();
            // Keys are compared through LogMessage.Equals and GetHashCode, not by reference.
            ErrorMessageCounts = new Dictionary<LogMessage, int>();
        }

        public string BatchID { get; private set; }

        public int IdentifiedDocumentCount { get; set; }

        public int UnidentifiedDocumentCount { get; set; }

        public int PageCount { get; set; }

        public int ErrorCount { get; set; }

        public int WarningCount { get; set; }

        public Dictionary<string, int> DocumentClassCounts { get; private set; }

        public Dictionary<LogMessage, int> ErrorMessageCounts { get; private set; }
    }
}
