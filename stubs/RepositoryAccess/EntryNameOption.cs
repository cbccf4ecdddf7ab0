// Stands in for the repository SDK's name-conflict options (Obnevio.RepositoryAccess.EntryNameOption).
using System;

namespace Obnevio.RepositoryAccess
{
    [Flags]
    public enum EntryNameOption
    {
        Default = 0,
        OverwriteExisting = 1,
        MakeNameUnique = 2,
    }
}
