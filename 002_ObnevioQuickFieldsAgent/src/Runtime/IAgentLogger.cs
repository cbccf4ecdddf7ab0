namespace Obnevio.QuickFields.Agent.Runtime
{
    using System;

    /// <summary>
    /// Provides an abstraction for the event logging runtime component
    /// </summary>
    public interface IAgentLogger
    {
        /// <summary>
        /// Inspect the current logging level to determine if this type of message should be logged regardless of the set logging level
        /// </summary>
        /// <param name="messageType">The LoggingMessageType to inspect</param>
        /// <returns>A value indicating whether the provided type should automatically log</returns>
        bool AlwaysLogMessageOfType(LoggingMessageType messageType);

        /// <summary>
        /// Writes a message to the output files.
        /// </summary>
        /// <param name="message">The message to write.</param>
        /// <param name="messageType">Type of the message to write.</param>
        /// <param name="eventId">The event id for the log.</param>
        /// <param name="category">The log category.</param>
        void LogMessage(string message, LoggingMessageType messageType, int eventId, int category);
    }
}
