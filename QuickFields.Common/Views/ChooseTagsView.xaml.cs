using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Obnevio.QuickFields.Views
{
    /// <summary>
    /// The pop-up content of a tag chooser request (the ChooseTagsViewModel is the notification and
    /// the data context): OK confirms, Cancel does not, both close the pop-up.
    /// </summary>
    public partial class ChooseTagsView : UserControl, IInteractionRequestAware
    {
        public ChooseTagsView()
        {
            InitializeComponent();
        }

        public INotification Notification { get; set; }

        public Action FinishInteraction { get; set; }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Finish(true);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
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
