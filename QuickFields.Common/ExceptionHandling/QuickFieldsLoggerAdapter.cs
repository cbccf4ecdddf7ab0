using Microsoft.Practices.Prism.Logging;
using Obnevio.QuickFields.Connection;

namespace Obnevio.QuickFields.ExceptionHandling
{
    /// <summary>
    /// Prism's log (bootstrapper, modules, regions) written to the client's log through 003's
    /// Logger: exceptions as errors, the rest as information, with Prism's priority.
    /// </summary>
    public class QuickFieldsLoggerAdapter : ILoggerFacade
    {
        private readonly Logger logger = new Logger();

        public void Log(string message, Category category, Priority priority)
        {
            if (category == Category.Exception)
            {
                logger.LogError(message, "Application", (int)priority);
            }
            else
            {
                logger.LogInfo("[" + category + "] " + message, "Application", (int)priority);
            }
        }
    }
}
