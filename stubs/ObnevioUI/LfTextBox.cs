// Stands in for the maker's WinForms control kit (Obnevio.UI): LfTextBox, a text box that can carry the
// kit's cut/copy/paste context menu.
using System.Windows.Forms;

namespace Obnevio.UI
{
    public class LfTextBox : TextBox
    {
        private bool useInternalContextMenu;

        public bool UseInternalContextMenu
        {
            get { return useInternalContextMenu; }
            set
            {
                useInternalContextMenu = value;
                ContextMenuStrip = value ? CreateMenu() : null;
            }
        }

        private ContextMenuStrip CreateMenu()
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Items.Add("Cut", null, (s, e) => Cut());
            menu.Items.Add("Copy", null, (s, e) => Copy());
            menu.Items.Add("Paste", null, (s, e) => Paste());
            menu.Items.Add("Select All", null, (s, e) => SelectAll());
            return menu;
        }
    }
}
