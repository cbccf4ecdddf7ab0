// Stands in for the repository SDK's error DuplicateObjectException (Obnevio.RepositoryAccess).
using System;

namespace Obnevio.RepositoryAccess
{
    public class DuplicateObjectException : RepositoryException
    {
        public DuplicateObjectException(string message)
            : base(message)
        {
        }
    }
}
