// Stands in for the designer's session model: DataRevisionProcess, a revision process triggered by field changes
// that runs an action.
using System;

namespace Obnevio.QuickFields.Processes.Revision
{
    [Serializable]
    public class DataRevisionProcess : RevisionProcess
    {
        public DataProcessTrigger Trigger { get; set; } = new DataProcessTrigger();

        public object Action { get; set; }
    }
}
