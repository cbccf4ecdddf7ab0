using Obnevio.QuickFields.Enums;

namespace Obnevio.QuickFields.ViewModels
{
    /// <summary>
    /// A message shown in the main window's notification area; the ID groups messages that are
    /// cleared together.
    /// </summary>
    public class ToastNotificationViewModel
    {
        public ToastNotificationViewModel(string message, string details = null, string id = null, NotificationSeverity severity = NotificationSeverity.Information)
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
}
