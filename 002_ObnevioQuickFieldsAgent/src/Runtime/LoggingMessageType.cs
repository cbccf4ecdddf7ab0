namespace Obnevio.QuickFields.Agent.Runtime
{
    /// <summary>
    /// Types of logging traces available to the logger.
    /// </summary>
    public enum LoggingMessageType
    {
        /// <summary>
        /// A critical error.
        /// </summary>
        CriticalError,

        /// <summary>
        /// An error that effected a current operation and may effect subsequent operations.
        /// </summary>
        Error,

        /// <summary>
        /// A warning message that indicates an oddity that did not effect the current operation.
        /// </summary>
        Warning = 3,

        /// <summary>
        /// A critical warning.
        /// </summary>
        CriticalWarning,

        /// <summary>
        /// No messages are logged of any kind.
        /// </summary>
        None,

        /// <summary>
        /// A general informational message.
        /// </summary>
        Message = 5,

        /// <summary>
        /// A diagnostic error message.
        /// </summary>
        DiagnosticError,

        /// <summary>
        /// A general diagnostic message.
        /// </summary>
        Diagnostic
    }
}
