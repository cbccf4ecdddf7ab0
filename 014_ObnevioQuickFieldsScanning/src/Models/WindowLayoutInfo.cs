/*
 * A window's placement is turned into plain data contract values and back. Only the DataMember
 * properties are serialized, and with an empty namespace. CreateFromWindow reads a window when the
 * layout is saved, and ApplyToWindow writes the values back in the same order.
 */
using System.Runtime.Serialization;
using System.Windows;

namespace Obnevio.QuickFields.Models
{
    /// <summary>
    /// The main window's placement (restored bounds and state), kept in the user's
    /// application_layout.xml.
    /// </summary>
    [DataContract(Namespace = "")]
    public class WindowLayoutInfo
    {
        [DataMember]
        public double Left { get; set; }

        [DataMember]
        public double Top { get; set; }

        [DataMember]
        public double Width { get; set; }

        [DataMember]
        public double Height { get; set; }

        [DataMember]
        public WindowState WindowState { get; set; }

        /// <summary>
        /// The window's placement; a minimized window is kept as normal.
        /// </summary>
        public static WindowLayoutInfo CreateFromWindow(Window window)
        {
            // A maximized or minimized window reports its current frame, so RestoreBounds is used
            // to keep the normal size it returns to.
            Rect bounds = window.WindowState == WindowState.Normal ? new Rect(window.Left, window.Top, window.Width, window.Height) : window.RestoreBounds;
            // A window closed minimized is saved as Normal, so it does not reopen minimized;
            // Maximized is kept with its restore bounds.
            return new WindowLayoutInfo
            {
                Left = bounds.Left,
                Top = bounds.Top,
                Width = bounds.Width,
                Height = bounds.Height,
                WindowState = window.WindowState == WindowState.Minimized ? WindowState.Normal : window.WindowState
            };
        }

        public void ApplyToWindow(Window window)
        {
            window.Left = Left;
            window.Top = Top;
            window.Width = Width;
            window.Height = Height;
            window.WindowState = WindowState;
        }
    }
}
