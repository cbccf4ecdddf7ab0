// Stands in for the maker's designer library: AbstractDialogForm, the base of its dialogs (a fixed
// dialog frame without the minimize and maximize boxes, not in the task bar).
using System.Windows.Forms;

namespace Obnevio.Project
{
    public class AbstractDialogForm : Form
    {
        public AbstractDialogForm()
        {
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }
    }
}
