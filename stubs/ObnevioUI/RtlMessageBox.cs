// Stands in for the maker's WinForms control kit: Obnevio.UI.RtlMessageBox, a message box that lays itself out
// right-to-left when the owner does.
using System.Windows.Forms;

namespace Obnevio.UI
{
    public static partial class RtlMessageBox
    {
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            var control = owner as Control;
            MessageBoxOptions options = control != null && control.RightToLeft == RightToLeft.Yes
                ? MessageBoxOptions.RtlReading | MessageBoxOptions.RightAlign
                : 0;
            return MessageBox.Show(owner, text, caption, buttons, icon, MessageBoxDefaultButton.Button1, options);
        }
    }
}
