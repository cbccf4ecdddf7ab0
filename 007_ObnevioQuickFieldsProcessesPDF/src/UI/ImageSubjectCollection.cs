/*
 * Holds the subjects drawn on an ImageControl and tracks which are selected, by name, plus the
 * Position of the focused one. Once attached, the host's paint, select-mode mouse-down, select-all
 * and zoom events drive it: painting draws each subject with the displacement and a focus flag,
 * zoom changes rebound each subject, and clicks change Selected flags. Every Selected change made
 * here is followed by UpdateSubjectSelected, so the name list follows the flags. Dispose disposes
 * and clears the subjects and unhooks the paint, mouse-down and zoom handlers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using System.Collections;

namespace Obnevio.QuickFields.Processes.PDF.UI
{
    /// <summary>
    /// Collection of image subjects
    /// </summary>
    internal class ImageSubjectCollection : IEnumerable<ImageSubject>, IDisposable
    {
        /// <summary>
        /// The ImageControl last passed to either attach method; both overwrite it, and
        /// DetachEvents and Dispose unsubscribe from it.
        /// </summary>
        private ImageControl host;

        /// <summary>
        /// A read-only view of the selected names, in the order they became selected;
        /// SetSelectedSubjects accepts the same names.
        /// </summary>
        internal ReadOnlyCollection<string> SelectedSubjects
        {
            get { return this.selectedSubjects.AsReadOnly(); }
        }

        /// <summary>
        /// InternalCollection of image subjects
        /// </summary>
        private List<ImageSubject> imageSubjects = new List<ImageSubject>();

        /// <summary>
        /// Names of the subjects that are selected
        /// </summary>
        private List<string> selectedSubjects = new List<string>();

        /// <summary>
        /// Position of the focused subject, or -1 for none; it is the anchor for shift-click
        /// ranges, and ImagePaint compares each subject's Position to it.
        /// </summary>
        private int focusedPosition = -1;

        /// <summary>
        /// Initialize a new instance of the ImageSubjectCollection class
        /// </summary>
        internal ImageSubjectCollection()
        {
        }

        /// <summary>
        /// Subscribes only to zoom changes, apart from AttachEvents; a null host is ignored and
        /// keeps any earlier host.
        /// </summary>
        internal void AttachZoomFactorChangedEvent(ImageControl host)
        {
            if (host != null)
            {
                this.host = host;
                this.host.ZoomFactorChanged += this.ZoomFactorChanged;
            }
        }

        /// <summary>
        /// A null host is ignored and keeps any earlier host.
        /// </summary>
        internal void AttachEvents(ImageControl host)
        {
            if (host != null)
            {
                this.host = host;
                this.host.ImagePaint += this.ImagePaint;
                this.host.MouseDownSelectMode += this.MouseDownSelectMode;
                this.host.SelectAll += this.SelectAll;
            }
        }

        internal void DetachEvents()
        {
            if (this.host != null)
            {
                this.host.ImagePaint -= this.ImagePaint;
                this.host.MouseDownSelectMode -= this.MouseDownSelectMode;
                this.host.SelectAll -= this.SelectAll;
            }
        }

        internal void Add(ImageSubject item)
        {
            this.imageSubjects.Add(item);
        }

        /// <summary>
        /// Each subject is selected exactly when its name is in subjectNames. Focus goes to the
        /// subject named focusedField if it is now selected, else -1; with no such name, focus is
        /// unchanged. Example: names {"A","B"}, focusedField "B" at Position 3 gives A and B
        /// selected and focus 3.
        /// </summary>
        internal void SetSelectedSubjects(ReadOnlyCollection<string> subjectNames, string focusedField)
        {
            foreach (var subject in this.imageSubjects)
            {
                subject.Selected = subjectNames.Contains(subject.GetSubjectName());
                if (subject.GetSubjectName() == focusedField)
                {
                    this.focusedPosition = subject.Selected ? subject.Position : -1;
                }
                this.UpdateSubjectSelected(subject);
            }
        }

        /// <summary>
        /// Focus is left as it was.
        /// </summary>
        private void SelectAll(object sender, EventArgs e)
        {
            // just draw them that way.
            foreach (var subject in this.imageSubjects)
            {
                subject.Selected = true;
                this.UpdateSubjectSelected(subject);
            }
        }

        private void MouseDownSelectMode(object sender, ImageControlMouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // The equality test means Shift alone; Shift+Control falls to the else branch.
                // Example: focus at 2, shift-click on Position 5 selects 2..5 and clears the rest;
                // focus stays 2, so later shift-clicks range from the same anchor.
                if (Control.ModifierKeys == Keys.Shift && this.focusedPosition != -1)
                {
                    foreach (var subject in this.imageSubjects)
                    {
                        if (subject.IsHit(e.X, e.Y, e.DisplacementX, e.DisplacementY))
                        {
                            // if shift key is pressed, reselect from (focusPosition to current selected)

                            foreach (var selectedSubject in this.imageSubjects)
                            {
                                selectedSubject.Selected = IsBetween(
                                        selectedSubject.Position, this.focusedPosition, subject.Position);
                                this.UpdateSubjectSelected(selectedSubject);
                            }
                            e.Handled = true;
                            break;
                        }
                    }
                    // this stops the user from shift selecting after clicking on an empty space
                    if (!e.Handled)
                    {
                        // e.Handled starts false, so reaching here means no subject was hit:
                        // everything is cleared and shift-ranging stops until a new focus is set.
                        this.focusedPosition = -1;
                        e.Handled = true;
                        foreach (var subject in this.imageSubjects)
                        {
                            subject.Selected = false;
                            this.UpdateSubjectSelected(subject);
                        }
                    }
                }
                else
                {
                    // A click without Control drops focus first, so a click on empty space leaves
                    // none; Control keeps focus and other selections.
                    if (Control.ModifierKeys != Keys.Control)
                    {
                        this.focusedPosition = -1;
                    }
                    foreach (var subject in this.imageSubjects)
                    {
                        if (subject.IsHit(e.X, e.Y, e.DisplacementX, e.DisplacementY))
                        {
                            // Control-click on a selected subject deselects it; any other hit
                            // selects it. There is no break, so overlapping hits are all handled
                            // and the last one left selected takes focus.
                            subject.Selected = subject.Selected && Control.ModifierKeys == Keys.Control ? false : true;
                            if (subject.Selected)
                            {
                                this.focusedPosition = subject.Position;
                            }
                            e.Handled = true;
                        }
                        else if (Control.ModifierKeys != Keys.Control)
                        {
                            // Without Control, subjects not under the pointer are cleared, giving
                            // a single selection.
                            subject.Selected = false;
                        }
                        this.UpdateSubjectSelected(subject);
                    }
                }
            }
            else if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                // if right clicking on a selected field, keep things as they are.
                bool foundFocusedField = false;
                // Right-click on a selected subject keeps the selection and only moves focus to
                // it.
                foreach (var subject in this.imageSubjects)
                {
                    if (subject.IsHit(e.X, e.Y, e.DisplacementX, e.DisplacementY) && subject.Selected)
                    {
                        foundFocusedField = true;
                        this.focusedPosition = subject.Position;
                        e.Handled = true;
                        break;
                    }
                }
                if (!foundFocusedField)
                {
                    // Otherwise the selection becomes the subjects under the pointer, or nothing
                    // on empty space; e.Handled is not set here.
                    this.focusedPosition = -1;
                    foreach (var subject in this.imageSubjects)
                    {
                        subject.Selected = subject.IsHit(e.X, e.Y, e.DisplacementX, e.DisplacementY) ? true : false;
                        if (subject.Selected)
                        {
                            this.focusedPosition = subject.Position;
                        }
                        this.UpdateSubjectSelected(subject);
                    }
                }
            }
        }

        /// <summary>
        /// Inclusive range test in either order: IsBetween(4, 6, 2) checks 2 &lt;= 4 &lt;= 6 and is
        /// true; with i1 == i2 only that value matches.
        /// </summary>
        private static bool IsBetween(int value, int i1, int i2)
        {
            if (i1 < i2)
            {
                return (value >= i1 && value <= i2);
            }
            else
            {
                // reversed
                return (value >= i2 && value <= i1);
            }
        }

        /// <summary>
        /// Each subject recomputes its bounds for the new zoom factor.
        /// </summary>
        private void ZoomFactorChanged(object sender, ChangedEventArgs<double> e)
        {
            if (this.imageSubjects != null)
            {
                foreach (var subject in this.imageSubjects)
                {
                    subject.UpdateBound(e.NewValue);
                }
            }
        }
        /// <summary>
        /// Paint image subjects
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">ImageControlPaintEventArgs</param>
        private void ImagePaint(object sender, ImageControlPaintEventArgs e)
        {
            foreach (ImageSubject subject in this.imageSubjects)
            {
                // Each subject shifts its top-left by the displacement before drawing; it draws as
                // focused when its Position equals focusedPosition.
                subject.DrawSubject(e.Graphics, e.DisplacementX, e.DisplacementY, subject.Position == this.focusedPosition);
            }
        }

        /// <summary>
        /// Adds the name when selected and absent, and removes it when cleared, so the list never
        /// holds duplicates; subjects sharing a name share one entry.
        /// </summary>
        private void UpdateSubjectSelected(ImageSubject subject)
        {
            string name = subject.GetSubjectName();
            if (subject.Selected)
            {
                if (!this.selectedSubjects.Contains(name))
                {
                    this.selectedSubjects.Add(name);
                }
            }
            else
            {
                if (this.selectedSubjects.Contains(name))
                {
                    this.selectedSubjects.Remove(name);
                }
            }
        }

        /// <summary>
        /// Gets an enumerator for the image subjects.
        /// </summary>
        /// <returns>Enumerator for the image subjects</returns>
        public IEnumerator<ImageSubject> GetEnumerator()
        {
            return this.imageSubjects.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.imageSubjects.GetEnumerator();
        }

        /// <summary>
        /// Dispose the resources of the image subjects
        /// </summary>
        public void Dispose()
        {
            // Subjects are disposed and then cleared, so later paints draw nothing; host is set to
            // null, so a later DetachEvents does nothing.
            foreach (ImageSubject subject in this.imageSubjects)
            {
                subject.Dispose();
            }
            this.imageSubjects.Clear();
            if (this.host != null)
            {
                this.host.ImagePaint -= this.ImagePaint;
                this.host.MouseDownSelectMode -= this.MouseDownSelectMode;
                this.host.ZoomFactorChanged -= this.ZoomFactorChanged;
                this.host = null;
            }
        }
    }
}
