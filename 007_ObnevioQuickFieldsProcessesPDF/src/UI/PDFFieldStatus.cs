namespace Obnevio.QuickFields.Processes.PDF.UI
{
    /// <summary>
    /// The PDF field status.
    /// </summary>
    public enum PDFFormFieldEditMode
    {
        /// <summary>
        /// Only be editable from FieldReader
        /// </summary>
        ForFieldReader = 0,

        /// <summary>
        /// Only be editable from the field adding dialog, 
        /// </summary>
        ForFieldAdding = 1
    }

    /// <summary>
    /// The PDF field status.
    /// </summary>
    public enum PDFFieldStatus
    {
        /// <summary>
        /// Disable, indicating the field is immediately hidden.
        /// </summary>
        Disable = 0,

        /// <summary>
        /// Enable, indicating the field is immediately visible.
        /// </summary>
        Enable
    }
}
