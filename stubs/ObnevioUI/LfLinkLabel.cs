// Stands in for the maker's WinForms control kit (Obnevio.UI): LfLinkLabel, a link label that can
// also be clicked with the space bar.
using System.Windows.Forms;

namespace Obnevio.UI
{
    public class LfLinkLabel : LinkLabel
    {
        public LfLinkLabel()
        {
            SpaceClicksLink = true;
        }

        /// <summary>
        /// Draws like a standard link label (no own painting here either way).
        /// </summary>
        public bool LookStupidLikeStandardLinkLabel { get; set; }

        public bool UseSystemPainting { get; set; }

        public bool SpaceClicksLink { get; set; }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (SpaceClicksLink && e.KeyCode == Keys.Space && Links.Count > 0)
            {
                OnLinkClicked(new LinkLabelLinkClickedEventArgs(Links[0]));
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }
    }
}
