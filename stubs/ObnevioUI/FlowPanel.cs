// Stands in for the maker's WinForms control kit (Obnevio.UI): FlowPanel, a flow layout panel that
// can order its children by tab order, size its height to them and stretch them to its width.
using System;
using System.Linq;
using System.Windows.Forms;

namespace Obnevio.UI
{
    public class FlowPanel : FlowLayoutPanel
    {
        /// <summary>
        /// Which children are stretched to fit the panel's width, and how.
        /// </summary>
        [Flags]
        public enum AutoResize
        {
            None = 0,
            Enabled = 1,
            TextBox = 2,
            ComboBox = 4,
            Grow = 8,
            FillToWidth = 16,
            ResizeToLargestShowing = 32,
            BeforeReadjustablePosition = 64,
            AfterReadjustablePosition = 128
        }

        private Orientation orientation = Orientation.Horizontal;
        private bool arrangeByTabOrder;

        public FlowPanel()
        {
            WrapContents = false;
        }

        public bool RightToLeftLayout { get; set; }

        /// <summary>
        /// Horizontal flows left to right, vertical top down.
        /// </summary>
        public Orientation Orientation
        {
            get { return orientation; }
            set
            {
                orientation = value;
                FlowDirection = value == Orientation.Horizontal ? FlowDirection.LeftToRight : FlowDirection.TopDown;
            }
        }

        public bool ArrangeByTabOrder
        {
            get { return arrangeByTabOrder; }
            set
            {
                arrangeByTabOrder = value;
                PerformLayout();
            }
        }

        public bool AutoSizeHeight
        {
            get { return AutoSize; }
            set
            {
                AutoSize = value;
                AutoSizeMode = AutoSizeMode.GrowAndShrink;
            }
        }

        public AutoResize ResizeControlsToFitHorizontally { get; set; }

        /// <summary>
        /// How the panel scales with the font or screen resolution (kept for its designer; the
        /// panel itself does not scale).
        /// </summary>
        public AutoScaleMode AutoScaleMode { get; set; }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            if (arrangeByTabOrder)
            {
                Control[] ordered = Controls.Cast<Control>().OrderBy(c => c.TabIndex).ToArray();
                for (int i = 0; i < ordered.Length; i++)
                {
                    if (Controls.GetChildIndex(ordered[i]) != i)
                    {
                        Controls.SetChildIndex(ordered[i], i);
                    }
                }
            }
            StretchChildren();
            base.OnLayout(levent);
        }

        private void StretchChildren()
        {
            AutoResize resize = ResizeControlsToFitHorizontally;
            if (resize == AutoResize.None || ClientSize.Width <= 0)
            {
                return;
            }
            int available = ClientSize.Width - Padding.Horizontal;
            Control[] visible = Controls.Cast<Control>().Where(c => c.Visible).ToArray();
            if (orientation == Orientation.Vertical)
            {
                // Each child as wide as the panel.
                if ((resize & (AutoResize.FillToWidth | AutoResize.Enabled)) != 0)
                {
                    foreach (Control child in visible.Where(c => c.Dock == DockStyle.None))
                    {
                        child.Width = Math.Max(0, available - child.Margin.Horizontal);
                    }
                }
                return;
            }

            // In a row, the text and combo boxes (or, with Grow, the first child) take the width
            // the others leave.
            Control[] stretched = visible.Where(c => (resize & AutoResize.Grow) != 0 ? c == visible.FirstOrDefault()
                : ((resize & AutoResize.TextBox) != 0 && c is TextBoxBase) || ((resize & AutoResize.ComboBox) != 0 && c is ComboBox)).ToArray();
            if (stretched.Length == 0)
            {
                return;
            }
            int fixedWidth = visible.Except(stretched).Sum(c => c.Width + c.Margin.Horizontal) + stretched.Sum(c => c.Margin.Horizontal);
            int each = Math.Max(20, (available - fixedWidth) / stretched.Length);
            foreach (Control child in stretched)
            {
                child.Width = each;
            }
        }
    }
}
