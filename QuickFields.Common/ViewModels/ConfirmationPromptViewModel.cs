/*
 * Backs a yes/no dialog: OKCommand and CancelCommand only set Confirmed, and the caller reads
 * Confirmed and DoNotShowAgain after the interaction ends. CanCancel is derived from two flags, so
 * each flag's setter re-announces CanCancel and refreshes CancelCommand's enabled state whenever
 * its value really changes. The button texts default to OK and Cancel and can be replaced before
 * the dialog is shown.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Mvvm;

namespace Obnevio.QuickFields.ViewModels
{
    /// <summary>
    /// A yes/no prompt raised through an interaction request: title, message, button texts and an
    /// optional "do not show again" check box. With DisableCancelButtonWhenDoNotShowAgain, cancel
    /// is not allowed while the check box is set (the choice to remember must be a yes).
    /// </summary>
    public class ConfirmationPromptViewModel : BindableBase, IConfirmation
    {
        private string title;
        private object content;
        private bool confirmed;
        private bool doNotShowAgain;
        private bool showDoNotShowAgainCheckbox;
        /// <summary>
        /// Defaults to true, so ticking the do-not-show-again box disables Cancel unless a caller
        /// turns this off.
        /// </summary>
        private bool disableCancelButtonWhenDoNotShowAgain = true;
        private string okButtonText = "OK";
        private string cancelButtonText = "Cancel";

        public ConfirmationPromptViewModel()
        {
            OKCommand = new DelegateCommand(() => Confirmed = true);
            // The second delegate is the CanExecute check; bound buttons re-query it only when
            // RaiseCanExecuteChanged is called from the flag setters.
            CancelCommand = new DelegateCommand(() => Confirmed = false, () => CanCancel);
        }

        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        public object Content
        {
            get { return content; }
            set { SetProperty(ref content, value); }
        }

        public bool Confirmed
        {
            get { return confirmed; }
            set { SetProperty(ref confirmed, value); }
        }

        public bool ShowDoNotShowAgainCheckbox
        {
            get { return showDoNotShowAgainCheckbox; }
            set { SetProperty(ref showDoNotShowAgainCheckbox, value); }
        }

        public bool DoNotShowAgain
        {
            get { return doNotShowAgain; }
            set
            {
                // SetProperty returns false for an unchanged value, which skips the redundant
                // notifications.
                if (SetProperty(ref doNotShowAgain, value))
                {
                    OnPropertyChanged(nameof(CanCancel));
                    CancelCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public bool DisableCancelButtonWhenDoNotShowAgain
        {
            get { return disableCancelButtonWhenDoNotShowAgain; }
            set
            {
                if (SetProperty(ref disableCancelButtonWhenDoNotShowAgain, value))
                {
                    OnPropertyChanged(nameof(CanCancel));
                    CancelCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Cancel is blocked only when both flags are true; for example, DoNotShowAgain true with
        /// the disable flag false still allows cancel.
        /// </summary>
        public bool CanCancel => !(DisableCancelButtonWhenDoNotShowAgain && DoNotShowAgain);

        public string OKButtonText
        {
            get { return okButtonText; }
            set { SetProperty(ref okButtonText, value); }
        }

        public string CancelButtonText
        {
            get { return cancelButtonText; }
            set { SetProperty(ref cancelButtonText, value); }
        }

        public DelegateCommand OKCommand { get; private set; }

        public DelegateCommand CancelCommand { get; private set; }
    }
}
