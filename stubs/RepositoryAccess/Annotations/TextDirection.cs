// Stands in for the repository SDK's text directions (Obnevio.RepositoryAccess.TextDirection).
namespace Obnevio.RepositoryAccess
{
    public enum TextDirection
    {
        Horizontal,
        Vertical,
        UpSideDown,
        Vertical270,
    }
}
