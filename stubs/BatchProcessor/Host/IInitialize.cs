// Stands in for the batch-processing designer (host program): IInitialize, handed the host's services and the
// item before an add-in runs.
using System;

namespace Obnevio.BatchProcessor
{
    public interface IInitialize
    {
        void Initialize(IServiceProvider provider, object value);
    }
}
