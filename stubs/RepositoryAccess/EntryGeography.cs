// Stands in for the repository SDK's geographic data of an entry (Obnevio.RepositoryAccess.EntryGeography).
namespace Obnevio.RepositoryAccess
{
    public class EntryGeography
    {
        public byte[] GeoObject { get; set; }

        public string Text { get; set; }
    }
}
