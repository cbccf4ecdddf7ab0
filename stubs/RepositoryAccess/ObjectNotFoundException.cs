// Stands in for the repository SDK's error ObjectNotFoundException (Obnevio.RepositoryAccess).
using System;

namespace Obnevio.RepositoryAccess
{
    public class ObjectNotFoundException : RepositoryException
    {
        public ObjectNotFoundException(string message)
            : base(message)
        {
        }
    }
}
