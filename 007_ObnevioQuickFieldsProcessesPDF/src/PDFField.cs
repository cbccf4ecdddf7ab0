using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Drawing;

namespace Obnevio.QuickFields.Processes.PDF
{
    /// <summary>
    /// Represents a Construct Form Field inside a Portable Document Format (PDF) object.
    /// </summary>
    [Serializable]
    public abstract class PDFField : IDisposable
    {
        /// <summary>
        /// Captions longer than 40 characters are cut to 40, for example a 55-character tooltip
        /// keeps its first 40.
        /// </summary>
        private static int MaxCaptionLength = 40;

        private readonly string name = string.Empty;   // The name of the Field
        private readonly string caption = string.Empty;// The caption of the Field
        private PDFFieldType type = PDFFieldType.Unknown;// The type of the Field
        private object fieldData = null;              // The data of the Field
        private List<RectangleF> bound = new List<RectangleF>();
        private int page = 0;
        private int tabOrder = -1;

        protected PDFField(string fieldName, float[] fieldPositions, iTextSharp.text.pdf.AcroFields.Item item)
        {
            this.name = fieldName;
            iTextSharp.text.pdf.PdfObject tuValue = item.GetValue(0).Get(iTextSharp.text.pdf.PdfName.Tu);
            // Keeps the first run of word characters, hyphens and whitespace; for "Name: first"
            // only "Name" remains. The tooltip (TU) is preferred and the field name is the
            // fallback.
            Regex capRegex = new Regex(@"([\w-]+\s*)+");
            if (tuValue != null && tuValue.IsString())
            {
                this.caption = capRegex.Match(tuValue.ToString()).Value.Trim();
            }
            else
            {
                this.caption = capRegex.Match(fieldName).Value.Trim();
            }

            if (this.caption.Length > MaxCaptionLength)
                this.caption = this.caption.Substring(0, MaxCaptionLength);

            GetFieldBound(fieldPositions);


            GetFieldTabOrder(item);
        }

        protected abstract bool FillFieldValueCore(iTextSharp.text.pdf.AcroFields acroFields);
        /// <summary>
        /// Fills the specified Obnevio.QuickFields.Processes.PDF.PDFField with the specified iTextSharp.text.pdf.AcroFields field.
        /// </summary>
        /// <param name="acroFields">Object that represents a collection of Portable Document Format (PDF) filled fields</param>
        /// <returns>If succeed, return true. Otherwise, return false.</returns>
        public bool FillFieldData(iTextSharp.text.pdf.AcroFields acroFields)
        {
            return FillFieldValueCore(acroFields);
        }

        /// <summary>
        /// Gets the type of the Obnevio.QuickFields.Processes.PDF.PDFField.
        /// </summary>
        public PDFFieldType Type
        {
            get { return type; }
            protected set { type = value; }
        }

        /// <summary>
        /// Gets the name of the Obnevio.QuickFields.Processes.PDF.PDFField.
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        public string Caption
        {
            get { return caption; }
        }
        /// <summary>
        /// Gets the one-based page index that the Obnevio.QuickFields.Processes.PDF.PDFField resides in a Portable Document Format (PDF) document.
        /// </summary>
        public int Page
        {
            get { return page; }
        }
        /// <summary>
        /// Gets the Tab Order, which indicates the order in which the Portable Document Format (PDF) fields are navigated when the TAB key is pressed in Adobe Acrobat viewer.
        /// </summary>
        public int TabOrder
        {
            get { return tabOrder; }
        }

        public List<RectangleF> Bound
        {
            get { return bound; }
        }

        /// <summary>
        /// Gets an object that contains information about the specific type of Obnevio.QuickFields.Processes.PDF.PDFField.
        /// </summary>
        /// <devdoc>
        ///     Most of these classes are immutable and won't need to make a deep copy.
        /// </devdoc>
        public object FieldData
        {
            get { return this.fieldData; }
            protected set { this.fieldData = value; }
        }

        private void GetFieldBound(float[] fieldPositions)
        {
            if (fieldPositions.Length == 0)
                return;

            // Positions come in groups of five numbers: page, then the lower-left x and y and the
            // upper-right x and y. The field's page is the page of the first group, and widgets on
            // other pages are skipped.
            page = (int)fieldPositions[0];
            for (int i = 0; i < fieldPositions.Length; i += 5)
            {
                if (fieldPositions[i] != page)
                    continue;
                float xl = fieldPositions[i + 1];
                float yl = fieldPositions[i + 2];
                float xu = fieldPositions[i + 3];
                float yu = fieldPositions[i + 4];
                // height holds the x extent and width the y extent; the rectangle is built with
                // them in that order, its top given by the upper y.
                float height = xu - xl;
                float width = yu - yl;
                bound.Add(new RectangleF(xl, yu, height, width));
            }
        }

        private void GetFieldTabOrder(iTextSharp.text.pdf.AcroFields.Item item)
        {
            // The smallest tab order of all widgets is kept; item must hold at least one widget.
            tabOrder = item.GetTabOrder(0);
            for (int i = 1; i < item.Size; i++)
            {
                int order = item.GetTabOrder(i);
                if (order < tabOrder)
                    tabOrder = order;
            }
        }

        #region IDisposable Members

        public void Dispose()
        { }

        #endregion
    }
}
