// Stands in for the repository SDK's error RepositoryException (Obnevio.RepositoryAccess).
using System;

namespace Obnevio.RepositoryAccess
{
    public class RepositoryException : Exception
    {
        public RepositoryException(string message)
            : base(message)
        {
        }
    }
}
