// Stands in for the maker's WinForms control kit (Obnevio.UI): MessageBoxPrompt, a message box that the user
// may tell not to show again (then it answers its default). Here the "don't show again" choice is not offered,
// so the box is always shown.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Obnevio.UI
{
    public class MessageBoxPrompt : IDisposable
    {
        private readonly MessageBoxButtons buttons;
        private readonly MessageBoxIcon icon;
        private readonly MessageBoxDefaultButton defaultButton;

        public MessageBoxPrompt(string idName, string promptName, DialogResult defaultReturnValue, bool allowQuestionToHideAndDisableMessage, MessageBoxButtons messageBoxButtons)
            : this(idName, promptName, defaultReturnValue, allowQuestionToHideAndDisableMessage, MessageBoxIcon.None, messageBoxButtons, MessageBoxDefaultButton.Button1)
        {
        }

        public MessageBoxPrompt(string idName, string promptName, DialogResult defaultReturnValue, bool allowQuestionToHideAndDisableMessage,
            MessageBoxIcon messageBoxIcon, MessageBoxButtons messageBoxButtons, MessageBoxDefaultButton messageBoxDefaultButton)
        {
            IdName = idName;
            PromptName = promptName;
            DefaultReturnValue = defaultReturnValue;
            buttons = messageBoxButtons;
            icon = messageBoxIcon;
            defaultButton = messageBoxDefaultButton;
        }

        public string IdName { get; private set; }

        public string PromptName { get; private set; }

        public DialogResult DefaultReturnValue { get; private set; }

        public List<MessageBoxDefaultButton> ButtonsToDisableOnNotShowAgain { get; } = new List<MessageBoxDefaultButton>();

        public PromptResult Show(IWin32Window owner, string text, string caption)
        {
            return new PromptResult(MessageBox.Show(owner, text, caption, buttons, icon, defaultButton));
        }

        public void Dispose()
        {
        }
    }

    public class PromptResult
    {
        public PromptResult(DialogResult result)
        {
            Result = result;
        }

        public DialogResult Result { get; private set; }
    }
}
