// Stands in for the maker's WinForms control kit (Obnevio.UI): LfComboBox, the kit's plain combo box.
using System.Windows.Forms;

namespace Obnevio.UI
{
    public class LfComboBox : ComboBox
    {
        public bool RightToLeftLayout { get; set; }
    }
}
