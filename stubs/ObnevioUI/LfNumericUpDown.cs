// Stands in for the maker's WinForms control kit (Obnevio.UI): LfNumericUpDown, a numeric box that can carry the
// kit's own context menu.
using System.Windows.Forms;

namespace Obnevio.UI
{
    public class LfNumericUpDown : NumericUpDown
    {
        public bool UseCustomContextMenu { get; set; }
    }
}
