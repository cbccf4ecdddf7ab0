// Stands in for the maker's WinForms control kit (Obnevio.UI): ToolTipEx, a tool tip over one
// control whose text is decided when it is about to show (ShowingToolTip, which can cancel it).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.UI
{
    public class ToolTipEx : IDisposable
    {
        private readonly Control control;
        private readonly ToolTip toolTip = new ToolTip();
        private Rectangle shownBounds;

        public ToolTipEx(Control control)
        {
            this.control = control;
            ShowDurationMultiplier = 1;
            ShowDurationMaximum = 5000;
            control.MouseMove += OnMouseMove;
            control.MouseLeave += (s, e) => Hide();
        }

        public event EventHandler<ShowingToolTipEventArgs> ShowingToolTip;

        public int ToolTipMaxWidth { get; set; }

        /// <summary>
        /// The show time is the text length times this, up to ShowDurationMaximum (ms).
        /// </summary>
        public int ShowDurationMultiplier { get; set; }

        public int ShowDurationMaximum { get; set; }

        public int InitialDelay
        {
            get { return toolTip.InitialDelay; }
            set { toolTip.InitialDelay = value; }
        }

        public bool IsShowing { get; private set; }

        /// <summary>
        /// Shows the text below the given point of the control; it stays while the mouse is in
        /// mouseMoveBounds.
        /// </summary>
        public void ShowToolTip(string text, Point location, Rectangle mouseMoveBounds)
        {
            shownBounds = mouseMoveBounds;
            int duration = (int)Math.Min((long)ShowDurationMaximum, (long)text.Length * Math.Max(1, ShowDurationMultiplier));
            toolTip.Show(text, control, location.X, location.Y + 20, Math.Max(1, duration));
            IsShowing = true;
        }

        public void Hide()
        {
            if (IsShowing)
            {
                toolTip.Hide(control);
                IsShowing = false;
            }
        }

        public void Dispose()
        {
            control.MouseMove -= OnMouseMove;
            toolTip.Dispose();
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (IsShowing)
            {
                if (!shownBounds.Contains(e.Location))
                {
                    Hide();
                }
                return;
            }
            var args = new ShowingToolTipEventArgs(e.Location);
            ShowingToolTip?.Invoke(this, args);
            if (!args.Cancel && !string.IsNullOrEmpty(args.ToolTipText))
            {
                ShowToolTip(args.ToolTipText, e.Location, args.MouseMoveBounds);
            }
        }

        public class ShowingToolTipEventArgs : EventArgs
        {
            public ShowingToolTipEventArgs(Point position)
            {
                Position = position;
            }

            /// <summary>The mouse position, in the control's coordinates.</summary>
            public Point Position { get; private set; }

            public bool Cancel { get; set; }

            public string ToolTipText { get; set; }

            /// <summary>While the mouse stays inside these bounds the tip stays up.</summary>
            public Rectangle MouseMoveBounds { get; set; }
        }
    }
}
