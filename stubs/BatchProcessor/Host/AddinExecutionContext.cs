// Stands in for the batch-processing designer (host program): AddinExecutionContext, what the designer hands an
// add-in's Execute: why it runs and a property dictionary both sides read and write.
using System.Collections.Generic;

namespace Obnevio.BatchProcessor
{
    public class AddinExecutionContext
    {
        public AddinExecutionContext(AddInExecutionSource source)
        {
            Source = source;
        }

        public AddInExecutionSource Source { get; private set; }

        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();

        public bool HasExecutionSource(AddInExecutionSource source)
        {
            return (Source & source) == source;
        }
    }
}
