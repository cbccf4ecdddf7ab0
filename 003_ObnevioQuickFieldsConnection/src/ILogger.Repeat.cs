namespace Obnevio.QuickFields.Connection
{
    /// <summary>
    /// Defines a logger.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Determines whether this instance is logging.
        /// </summary>
        /// <returns>If logging, <c>true</c>; otherwise, <c>false</c>.</returns>
        bool IsLogging();

        /// <summary>
        /// Determines whether category is enabled.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <returns>If category is enabled, <c>true</c>; otherwise, <c>false</c>.</returns>
        bool IsCategoryEnabled(string category);

        /// <summary>
        /// Logs the specified info.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="category">The category.</param>
        /// <param name="priority">The priority.</param>
        /// <param name="eventid">The eventid.</param>
        void LogInfo(
            string message,
            string category,
            int priority,
            int eventid);

        /// <summary>
        /// Logs the error.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="category">The category.</param>
        /// <param name="priority">The priority.</param>
        /// <param name="eventid">The eventid.</param>
        void LogError(
            string message,
            string category,
            int priority,
            int eventid);

        /// <summary>
        /// Logs the controller error.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="priority">The priority.</param>
        /// <param name="eventid">The eventid.</param>
        void LogControllerError(
            string message,
            int priority,
            int eventid);

        /// <summary>
        /// Logs the database error.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="priority">The priority.</param>
        /// <param name="eventid">The eventid.</param>
        void LogDatabaseError(
            string message,
            int priority,
            int eventid);

        /// <summary>
        /// Starts the trace logging.
        /// </summary>
        /// <returns><see cref="ITracer"/>.</returns>
        ITracer StartTraceLogging();
    }
}
