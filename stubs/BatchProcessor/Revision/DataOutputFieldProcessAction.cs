// Stands in for the designer's session model: DataOutputFieldProcessAction, an action that sets fields.
using System;
using System.Collections.Generic;

namespace Obnevio.QuickFields.Processes.Revision
{
    [Serializable]
    public class DataOutputFieldProcessAction
    {
        public List<DataOutputField> OutputFields { get; } = new List<DataOutputField>();
    }
}
