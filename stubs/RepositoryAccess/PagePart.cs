// Stands in for the repository SDK's page parts (Obnevio.RepositoryAccess.PagePart).
namespace Obnevio.RepositoryAccess
{
    public enum PagePart
    {
        Image,
        Text,
        Locations,
    }
}
