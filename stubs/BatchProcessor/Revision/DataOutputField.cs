// Stands in for the designer's session model: DataOutputField, a field and the value an action sets it to.
using System;
using Obnevio.BatchProcessor.ComponentModel;

namespace Obnevio.QuickFields.Processes.Revision
{
    [Serializable]
    public class DataOutputField
    {
        public FieldProperties Field { get; set; }

        public string Value { get; set; }
    }
}
