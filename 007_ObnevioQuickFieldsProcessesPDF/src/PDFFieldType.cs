using Obnevio.ComponentModel;

namespace Obnevio.QuickFields.Processes.PDF
{
    /// <summary>
    /// Represents the PDF field type.
    /// </summary>
    public enum PDFFieldType
    {
        /// <summary>
        /// TextBox
        /// </summary>
        [SRDisplayName("PDFFieldType_TextBox")]
        [EnumDesigner(typeof(PDFTextBoxFieldProxy), typeof(PDFFieldProxy))]
        TextBox = 0,

        /// <summary>
        /// PushButton
        /// </summary>
        [SRDisplayName("PDFFieldType_PushButton")]
        PushButton = 1,

        /// <summary>
        /// CheckBox
        /// </summary>
        [SRDisplayName("PDFFieldType_CheckBox")]
        [EnumDesigner(typeof(PDFCheckBoxFieldProxy), typeof(PDFFieldProxy))]
        CheckBox = 2,

        /// <summary>
        /// RadioButton
        /// </summary>
        [SRDisplayName("PDFFieldType_RadioButton")]
        [EnumDesigner(typeof(PDFRadioButtonsFieldProxy), typeof(PDFFieldProxy))]
        RadioButton = 3,

        /// <summary>
        /// DropDownList
        /// </summary>
        [SRDisplayName("PDFFieldType_DropDownList")]
        [EnumDesigner(typeof(PDFDropDownListFieldProxy), typeof(PDFFieldProxy))]
        DropDownList = 4,

        /// <summary>
        /// ListBox
        /// </summary>
        [SRDisplayName("PDFFieldType_ListBox")]
        [EnumDesigner(typeof(PDFListBoxFieldProxy), typeof(PDFFieldProxy))]
        ListBox = 5,

        /// <summary>
        /// PDF Signature
        /// </summary>
        [SRDisplayName("PDFFieldType_Signature")]
        [EnumDesigner(typeof(PDFSignatureFieldProxy), typeof(PDFFieldProxy))]
        Signature = 6,

        /// <summary>
        /// Field read from a PDF form contains a field type not recognizable by QuickFields
        /// </summary>
        [SRDisplayName("PDFFieldType_Unknown")]
        Unknown = 0xff
    }
}
