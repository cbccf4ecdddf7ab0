using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Obnevio.QuickFields.ViewModels
{
    /// <summary>
    /// A yes/no prompt (store, delete, close, ...) that may offer "do not show again".
    /// </summary>
    public class ConfirmationPromptViewModel : Confirmation
    {
        public bool ShowDoNotShowAgainCheckbox { get; set; }

        public bool DoNotShowAgain { get; set; }

        /// <summary>Whether ticking "do not show again" disables Cancel (only OK is then remembered).</summary>
        public bool DisableCancelButtonWhenDoNotShowAgain { get; set; } = true;

        public string OKButtonText { get; set; }

        public string CancelButtonText { get; set; }
    }
}
