using System.Windows.Forms;
using System.Drawing;

namespace Obnevio.QuickFields.Processes.PDF.UI
{
    /// <summary>
    /// Specialized MouseEventArgs for image control
    /// </summary>
    public class ImageControlMouseEventArgs : MouseEventArgs
    {
        /// <summary>
        /// Holds the image offset in the scroll area, exposed as DisplacementX and DisplacementY.
        /// </summary>
        private Point imageTopLeft;
        private bool handled;

        /// <summary>
        /// Initialize a new instant of the MouseEventArgs class.
        /// </summary>
        /// <param name="button">MouseButton</param>
        /// <param name="clicks">The numbers of time a mouse buttion was clicked.</param>
        /// <param name="x">Mouse X</param>
        /// <param name="y">Mouse Y</param>
        /// <param name="delta">The rone wheel</param>
        /// <param name="imageTopLeft">Image top left point</param>
        public ImageControlMouseEventArgs(MouseButtons button, int clicks,
            int x, int y, int delta, Point imageTopLeft)
            : base(button, clicks, x, y, delta)
        {
            this.imageTopLeft = imageTopLeft;
            // Each event starts unhandled, and handlers set Handled once they act on the click.
            this.handled = false;
        }

        /// <summary>
        /// Gets the X Displacement between the image and AutoScrollArea.
        /// </summary>
        public int DisplacementX
        {
            get
            {
                return this.imageTopLeft.X;
            }
        }

        /// <summary>
        /// Gets the Y Displacement between the image and AutoScrollArea.
        /// </summary>
        public int DisplacementY
        {
            get
            {
                return this.imageTopLeft.Y;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this MouseEvent has been handled.
        /// </summary>
        public bool Handled
        {
            get
            {
                return this.handled;
            }
            set
            {
                this.handled = value;
            }
        }
    }
}
