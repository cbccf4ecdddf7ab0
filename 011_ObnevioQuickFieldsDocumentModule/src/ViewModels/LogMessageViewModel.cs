using System;
using System.Text;
using Microsoft.Practices.Prism.Mvvm;
using Obnevio.QuickFields.Models;

namespace Obnevio.QuickFields.DocumentModule.ViewModels
{
    /// <summary>
    /// One message of a document's log, as the message log shows and exports it.
    /// </summary>
    public class LogMessageViewModel : BindableBase
    {
        private bool isFiltered;

        public LogMessageViewModel(LogMessage message)
        {
            LogMessage = message;
        }

        public LogMessage LogMessage { get; private set; }

        public string Message => LogMessage.Message ?? string.Empty;

        public LogMessageSeverity Severity => LogMessage.Severity;

        public int PageNumber => LogMessage.PageNumber;

        public DateTime Time => LogMessage.Time;

        /// <summary>
        /// "Page N" for a message about a page, empty for one about the whole document.
        /// </summary>
        public string PageNumberText => PageNumber > 0 ? string.Format(Resources.PageNumber, PageNumber) : string.Empty;

        /// <summary>
        /// Whether the message log's filter hides the message.
        /// </summary>
        public bool IsFiltered
        {
            get { return isFiltered; }
            set { SetProperty(ref isFiltered, value); }
        }

        public string GetExportSummary(int indentLevel = 0)
        {
            string format;
            switch (Severity)
            {
                case LogMessageSeverity.Error:
                    format = Resources.MessageLog_Export_ErrorSummary;
                    break;
                case LogMessageSeverity.Warning:
                    format = Resources.MessageLog_Export_WarningSummary;
                    break;
                default:
                    format = Resources.MessageLog_Export_InfoSummary;
                    break;
            }

            var builder = new StringBuilder(new string(' ', 2 * 4 * indentLevel));
            builder.AppendFormat(format, Message, PageNumberText);
            return builder.ToString().TrimEnd();
        }
    }
}
