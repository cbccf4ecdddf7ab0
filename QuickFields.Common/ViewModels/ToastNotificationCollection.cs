using System.Collections.ObjectModel;
using System.Linq;

namespace Obnevio.QuickFields.ViewModels
{
    /// <summary>
    /// The messages the main window shows.
    /// </summary>
    public class ToastNotificationCollection : ObservableCollection<ToastNotificationViewModel>
    {
        /// <summary>
        /// Removes the messages with the given ID, except the one given.
        /// </summary>
        public void ClearNotifications(string id, ToastNotificationViewModel except)
        {
            foreach (ToastNotificationViewModel notification in this.Where(n => n.ID == id && n != except).ToList())
            {
                Remove(notification);
            }
        }
    }
}
