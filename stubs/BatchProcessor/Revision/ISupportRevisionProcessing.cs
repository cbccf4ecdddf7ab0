// Stands in for the designer's session model: ISupportRevisionProcessing, an item with revision (real-time)
// processes.
using System.Collections.Generic;

namespace Obnevio.QuickFields.Processes.Revision
{
    public interface ISupportRevisionProcessing
    {
        List<RevisionProcess> RevisionProcesses { get; }
    }
}
