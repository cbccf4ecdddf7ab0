// Stands in for the maker's WinForms control kit (Obnevio.UI): RtlSplitContainer, a split container
// with a RightToLeftLayout setting and a splitter colour.
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.UI
{
    public class RtlSplitContainer : SplitContainer
    {
        public bool RightToLeftLayout { get; set; }

        /// <summary>The colour the splitter is painted in (Transparent: not painted).</summary>
        public Color SplitterColor { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (SplitterColor.A != 0)
            {
                using (var brush = new SolidBrush(SplitterColor))
                {
                    e.Graphics.FillRectangle(brush, SplitterRectangle);
                }
            }
        }
    }
}
