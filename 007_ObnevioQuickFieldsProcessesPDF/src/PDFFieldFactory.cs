/*
 * Builds one typed field wrapper for a named AcroForm field. The field's iTextSharp type is mapped
 * through PDFFieldTypeConverter, the matching subclass is built from the field's positions and
 * item, and its data is then filled from the same AcroFields. A null result means either no
 * subclass exists for that type or filling failed, and PDFFieldCollection skips such fields.
 */
using iTextSharp.text.pdf;

namespace Obnevio.QuickFields.Processes.PDF
{
    public static class PDFFieldFactory
    {
        public static PDFField CreatePDFField(string fieldName, AcroFields acroFields, AcroFields.Item item)
        {
            PDFFieldType pdfFType = PDFFieldTypeConverter.ToWorkflowType(acroFields.GetFieldType(fieldName));
            float[] fieldPositions = acroFields.GetFieldPositions(fieldName);

            PDFField field = null;

            // Unknown, and any type without a case, falls to the default branch and leaves field
            // null, so no fill is attempted.
            switch( pdfFType )
            {
                case PDFFieldType.TextBox:
                    field = new PDFTextBoxField(fieldName, fieldPositions, item);
                    break;
                case PDFFieldType.PushButton:
                    field = new PDFPushButtonField(fieldName, fieldPositions, item);
                    break;
                case PDFFieldType.CheckBox:
                    field = new PDFCheckBoxField(fieldName, fieldPositions, item);
                    break;
                case PDFFieldType.RadioButton:
                    field = new PDFRadioButtonsField(fieldName, fieldPositions, item);
                    break;
                case PDFFieldType.DropDownList:
                    field = new PDFDropDownListField(fieldName, fieldPositions, item);
                    break;
                case PDFFieldType.ListBox:
                    field = new PDFListBoxField(fieldName, fieldPositions, item);
                    break;
                case PDFFieldType.Signature:
                    field = new PDFSignatureField(fieldName, fieldPositions, item);
                    break;
                default:
                    break;
            }

            if (field != null)
            {
                // A field whose FillFieldData returns false is dropped instead of being returned
                // half-filled. One example is a non-editable drop-down list that has no options.
                if (!field.FillFieldData(acroFields))
                    field = null;
            }

            return field;
        }
    }
}
