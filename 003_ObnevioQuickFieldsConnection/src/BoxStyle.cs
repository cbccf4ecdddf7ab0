/*
 * Shapes a box can be drawn as, each paired with a display name.
 */
namespace Obnevio.QuickFields.Connection
{
    public enum BoxStyle
    {
        [QFDisplayNameAttribute("Rectangle")] Rectangle = 0,
        [QFDisplayNameAttribute("Ellipse")] Ellipse = 1,
        [QFDisplayNameAttribute("Rounded Rectangle")] RoundedRectangle = 2
    }
}
