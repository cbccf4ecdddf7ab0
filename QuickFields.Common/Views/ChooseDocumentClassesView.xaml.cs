using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Obnevio.QuickFields.Views
{
    /// <summary>
    /// The pop-up content of the prompt's interaction request: OK confirms, Cancel does not, both
    /// close the pop-up.
    /// </summary>
    public partial class ChooseDocumentClassesView : UserControl, IInteractionRequestAware
    {
        public ChooseDocumentClassesView()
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
