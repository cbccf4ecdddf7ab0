namespace Obnevio.QuickFields.Agent.Runtime
{
    /// <summary>
    /// Enumerator of log file verbosity levels.
    /// </summary>
    public enum LoggingLevel
    {
        /// <summary>
        /// Log only critical errors.
        /// </summary>
        Critical = 0,

        /// <summary>
        /// Log most errors.
        /// </summary>
        Low = 1,

        /// <summary>
        /// Log warnings and errors.
        /// </summary>
        Medium = 3,

        /// <summary>
        /// Log everything except some system events.
        /// </summary>
        High = 5,

        /// <summary>
        /// Log only diagnostic errors.
        /// </summary>
        DiagnosticError = 6,

        /// <summary>
        /// Log only diagnostic messages.
        /// </summary>
        Diagnostic = 7
    }
}
