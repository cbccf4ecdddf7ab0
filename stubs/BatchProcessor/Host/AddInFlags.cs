// Stands in for the batch-processing designer (host program): AddInFlags.
using System;

namespace Obnevio.BatchProcessor
{
    [Flags]
    public enum AddInFlags
    {
        None = 0
    }
}
