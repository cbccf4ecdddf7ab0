using System;
using System.Diagnostics;
using Obnevio.QuickFields.Enums;

namespace Obnevio.QuickFields.ExceptionHandling
{
    /// <summary>
    /// An exception whose message is meant for the user.
    /// </summary>
    [Serializable]
    public class QuickFieldsException : Exception
    {
        public QuickFieldsException(string message) : base(message) { }

        public QuickFieldsException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Data of a request to show (or, with no message, clear) a notification for an exception.
    /// </summary>
    public class QuickFieldsExceptionEventArgs : EventArgs
    {
        public QuickFieldsExceptionEventArgs(string message, string details, string id, NotificationSeverity severity)
        {
            Message = message;
            Details = details;
            ID = id;
            Severity = severity;
        }

        public string Message { get; private set; }

        public string Details { get; private set; }

        public string ID { get; private set; }

        public NotificationSeverity Severity { get; private set; }
    }

    /// <summary>
    /// Exception policies of the client, one per area. Each logs the exception and returns whether
    /// the caller should rethrow it: only exceptions the program cannot go on from are rethrown.
    /// </summary>
    public static class QuickFieldsExceptionExtensions
    {
        /// <summary>
        /// Raised when an exception is to be shown to the user (the shell shows it as a toast).
        /// </summary>
        public static event EventHandler<QuickFieldsExceptionEventArgs> RequestUIForException;

        public static bool HandleApplicationException(this Exception exception) => Handle(exception, "Application");

        public static bool HandleProcessingException(this Exception exception) => Handle(exception, "Processing");

        public static bool HandleScanningException(this Exception exception) => Handle(exception, "Scanning");

        public static bool HandleStorageException(this Exception exception) => Handle(exception, "Storage");

        public static bool HandleHttpException(this Exception exception) => Handle(exception, "Http");

        public static bool HandleMetadataException(this Exception exception) => Handle(exception, "Metadata");

        public static bool HandleConfigurationException(this Exception exception) => Handle(exception, "Configuration");

        public static bool HandleDocumentManagementException(this Exception exception) => Handle(exception, "DocumentManagement");

        /// <summary>
        /// Logs the exception and asks the UI to show it. The id groups notifications so that
        /// <see cref="ClearUIException"/> can remove them again.
        /// </summary>
        public static void DisplayUIException(this Exception exception, string id = null, string details = null, NotificationSeverity severity = NotificationSeverity.Error)
        {
            Trace.TraceWarning("[{0}] {1}", id, exception);
            RequestUIForException?.Invoke(exception, new QuickFieldsExceptionEventArgs(exception.Message, details ?? exception.InnerException?.Message, id, severity));
        }

        public static void ClearUIException(string id)
        {
            RequestUIForException?.Invoke(null, new QuickFieldsExceptionEventArgs(null, null, id, NotificationSeverity.Information));
        }

        private static bool Handle(Exception exception, string policy)
        {
            Trace.TraceError("[{0}] {1}", policy, exception);
            return exception is OutOfMemoryException || exception is StackOverflowException;
        }
    }
}
