using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using System.Collections.ObjectModel;

namespace Obnevio.QuickFields.Processes.PDF
{
    /// <summary>
    /// Forms a Constuct Fields Collection
    /// </summary>
    /// <seealso cref="PDFField"/>
    public class PDFFieldCollection : IEnumerable<PDFField>, IDisposable
    {
        private iTextSharp.text.pdf.PdfReader reader;
        private List<PDFField> fields = new List<PDFField>();
        private List<string> fieldsName = new List<string>();

        /// <summary>
        /// Gets number of fields in the Obnevio.QuickFields.Processes.PDF.PDFFieldCollection.
        /// </summary>
        public int Count
        {
            get { return fields.Count; }
        }

        /// <summary>
        /// Gets a read-only collection that contains all the names of the fields of the Obnevio.QuickFields.Processes.PDF.PDFFieldCollection.
        /// </summary>
        public ReadOnlyCollection<string> FieldsName
        {
            get { return fieldsName.AsReadOnly(); }
        }

        protected PDFFieldCollection() : this(string.Empty, new List<PDFFieldType>(), null)
        {
        }

        /// <summary>
        /// Create a PDFFieldCollection.
        /// </summary>
        /// <param name="pdfFile">The string that containing the name of the Portable Document Format (PDF) file.</param>
        /// <param name="escapedTypes">
        /// A list of <see cref="PDFFieldType"/> that newly created PDF fields will not belong to any of the types.
        /// </param>
        public PDFFieldCollection(string pdfFile, List<PDFFieldType> escapedTypes, byte[] password)
        {
            // A missing file or empty path gives an empty collection instead of an error.
            if (!string.IsNullOrEmpty(pdfFile) && File.Exists(pdfFile))
            {
                try
                {
                    this.reader = new iTextSharp.text.pdf.PdfReader(pdfFile, password);
                    iTextSharp.text.pdf.AcroFields af = this.reader.AcroFields;
                    foreach (var de in af.Fields)
                    {
                        string fieldname = de.Key;
                        PDFFieldType type = PDFFieldTypeConverter.ToWorkflowType(af.GetFieldType(fieldname));
                        // Field types listed in escapedTypes are skipped before any field object
                        // is built.
                        if (escapedTypes.Contains(type))
                            continue;

                        PDFField field = PDFFieldFactory.CreatePDFField(fieldname, af, (iTextSharp.text.pdf.AcroFields.Item)de.Value);
                        // The factory returns null for unsupported types and for fields whose data
                        // could not be read; these are left out of both lists, so fields and
                        // fieldsName stay the same length and order.
                        if (field == null)
                            continue;

                        fields.Add(field);
                        fieldsName.Add(field.Name);
                    }
                }
                catch (IOException ioExc)
                {
                    // iTextSharp reports a non-PDF file with this message; it is turned into a
                    // localized error, and other IO errors are rethrown.
                    if (ioExc.Message == "PDF header signature not found.")
                        throw new Exception(Resources.PDF_NotPDFError);
                    else
                        throw ioExc;
                }
            }
        }


        #region IEnumerable<PDFField> Members

        /// <returns>A System.Collections.IEnumerator object that be used to iterate a collection.</returns>
        public IEnumerator<PDFField> GetEnumerator()
        {
            foreach (PDFField field in fields)
            {
                yield return field;
            }
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return fields.GetEnumerator();
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            foreach (PDFField field in fields)
            {
                field.Dispose();
            }
            fields.Clear();

            // The reader stays open for the collection's lifetime and is closed only here.
            if (this.reader != null)
                this.reader.Close();
        }

        #endregion
    }
}
