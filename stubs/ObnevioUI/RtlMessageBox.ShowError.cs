// Stands in for the maker's WinForms control kit: Obnevio.UI.RtlMessageBox, the error message box.
using System.Windows.Forms;

namespace Obnevio.UI
{
    public static partial class RtlMessageBox
    {
        public static DialogResult ShowError(IWin32Window owner, string text, string caption)
        {
            return Show(owner, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
