// Stands in for the repository SDK's field rights (Obnevio.RepositoryAccess.FieldRights).
using System;

namespace Obnevio.RepositoryAccess
{
    [Flags]
    public enum FieldRights
    {
        None = 0,
        Read = 1,
        Write = 2,
    }
}
