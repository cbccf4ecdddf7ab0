// Stands in for the repository SDK's lock extents (Obnevio.RepositoryAccess.LockExtent).
using System;

namespace Obnevio.RepositoryAccess
{
    [Flags]
    public enum LockExtent
    {
        Whole = 1,
        Edoc = 2,
        Annotations = 4,
    }
}
