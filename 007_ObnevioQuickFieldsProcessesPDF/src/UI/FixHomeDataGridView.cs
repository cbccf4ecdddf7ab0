using System.Windows.Forms;

namespace Obnevio.QuickFields.Processes.PDF.UI
{
    // When user uses Home or End key in DataGridView any modifier key is removed, this class fixes that.
    public class FixHomeDataGridView : DataGridView
    {
        /// <summary>
        /// Home and End are swapped for fixed key values that include Control, with the held
        /// modifiers added, so Shift and the rest still apply.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            Keys key = e.KeyData;
            switch(e.KeyData & Keys.KeyCode)
            {
                case Keys.Home:
                    key = Keys.RButton | Keys.MButton | Keys.Space | Keys.Control;
                    break;
                case Keys.End:
                    key = Keys.Back | Keys.Space | Keys.Control;
                    break;
                default:
                    // Other keys pass through unchanged.
                    base.OnKeyDown(e);
                    return;
            }
            // Modifiers are taken from the current keyboard state, not from e.KeyData.
            key |= ModifierKeys;
            base.OnKeyDown(new KeyEventArgs(key));
        }
    }
}
