// Stands in for the maker's WinForms control kit (Obnevio.UI): RtlGroupBox, a group box that carries a
// RightToLeftLayout setting.
using System.Windows.Forms;

namespace Obnevio.UI
{
    public class RtlGroupBox : GroupBox
    {
        public bool RightToLeftLayout { get; set; }
    }
}
