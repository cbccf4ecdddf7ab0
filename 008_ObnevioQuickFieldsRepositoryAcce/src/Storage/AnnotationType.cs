namespace Obnevio.QuickFields.RepositoryAccess.Storage
{
    /// <summary>
    /// The annotation kinds of the legacy annotation XML that AnnotationStorer reads (its Type attribute). The numbers
    /// are those of Connection.AnnotationType, which AnnotationConverter reads from the same XML.
    /// </summary>
    internal enum AnnotationType
    {
        Highlight = 0,
        Redaction = 2,
        Strikeout = 4,
        Underline = 6,
        Note = 8,
        Attachment = 9,
        TextBox = 10,
        Image = 11,
        Line = 12,
        Rectangle = 13,
        Polyline = 14,
        Callout = 15,
        Stamp = 16,
        Freehand = 17,
    }
}
