/*
 * Lets a press on an already selected row, or a press with Control held, hold back the base
 * mouse-down so a multi-row selection can be dragged as a move without being collapsed.
 * OnMouseDown decides whether to delay and sets a drag rectangle around the press. OnMouseMove
 * starts DoDragDrop of SelectedRows once the left button leaves that rectangle. OnMouseUp replays
 * the held-back press before the release. Right-clicks also move the current row and apply Control
 * and Shift selection rules.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Obnevio.QuickFields.Processes.PDF.UI
{
    public class DragDataGridView : FixHomeDataGridView
    {
        /// <summary>
        /// True while a press is held back; it is cleared when that press is replayed on mouse up
        /// or a Control drag, or when a drag starts.
        /// </summary>
        private bool delayedMouseDown = false;
        /// <summary>
        /// Area around the press point inside which movement is not yet a drag; Rectangle.Empty
        /// turns drag tracking off.
        /// </summary>
        private Rectangle dragBorder = Rectangle.Empty;

        protected override void OnCellMouseDown(DataGridViewCellMouseEventArgs e)
        {
            base.OnCellMouseDown(e);
            // Select multiple rows by right clicking
            if (e.RowIndex >= 0 && e.Button == MouseButtons.Right)
            {
                // Captured before CurrentCell moves below, since it is the start of the Shift
                // range.
                int oldRowIndex = this.CurrentRow.Index;

                // Store a list of previously selected rows
                System.Collections.Generic.List<DataGridViewRow> selectedRows = new System.Collections.Generic.List<DataGridViewRow>();
                // Copied before CurrentCell changes, so the Control branch can restore them
                // afterwards.
                foreach (DataGridViewRow row in SelectedRows)
                {
                    selectedRows.Add(row);
                }

                // Store the row you right clicked on
                bool selected = Rows[e.RowIndex].Selected;
                // A right-click on the row header has ColumnIndex -1, so the current column is
                // kept.
                this.CurrentCell = this.Rows[e.RowIndex].Cells[e.ColumnIndex >= 0 ? e.ColumnIndex : this.CurrentCell.ColumnIndex];

                // We want to preserve the selection
                if ((ModifierKeys & Keys.Control) != 0)
                {
                    // Reselect initially selected rows
                    selectedRows.ForEach(row => row.Selected = true);
                    // Uses the state captured before CurrentCell moved, so Control plus
                    // right-click toggles the row.
                    Rows[e.RowIndex].Selected = !selected; // Reverse the selection
                }

                // Select rows between initial and ending rows
                if ((ModifierKeys & Keys.Shift) != 0)
                {
                    int i = oldRowIndex;
                    // Steps one row at a time toward the clicked row and stops before it; with old
                    // row 5 and clicked row 2, rows 5, 4 and 3 are selected.
                    while (i != e.RowIndex)
                    {
                        Rows[i].Selected = true;
                        i += System.Math.Sign(e.RowIndex - oldRowIndex);
                    }
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            var hit = HitTest(e.X, e.Y);

            // The press is held back when it lands on a selected row or when Control is held.
            delayedMouseDown = (hit.RowIndex >= 0
                && (SelectedRows.Contains(Rows[hit.RowIndex])
                || (ModifierKeys & Keys.Control) > 0));

            if (delayedMouseDown)
            {
                // The hit kind is read from the non-public field typeInternal by reflection, so
                // presses on row borders still reach the base class and rows can be resized.
                FieldInfo field = hit.GetType().GetField("typeInternal", BindingFlags.NonPublic | BindingFlags.Instance);
                var type = field.GetValue(hit).ToString();
                // Allow resizing row
                if (type.Equals("RowResizeTop") || type.Equals("RowResizeBottom"))
                {
                    delayedMouseDown = false;
                }
            }
            if (!delayedMouseDown)
            {
                base.OnMouseDown(e);
            }
            if (delayedMouseDown)
            {
                var dragSize = SystemInformation.DragSize;
                // With a 4x4 drag size and a press at (100, 50), the rectangle starts at (98, 48)
                // and is 4x4.
                dragBorder = new Rectangle(new Point(e.X - (dragSize.Width / 2), e.Y - (dragSize.Height / 2)), dragSize);
            }
            else
            {
                dragBorder = Rectangle.Empty; // don't bother tracking mouse drag.
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (delayedMouseDown)
            {
                delayedMouseDown = false;
                // Replays the held-back press at the release point, so a click without a drag
                // still selects as the base grid would.
                base.OnMouseDown(e);
            }
            dragBorder = Rectangle.Empty;
            base.OnMouseUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Only drag and drop when left was down
            if ((e.Button & MouseButtons.Left) > 0
                && dragBorder != Rectangle.Empty
                && !dragBorder.Contains(e.X, e.Y))
            {
                // With Control held, the held-back press is replayed before dragging; otherwise it
                // is dropped and the current selection is dragged unchanged.
                if (delayedMouseDown)
                {
                    delayedMouseDown = false;
                    if ((ModifierKeys & Keys.Control) > 0)
                    {
                        base.OnMouseDown(e);
                    }
                }
                if (!ReadOnly)
                {
                    // Start row move drag
                    DoDragDrop(SelectedRows, DragDropEffects.Move);
                }
            }
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            // Drops are offered only as moves, and only when the grid is editable.
            if (ReadOnly)
            {
                e.Effect = DragDropEffects.None;
            }
            else
            {
                e.Effect = DragDropEffects.Move;
            }
        }

        /// <summary>
        /// A double click runs the content-click handling again, so the second click is not lost.
        /// </summary>
        protected override void OnCellContentDoubleClick(DataGridViewCellEventArgs e)
        {
            // Raise a content click instead of a content double click
            base.OnCellContentClick(e);
        }
    }
}
