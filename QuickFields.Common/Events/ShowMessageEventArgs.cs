using System;
using Obnevio.QuickFields.ViewModels;

namespace Obnevio.QuickFields.Events
{
    public class ShowMessageEventArgs : EventArgs
    {
        public ShowMessageEventArgs(ToastNotificationViewModel message, string id)
        {
            Message = message;
            ID = id;
        }

        /// <summary>The message to show; null clears the messages with <see cref="ID"/>.</summary>
        public ToastNotificationViewModel Message { get; private set; }

        public string ID { get; private set; }
    }
}
