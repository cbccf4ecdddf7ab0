/*
 * Translates the integer field-type constants of iTextSharp AcroFields into the PDFFieldType
 * enumeration used by the factory and the collection. Every value without its own case,
 * FIELD_TYPE_NONE included, becomes Unknown.
 */
namespace Obnevio.QuickFields.Processes.PDF
{
    /// <summary>
    /// Converts iTextSharp field type values to Obnevio.QuickFields.Processes.PDF.PDFFieldType.
    /// </summary>
    class PDFFieldTypeConverter
    {
        public static PDFFieldType ToWorkflowType(int pdfFieldType)
        {
            switch (pdfFieldType)
            {
                case iTextSharp.text.pdf.AcroFields.FIELD_TYPE_CHECKBOX:
                    return PDFFieldType.CheckBox;

                case iTextSharp.text.pdf.AcroFields.FIELD_TYPE_COMBO:
                    return PDFFieldType.DropDownList;

                case iTextSharp.text.pdf.AcroFields.FIELD_TYPE_LIST:
                    return PDFFieldType.ListBox;

                case iTextSharp.text.pdf.AcroFields.FIELD_TYPE_PUSHBUTTON:
                    return PDFFieldType.PushButton;

                case iTextSharp.text.pdf.AcroFields.FIELD_TYPE_RADIOBUTTON:
                    return PDFFieldType.RadioButton;

                case iTextSharp.text.pdf.AcroFields.FIELD_TYPE_SIGNATURE:
                    return PDFFieldType.Signature;

                case iTextSharp.text.pdf.AcroFields.FIELD_TYPE_TEXT:
                    return PDFFieldType.TextBox;

                // PDFFieldFactory has no case for Unknown, so fields mapped here produce no
                // PDFField and are left out of the collection.
                case iTextSharp.text.pdf.AcroFields.FIELD_TYPE_NONE:
                default:
                    return PDFFieldType.Unknown;
            }
        }
    }
}
