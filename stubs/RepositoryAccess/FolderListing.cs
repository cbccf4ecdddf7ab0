// Stands in for the repository SDK's folder listing (Obnevio.RepositoryAccess.FolderListing).
using System.Collections.Generic;

namespace Obnevio.RepositoryAccess
{
    public class FolderListing : EntryListingBase
    {
        internal FolderListing(List<Dictionary<SystemColumn, object>> rows)
            : base(rows)
        {
        }
    }
}
