/*
 * Maps a PDFFieldType value to a new proxy of the matching concrete class, passing the name,
 * caption, page and tab order to its constructor.
 */
namespace Obnevio.QuickFields.Processes.PDF
{
    /// <summary>
    /// A factory to create PDF field proxy.
    /// </summary>
    public static class PDFFieldProxyFactory
    {
        public static PDFFieldProxy CreatePDFFieldProxy(string fieldName, string caption, PDFFieldType fieldType, int page, int tabOrder)
        {
            // Stays null for any type without a case below, and that null is returned.
            PDFFieldProxy fieldProxy = null;
            switch (fieldType)
            {
                case PDFFieldType.CheckBox:
                    fieldProxy = new PDFCheckBoxFieldProxy(fieldName, caption, page, tabOrder);
                    break;
                case PDFFieldType.DropDownList:
                    fieldProxy = new PDFDropDownListFieldProxy(fieldName, caption, page, tabOrder);
                    break;
                case PDFFieldType.ListBox:
                    fieldProxy = new PDFListBoxFieldProxy(fieldName, caption, page, tabOrder);
                    break;
                case PDFFieldType.RadioButton:
                    fieldProxy = new PDFRadioButtonsFieldProxy(fieldName, caption, page, tabOrder);
                    break;
                case PDFFieldType.Signature:
                    fieldProxy = new PDFSignatureFieldProxy(fieldName, caption, page, tabOrder);
                    break;
                case PDFFieldType.TextBox:
                    fieldProxy = new PDFTextBoxFieldProxy(fieldName, caption, page, tabOrder);
                    break;
            }

            return fieldProxy;
        }
    }
}
