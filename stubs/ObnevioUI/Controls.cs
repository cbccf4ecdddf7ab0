// Stands in for the maker's WinForms control kit (Obnevio.UI): right-to-left aware containers,
// scroll bars with scrolling helpers, grid column and cell types and layout helpers.
using System;
using System.Windows.Forms;

namespace Obnevio.UI
{
    /// <summary>
    /// A user control that carries a RightToLeftLayout setting; nothing here mirrors the layout by it.
    /// </summary>
    public class RtlUserControl : UserControl
    {
        public bool RightToLeftLayout { get; set; }
    }

    public class RtlPanel : Panel
    {
        public bool RightToLeftLayout { get; set; }
    }

    public class VerticalScrollBar : VScrollBar
    {
        /// <summary>
        /// Whether the bar takes arrow and page keys itself.
        /// </summary>
        public bool CaptureInputKeys { get; set; }

        /// <summary>
        /// Whether the bar hides itself when everything fits.
        /// </summary>
        public bool HideWhenNotNeeded { get; set; }

        /// <summary>
        /// Whether small scrolls add up before the value changes.
        /// </summary>
        public bool UseCumulativeScroll { get; set; }

        /// <summary>
        /// The bar's own visibility, whatever its parent's.
        /// </summary>
        private bool isVisible = true;

        public bool IsVisible
        {
            get { return isVisible; }
        }

        protected override void SetVisibleCore(bool value)
        {
            isVisible = value;
            base.SetVisibleCore(value);
        }

        /// <summary>
        /// The largest value a user can scroll to (Maximum - LargeChange + 1).
        /// </summary>
        public int MaximumScrollValue
        {
            get { return Math.Max(Minimum, Maximum - LargeChange + 1); }
        }

        public void ScrollTo(int value)
        {
            Value = Math.Max(Minimum, Math.Min(MaximumScrollValue, value));
        }

        public new void Scroll(int amount)
        {
            ScrollTo(Value + amount);
        }
    }

    public class HorizontalScrollBar : HScrollBar
    {
        public bool CaptureInputKeys { get; set; }

        public bool HideWhenNotNeeded { get; set; }

        public bool UseCumulativeScroll { get; set; }

        private bool isVisible = true;

        public bool IsVisible
        {
            get { return isVisible; }
        }

        protected override void SetVisibleCore(bool value)
        {
            isVisible = value;
            base.SetVisibleCore(value);
        }

        public int MaximumScrollValue
        {
            get { return Math.Max(Minimum, Maximum - LargeChange + 1); }
        }

        public void ScrollTo(int value)
        {
            Value = Math.Max(Minimum, Math.Min(MaximumScrollValue, value));
        }

        public new void Scroll(int amount)
        {
            ScrollTo(Value + amount);
        }
    }

    public class DataGridViewLfTextBoxColumn : DataGridViewTextBoxColumn
    {
    }

    public class DataGridViewLfCheckBoxCell : DataGridViewCheckBoxCell
    {
    }

    public static class ControlExtensions
    {
        /// <summary>
        /// Sets every column's auto-size mode to None while many rows are added; the old modes are
        /// handed back for ResumeColumnAutoSizing.
        /// </summary>
        public static void SuspendColumnAutoSizing(this DataGridView dataGridView, out DataGridViewAutoSizeColumnMode[] stateInfo)
        {
            stateInfo = new DataGridViewAutoSizeColumnMode[dataGridView.Columns.Count];
            for (int i = 0; i < stateInfo.Length; i++)
            {
                stateInfo[i] = dataGridView.Columns[i].AutoSizeMode;
                dataGridView.Columns[i].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            }
        }

        public static void ResumeColumnAutoSizing(this DataGridView dataGridView, DataGridViewAutoSizeColumnMode[] stateInfo)
        {
            for (int i = 0; stateInfo != null && i < stateInfo.Length && i < dataGridView.Columns.Count; i++)
            {
                dataGridView.Columns[i].AutoSizeMode = stateInfo[i];
            }
        }

        /// <summary>
        /// The right-to-left setting in effect: the first one up the parents that is not Inherit.
        /// </summary>
        public static RightToLeft GetRightToLeftSetting(this Control control)
        {
            for (Control c = control; c != null; c = c.Parent)
            {
                if (c.RightToLeft != RightToLeft.Inherit)
                {
                    return c.RightToLeft;
                }
            }

            return RightToLeft.No;
        }
    }

    /// <summary>
    /// Stops and restarts a control's drawing around many changes.
    /// </summary>
    public static class WinAPI
    {
        public static void SuspendDrawing(Control control)
        {
            control.SuspendLayout();
        }

        public static void ResumeDrawing(Control control)
        {
            control.ResumeLayout(true);
            control.Refresh();
        }
    }
}
