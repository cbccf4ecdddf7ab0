/*
 * Draws one PDF form field as translucent rectangles over a zoomable page image and answers hit
 * tests for it. The unzoomed rectangles are kept as given. UpdateBound rescales them into a
 * working list, AdjustTopLeftLocation turns that list into top-left corners by subtracting a
 * displacement, and DrawSubject paints at those corners using the scaled sizes.
 * AdjustTopLeftLocation reads the scaled list, so it reflects the zoom of the last UpdateBound
 * call.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Obnevio.QuickFields.Processes.PDF.UI
{
    internal class PDFFieldImageSubject : ImageSubject
    {
        private static readonly Pen fieldSelectingPen = new Pen(Color.DarkGreen, 2.0f);
        private static readonly Pen fieldFocusedPen = new Pen(Color.DarkOliveGreen, 3.0f);
        /// <summary>
        /// Both fills use alpha 156 of 255, so the page underneath stays visible; a disabled field
        /// gets the paler sky blue.
        /// </summary>
        private static readonly Brush fieldDisableBrush = new SolidBrush(Color.FromArgb(156, Color.SkyBlue));
        private static readonly Brush fieldEnableBrush = new SolidBrush(Color.FromArgb(156, Color.DeepSkyBlue));

        private readonly List<RectangleF> orgRectF;
        /// <summary>
        /// Zoomed copy of orgRectF, index-aligned with it and with adjustedPoints; every loop
        /// assumes all three have the same length, which is fixed at construction.
        /// </summary>
        private List<RectangleF> drawRectF;
        private PointF[] adjustedPoints;

        private PDFFieldStatus status;
        private string fieldName;
        private int position;
        internal PDFFieldStatus Status
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
            }
        }

        internal PDFFieldImageSubject(string fieldName, List<RectangleF> orgRectF, PDFFieldStatus status, int position)
        {
            this.fieldName = fieldName;
            this.orgRectF = orgRectF;
            // Copying into a new list lets UpdateBound overwrite entries without touching the
            // caller's list; RectangleF is a struct, so items are copied by value.
            drawRectF = new List<RectangleF>(orgRectF);
            adjustedPoints = new PointF[drawRectF.Count];
            this.status = status;
            this.position = position;
        }

        /// <summary>
        /// Scales from the original rectangle each time, not from the previous result, so repeated
        /// zooms don't compound: at zoom 1.5, (10, 20, 100, 40) becomes (15, 30, 150, 60).
        /// </summary>
        internal override void UpdateBound(double zoomFactor)
        {
            for (int i = 0; i < orgRectF.Count; i++)
            {
                float x = (float)(orgRectF[i].X * zoomFactor);
                float y = (float)(orgRectF[i].Y * zoomFactor);
                float width = (float)(orgRectF[i].Width * zoomFactor);
                float height = (float)(orgRectF[i].Height * zoomFactor);
                drawRectF[i] = new RectangleF(x, y, width, height);
            }
        }

        /// <summary>
        /// Only positions move here; sizes come from drawRectF at draw time. Continuing the
        /// example, a displacement of (5, 10) puts that rectangle's corner at (10, 20).
        /// </summary>
        protected override void AdjustTopLeftLocation(int displacementX, int displacementY)
        {
            for (int i = 0; i < drawRectF.Count; i++)
            {
                float newX = drawRectF[i].X - displacementX;
                float newY = drawRectF[i].Y - displacementY;
                adjustedPoints[i] = new PointF(newX, newY);
            }
        }

        protected override void DrawSubject(Graphics g, bool focused)
        {
            // The fill is drawn first so the selection outline lands on top of it.
            DrawBackGround(g);

            if (Selected)
            {
                for (int i = 0; i < drawRectF.Count; i++)
                {
                    RectangleF rect = drawRectF[i];
                    PointF adjustedPoint = adjustedPoints[i];
                    g.DrawRectangle(focused ? fieldFocusedPen : fieldSelectingPen,
                        adjustedPoint.X, adjustedPoint.Y,
                        rect.Width, rect.Height);
                }
            }
        }

        protected override bool IsHit(int x, int y)
        {
            // Hit testing uses the zoomed rectangles in drawRectF, not the displaced corners in
            // adjustedPoints; any one rectangle containing the point is enough.
            foreach (RectangleF rect in drawRectF)
            {
                if (rect.Contains(x, y))
                    return true;
            }
            return false;
        }

        protected override string GetUniqueName()
        {
            return fieldName;
        }

        protected internal override int Position
        {
            get
            {
                return position;
            }
        }

        protected override void Dispose(bool disposing)
        {

        }

        protected virtual void DrawBackGround(Graphics g)
        {
            Brush brush = Status == PDFFieldStatus.Disable ? fieldDisableBrush : fieldEnableBrush;
            for (int i = 0; i < drawRectF.Count; i++)
            {
                RectangleF rect = drawRectF[i];
                PointF adjustedPoint = adjustedPoints[i];
                g.FillRectangle(brush, adjustedPoint.X, adjustedPoint.Y, rect.Width, rect.Height);
            }
        }
    }
}
