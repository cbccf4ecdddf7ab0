// Stands in for the batch-processing designer (host program): AddInExecutionSource, why the designer runs an add-in.
using System;

namespace Obnevio.BatchProcessor
{
    [Flags]
    public enum AddInExecutionSource
    {
        None = 0,
        SessionOpen = 1,
        PostDeserialize = 2,
        Migration = 4,
        Request = 8
    }
}
