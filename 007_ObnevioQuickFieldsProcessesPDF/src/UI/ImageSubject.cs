using System;
using System.Windows.Forms;
using System.Drawing;

namespace Obnevio.QuickFields.Processes.PDF.UI
{
    /// <summary>
    /// Represent an Subject being displayed in the image control paint surface
    /// </summary>
    internal abstract class ImageSubject : IDisposable, IImageSubjectIndentifier
    {
        /// <summary>
        /// Initialize a new instance of the Image subject class
        /// </summary>
        protected ImageSubject()
        {
        }

        /// <summary>
        /// Recomputes the subject's bounds for a zoom factor; ImageSubjectCollection calls it on
        /// every zoom change.
        /// </summary>
        internal abstract void UpdateBound(double zoomFactor);

        protected abstract void AdjustTopLeftLocation(int displacementX, int displacementY);

        /// <summary>
        /// Gets or sets whether the subject is selected or not.
        /// </summary>
        internal bool Selected { get; set; }

        /// <summary>
        /// paints the subject on the graphics surface.
        /// </summary>
        /// <param name="g">Graphics surface</param>
        /// <param name="displacementX">Horizontal Displacement</param>
        /// <param name="displacementY">Vertical Displacement</param>
        /// <param name="focused">Indicates whether the bookmark has focus</param>
        internal void DrawSubject(Graphics g, int displacementX, int displacementY, bool focused)
        {
            // The location is moved by the current displacement before every draw, so scrolling is
            // applied on each paint.
            this.AdjustTopLeftLocation(displacementX, displacementY);
            this.DrawSubject(g, focused);
        }

        protected abstract void DrawSubject(Graphics g, bool focused);

        /// <summary>
        /// Check to see where a point lies.
        /// </summary>
        /// <param name="x">Horizonal Point</param>
        /// <param name="y">Vertical Point</param>
        /// <param name="displacementX">Horizontal Displacement</param>
        /// <param name="displacementY">Vertical Displacement</param>
        /// <returns>Return true if a point lies in the bounds of the bookmark</returns>
        internal bool IsHit(int x, int y, int displacementX, int displacementY)
        {
            // The displacement is added to the mouse point before the hit test, so subclasses test
            // in image coordinates.
            return this.IsHit(x + displacementX, y + displacementY);
        }

        protected abstract bool IsHit(int x, int y);

        /// <summary>
        /// Dispose of Resources being used
        /// </summary>
        protected abstract void Dispose(bool disposing);

        /// <summary>
        /// Creates an identifier that is unique for the subject
        /// </summary>
        /// <returns>Identifier that is unique for the subject</returns>
        protected virtual string GetUniqueName()
        {
            // The default name is ToString(); subclasses that do not override it can share a name,
            // and selection is tracked by name.
            return this.ToString();
        }

        /// <summary>
        /// Gets the position that the subject appears at.
        /// </summary>
        protected internal virtual int Position
        {
            get
            {
                // -1 means no position and matches the collection's "no focus" value, so range
                // selection and focus drawing depend on subclasses overriding this.
                return -1;
            }
        }

        /// <summary>
        /// Gets the identifier that is unique for the subject
        /// </summary>
        public string GetSubjectName()
        {
            return this.GetUniqueName();
        }

        /// <summary>
        /// Dispose of resources being used
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }
    }
}
