using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.UC
{
    // Renderer will render the sidebar button with highlights
    // if it is hovered over or if it is selected.
    public class EngineSidebarRenderer : ToolStripProfessionalRenderer
    {
        public EngineSidebarRenderer()
        {
            // Square edges, so the rounded-corner outline is not drawn.
            this.RoundedEdges = false; // Remove the white outline around the sidebar
        }

        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
        {
            ToolStripButton button = e.Item as ToolStripButton;

            // Render the background as normal if we're hovering over the button
            if (e.Item.Bounds.Contains(e.ToolStrip.PointToClient(Cursor.Position)))
            {
                base.OnRenderButtonBackground(e);
            }
            else
            {
                // Render the background with a highlight if this button is selected
                if ((button != null) && button.CheckOnClick && button.Checked)
                {
                    Rectangle buttonBounds = new Rectangle(Point.Empty, e.Item.Size);
                    using (Brush toolstripBrush = new SolidBrush(this.ColorTable.ButtonCheckedHighlight))
                    {
                        // The fill is inset by one pixel on each side, and the outline is drawn
                        // one pixel smaller because DrawRectangle includes the right and bottom
                        // edges. For example, a 100x24 button gets a 98x22 fill at (1,1) and an
                        // outline spanning (0,0) to (99,23).
                        e.Graphics.FillRectangle(toolstripBrush, buttonBounds.X + 1, buttonBounds.Y + 1, buttonBounds.Width - 2, buttonBounds.Height - 2);
                    }
                    using (Pen toolstripPen = new Pen(this.ColorTable.ButtonCheckedHighlight))
                    {
                        e.Graphics.DrawRectangle(toolstripPen, buttonBounds.X, buttonBounds.Y, buttonBounds.Width - 1, buttonBounds.Height - 1);
                    }
                }
                else // render the background as normal
                {
                    base.OnRenderButtonBackground(e);
                }
            }
        }
    }
}
