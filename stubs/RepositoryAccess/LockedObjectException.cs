// Stands in for the repository SDK's error LockedObjectException (Obnevio.RepositoryAccess).
using System;

namespace Obnevio.RepositoryAccess
{
    public class LockedObjectException : RepositoryException
    {
        public LockedObjectException(string message)
            : base(message)
        {
        }
    }
}
