// Stands in for the maker's WinForms control kit (Obnevio.UI): ShowDialogRtl, which shows a dialog
// mirrored like its owner (or like the current UI culture when it has none).
using System.Globalization;
using System.Windows.Forms;

namespace Obnevio.UI
{
    public static class DialogExtensions
    {
        public static DialogResult ShowDialogRtl(this Form dialog, IWin32Window owner = null)
        {
            var ownerControl = owner as Control;
            bool rightToLeft = ownerControl != null ? ownerControl.RightToLeft == RightToLeft.Yes : CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft;
            dialog.RightToLeft = rightToLeft ? RightToLeft.Yes : RightToLeft.No;
            dialog.RightToLeftLayout = rightToLeft;
            return owner == null ? dialog.ShowDialog() : dialog.ShowDialog(owner);
        }
    }
}
