// Stand-in for Prism 5: Microsoft.Practices.Prism.Logging.TextLogger, the bootstrapper's default logger (a writer,
// the console unless given one).
using System;
using System.Globalization;
using System.IO;

namespace Microsoft.Practices.Prism.Logging
{
    /// <summary>
    /// Writes each entry as one line to its writer, by default the console, which Dispose leaves
    /// open.
    /// </summary>
    public class TextLogger : ILoggerFacade, IDisposable
    {
        private readonly TextWriter writer;

        public TextLogger()
            : this(Console.Out)
        {
        }

        public TextLogger(TextWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
            this.writer = writer;
        }

        public void Log(string message, Category category, Priority priority)
        {
            string messageToLog = string.Format(CultureInfo.InvariantCulture, "{1}: {2}. Priority: {3}. Timestamp:{0:u}.",
                DateTime.Now, category.ToString().ToUpper(CultureInfo.InvariantCulture), message, priority);
            writer.WriteLine(messageToLog);
        }

        public void Dispose()
        {
            if (writer != Console.Out)
            {
                writer.Dispose();
            }
        }
    }
}
