using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Obnevio.QuickFields.Views
{
    /// <summary>
    /// The pop-up content of a prompt's interaction request, the base of the pop-up views: OK
    /// confirms, Cancel does not, both close the pop-up.
    /// </summary>
    public class PromptView : UserControl, IInteractionRequestAware
    {
        public INotification Notification { get; set; }

        public Action FinishInteraction { get; set; }

        protected virtual void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Finish(true);
        }

        protected void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Finish(false);
        }

        private void Finish(bool confirmed)
        {
            var confirmation = Notification as IConfirmation;
            if (confirmation != null)
            {
                confirmation.Confirmed = confirmed;
            }
            FinishInteraction?.Invoke();
        }
    }
}
