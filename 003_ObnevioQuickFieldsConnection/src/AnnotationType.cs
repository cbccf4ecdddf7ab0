/*
 * Gives each annotation kind a fixed integer code and a display name through
 * QFDisplayNameAttribute.
 */
namespace Obnevio.QuickFields.Connection
{
    public enum AnnotationType
    {
        /// <summary>
        /// The codes are explicit and leave gaps (1, 3, 5 and 7 are unused), so any code already
        /// stored or sent elsewhere must keep these exact numbers; renumbering a member would make
        /// that code mean a different annotation.
        /// </summary>
        [QFDisplayNameAttribute("Highlight")] Highlight = 0,
        [QFDisplayNameAttribute("Redaction")] Redaction = 2,
        [QFDisplayNameAttribute("Strikethrough")] Strikethrough = 4,
        [QFDisplayNameAttribute("Underline")] Underline = 6,
        [QFDisplayNameAttribute("Sticky Note")] StickyNote = 8,
        [QFDisplayNameAttribute("Attachment")] Attachment = 9,
        [QFDisplayNameAttribute("Textbox")] TextBox = 10,
        [QFDisplayNameAttribute("Image")] Image = 11,
        [QFDisplayNameAttribute("Line")] Line = 12,
        [QFDisplayNameAttribute("Rectangle")] Rectangle = 13,
        [QFDisplayNameAttribute("Polygon")] Polygon = 14,
        [QFDisplayNameAttribute("Callout Text")] CalloutText = 15,
        [QFDisplayNameAttribute("Stamp")] Stamp = 16,
        [QFDisplayNameAttribute("Freehand")] FreeHand = 17,
    }
}
