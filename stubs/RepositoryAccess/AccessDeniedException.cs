// Stands in for the repository SDK's error AccessDeniedException (Obnevio.RepositoryAccess).
using System;

namespace Obnevio.RepositoryAccess
{
    public class AccessDeniedException : RepositoryException
    {
        public AccessDeniedException(string message)
            : base(message)
        {
        }
    }
}
