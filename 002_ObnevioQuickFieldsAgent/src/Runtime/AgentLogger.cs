using System;
using System.Collections.Generic;

namespace Obnevio.QuickFields.Agent.Runtime
{
    /// <summary>
    /// Process-wide log dispatcher. The shared logger list has no locking, so adding or removing a
    /// logger while WriteEntry runs can break enumeration.
    /// </summary>
    public static class AgentLogger
    {
        private static List<IAgentLogger> loggers = new List<IAgentLogger>();
        private static LoggingLevel loggingLevel = LoggingLevel.Low;

        /// <summary>
        /// Gets or sets the logging level.  This logging level will be used
        /// to determine if messages are sent to the loggers.
        /// </summary>
        /// <value>The LoggingLevel</value>
        public static LoggingLevel LoggingLevel {
            get { return loggingLevel; }
            set { loggingLevel = value; }
        }

        /// <summary>
        /// Gets the current "Loggers", or destinations that messages will be sent to.
        /// </summary>
        public static IEnumerable<IAgentLogger> Loggers {
            get { return loggers; }
        }

        /// <summary>
        /// Adds a logger to the current set of loggers for the agent.
        /// </summary>
        /// <param name="logger">The logger to add</param>
        public static void AddLogger(IAgentLogger logger)
        {
            loggers.Add(logger);
        }

        /// <summary>
        /// Removes a logger from the set of loggers for the agent.
        /// </summary>
        public static void RemoveLogger(IAgentLogger logger)
        {
            loggers.Remove(logger);
        }

        /// <summary>
        /// Clears the set of loggers from the set of loggers.
        /// </summary>
        public static void ClearLoggers()
        {
            loggers.Clear();
        }

        /// <summary>
        /// Writes a entry to the current loggers.  This function
        /// will take into account to logging level for the log message and
        /// the LoggingLevel for the message to determine whether a
        /// logger should actually log a value or not.
        /// 
        /// <seealso cref="IAgentLogger.AlwaysLogMessageOfType"/> for more.
        /// </summary>
        public static void WriteEntry(string message, LoggingMessageType eventType, int eventId, int category)
        {
            // A message is sent when its type value is at or below the configured level.
            // CriticalWarning is forced to 0 so that it passes at every level.
            int enumEvent = (int)eventType;
            if (eventType == LoggingMessageType.CriticalWarning)
            {
                enumEvent = 0;
            }

            int level = (int)loggingLevel;

            foreach (IAgentLogger logger in loggers)
            {
                // Loggers may still accept messages below the threshold by type.
                if (enumEvent <= level
                    || logger.AlwaysLogMessageOfType(eventType))
                {
                    logger.LogMessage(message, eventType, eventId, category);
                }
            }
        }

        /// <summary>
        /// Write a critical exception to the log.
        /// </summary>
        public static void WriteCriticalException(Exception error)
        {
            // The full ToString, including the stack trace, is logged instead of just the message.
            WriteEntry(error.ToString(), LoggingMessageType.CriticalError, 0, 0);
        }

        /// <summary>
        /// Write an exception to the log.
        /// 
        /// This method makes multiple logs of the same exception go away.
        /// </summary>
        public static void WriteException(Exception error)
        {
            WriteException(error, false);
        }

        public static void WriteWarning(Exception error)
        {
            WriteException(error, true);
        }

        public static void WriteException(Exception error, bool isWarning)
        {
            // The marker lives on the exception itself, so rethrowing the same instance logs it
            // once. A wrapped exception is a new object and is logged again.
            if (!error.Data.Contains("AgentLogged"))
            {
                error.Data["AgentLogged"] = true;
                if (isWarning)
                {
                    WriteEntry(error.Message, LoggingMessageType.Warning, 0, 0);
                }
                else
                {
                    WriteEntry(error.Message, LoggingMessageType.Error, 0, 0);
                }
            }
        }

        public static void WriteDiagnostic(string diagnosticMessage)
        {
            WriteEntry(diagnosticMessage, LoggingMessageType.Diagnostic, 0, 0);
        }

        /// <summary>
        /// With no arguments the text is not formatted, so braces in the raw message cannot cause a
        /// FormatException.
        /// </summary>
        public static void WriteDiagnostic(string formatDiagnosticMessage, params object[] formatArgs)
        {
            if (formatArgs.Length == 0)
            {
                WriteDiagnostic(formatDiagnosticMessage);
            }
            else
            {
                WriteDiagnostic(string.Format(formatDiagnosticMessage, formatArgs));
            }
        }

        public static void WriteInformation(int agentErrorCode)
        {
            WriteEntry(AgentErrors.Format(agentErrorCode), LoggingMessageType.None, 0, 0);
        }

        public static void WriteInformation(string message, params object[] args)
        {
            if (args.Length > 0)
            {
                message = String.Format(message, args);
            }
            WriteEntry(message, LoggingMessageType.None, 0, 0);
        }

        public static void WriteCriticalException(int agentErrorCode)
        {
            WriteEntry(AgentErrors.Format(agentErrorCode), LoggingMessageType.CriticalError, 0, 0);
        }

        public static void WriteException(int agentErrorCode, params object[] args)
        {
            WriteEntry(AgentErrors.Format(agentErrorCode, args), LoggingMessageType.Error, 0, 0);
        }

        public static void WriteDiagnosticError(Exception ex)
        {
            WriteEntry(ex.ToString(), LoggingMessageType.DiagnosticError, 0, 0);
        }

        public static void WriteWarning(string message)
        {
            WriteEntry(message, LoggingMessageType.Warning, 0, 0);
        }

        public static void WriteCriticalWarning(string message)
        {
            WriteEntry(message, LoggingMessageType.CriticalWarning, 0, 0);
        }

        public static void WriteCriticalError(string message)
        {
            WriteEntry(message, LoggingMessageType.CriticalError, 0, 0);
        }
    }
}
