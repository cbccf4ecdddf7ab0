// Stands in for the designer's session model: DataProcessTrigger, the fields whose change triggers a process.
using System;
using System.Collections.Generic;
using Obnevio.BatchProcessor.ComponentModel;

namespace Obnevio.QuickFields.Processes.Revision
{
    [Serializable]
    public class DataProcessTrigger
    {
        public List<FieldProperties> Fields { get; } = new List<FieldProperties>();
    }
}
