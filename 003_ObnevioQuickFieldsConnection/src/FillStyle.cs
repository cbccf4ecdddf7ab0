/*
 * Fill modes for shapes; Solid takes the implicit value 1.
 */
namespace Obnevio.QuickFields.Connection
{
    public enum FillStyle
    {
        [QFDisplayNameAttribute("None")] None = 0,
        [QFDisplayNameAttribute("Solid")] Solid
    }
}
