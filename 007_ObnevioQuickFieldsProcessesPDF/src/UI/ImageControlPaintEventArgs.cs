/*
 * Carries what an ImageControl paint handler needs to draw over the image: the Graphics surface
 * and the image's top-left offset, which is exposed as DisplacementX and DisplacementY.
 */
using System;
using System.Drawing;

namespace Obnevio.QuickFields.Processes.PDF.UI
{
    public class ImageControlPaintEventArgs : System.EventArgs
    {
        private Point imageTopLeft;
        private Graphics g;

        /// <summary>
        /// Initialize a new instance of the ImagePaintEvent Arg class.
        /// </summary>
        /// <param name="g">Graphics</param>
        /// <param name="imageTopLeft">image top left.</param>
        public ImageControlPaintEventArgs(Graphics g, Point imageTopLeft)
        {
            // ImageSubjectCollection hands this surface and both displacements to each subject's
            // DrawSubject.
            this.g = g;
            this.imageTopLeft = imageTopLeft;
        }

        public Graphics Graphics
        {
            get
            {
                return this.g;
            }
        }

        public int DisplacementX
        {
            get
            {
                return this.imageTopLeft.X;
            }
        }

        public int DisplacementY
        {
            get
            {
                return this.imageTopLeft.Y;
            }
        }
    }
}
