// Stands in for the maker's WinForms control kit (Obnevio.UI): OptionsPageBase, a page of the host's Options
// dialog. The dialog calls ShowPage before showing it, then ApplyChanges (OK/Apply) or CancelChanges.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.UI
{
    public class OptionsPageBase : UserControl
    {
        [Browsable(false)]
        public Image Image { get; set; }

        public int Rank { get; set; }

        [Browsable(false)]
        public bool IsDirty { get; private set; }

        public void ShowPage()
        {
            OnBeforeShow();
            IsDirty = false;
        }

        public void ApplyChanges()
        {
            OnApplyChanges();
            IsDirty = false;
        }

        public void CancelChanges()
        {
            OnCancelChanges();
            IsDirty = false;
        }

        protected virtual void OnBeforeShow()
        {
        }

        protected virtual void OnApplyChanges()
        {
        }

        protected virtual void OnCancelChanges()
        {
        }

        protected void SetDirty()
        {
            IsDirty = true;
        }
    }
}
