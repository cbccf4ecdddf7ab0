/*
 * Lists three update kinds (image, zoom and rotation), visible only inside this assembly.
 */
namespace Obnevio.QuickFields.DocumentModule.Views
{
    internal enum UpdateState
    {
        UpdateImage,
        UpdateZoom,
        RotateImage
    }
}
