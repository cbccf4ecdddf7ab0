// Stands in for the repository SDK's field definition (Obnevio.RepositoryAccess.FieldInfo), typed with 003's enums.
using System.Collections.Generic;
using Obnevio.QuickFields.Connection;
using Obnevio.RepositoryAccess.Store;

namespace Obnevio.RepositoryAccess
{
    public class FieldInfo
    {
        private readonly FieldRecord record;

        internal FieldInfo(FieldRecord record)
        {
            this.record = record;
        }

        public int Id => record.Id;
        public string Name => record.Name;
        public string Description => record.Description;
        public FieldType FieldType => record.Type;
        public int Length => record.Length;
        public string DefaultValue => record.DefaultValue;
        public bool IsRequired => record.IsRequired;
        public bool IsMultiValue => record.IsMultiValue;
        public string Constraint => record.Constraint;
        public string ConstraintError => record.ConstraintError;
        public FieldFormat Format => record.Format;
        public bool IsIndexed => record.IsIndexed;
        public string FormatPattern => record.FormatPattern;

        /// <summary>The fields whose values choose a dynamic field's choices (empty for other fields).</summary>
        public List<string> GetDependencies()
        {
            return new List<string>(record.Dependencies);
        }

        /// <summary>A dynamic field's choices for the parents' current values (a parent without a value matches
        /// every row).</summary>
        public List<string> GetDynamicValues(IDictionary<string, string> parentValues)
        {
            var result = new List<string>();
            foreach (var row in record.DynamicRows)
            {
                bool match = true;
                for (int i = 0; i < record.Dependencies.Count && i < row.Count - 1; i++)
                {
                    string value;
                    if (parentValues.TryGetValue(record.Dependencies[i], out value) && !string.IsNullOrEmpty(value)
                        && !string.Equals(value, row[i], System.StringComparison.OrdinalIgnoreCase))
                    {
                        match = false;
                    }
                }
                if (match && row.Count > 0 && !result.Contains(row[row.Count - 1]))
                {
                    result.Add(row[row.Count - 1]);
                }
            }
            return result;
        }

        /// <summary>The choices of a list field.</summary>
        public List<string> GetItemList()
        {
            return new List<string>(record.Items);
        }

        public FieldRights GetEffectiveRights()
        {
            return record.IsReadOnly ? FieldRights.Read : FieldRights.Read | FieldRights.Write;
        }
    }
}
