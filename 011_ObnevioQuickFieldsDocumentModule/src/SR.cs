/*
 * Constant navigation names for the multi-document thumbnail view and the single-document view.
 */
using System.Resources;
using System.Runtime.CompilerServices;

namespace Obnevio.QuickFields.DocumentModule
{
    internal static class SR
    {
        public const string MultiDocumentThumbnailNavName = "DocumentsThumbnailView";
        public const string SingleDocumentNavName = "SingleDocumentView";
    }
}
