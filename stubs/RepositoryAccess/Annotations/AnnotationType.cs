// Stands in for the repository SDK's annotation kinds (Obnevio.RepositoryAccess.AnnotationType).
namespace Obnevio.RepositoryAccess
{
    public enum AnnotationType
    {
        Highlight,
        Redaction,
        Strikeout,
        Underline,
        Note,
        Attachment,
        Text,
        Image,
        Line,
        Rectangle,
        Polyline,
        Callout,
        Stamp,
        FreeHand,
    }
}
