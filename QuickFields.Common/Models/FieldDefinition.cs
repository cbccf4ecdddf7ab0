using System.Collections.Generic;
using Obnevio.QuickFields.Configuration;

namespace Obnevio.QuickFields.Models
{
    /// <summary>
    /// A field as the client shows and validates it.
    /// </summary>
    public class FieldDefinition
    {
        public FieldDefinition()
        {
        }

        /// <summary>A copy of another definition (the list values are copied too).</summary>
        public FieldDefinition(FieldDefinition other)
        {
            foreach (var property in typeof(FieldDefinition).GetProperties())
            {
                if (property.CanWrite)
                {
                    property.SetValue(this, property.GetValue(other));
                }
            }
            ListValues = other.ListValues == null ? null : new List<string>(other.ListValues);
        }

        /// <summary>The most characters a value may have (0: no limit).</summary>
        public int Size { get; set; }

        public string Name { get; set; }

        public FieldType Type { get; set; }

        public bool IsMultiValued { get; set; }

        public object DefaultValue { get; set; }

        public IEnumerable<string> ListValues { get; set; }

        public string Format { get; set; }

        public int GroupId { get; set; }

        public bool IsDefault { get; set; }

        public bool IsHidden { get; set; }

        public bool IsReadOnly { get; set; }

        public bool IsRequired { get; set; }

        public bool IsIndependent { get; set; }

        public string Regex { get; set; }

        public string RegexError { get; set; }

        public int SortRank { get; set; }

        public ZoomField ZoomField { get; set; }

        /// <summary>
        /// The field type as the field's tool tip names it.
        /// </summary>
        public string GetFieldTypeDisplayName()
        {
            switch (Type)
            {
                case FieldType.Short:
                    return "Short integer";
                case FieldType.Long:
                    return "Long integer";
                case FieldType.DateTime:
                    return "Date and time";
                case FieldType.Blob:
                    return "Binary large object";
                default:
                    return Type.ToString();
            }
        }
    }
}
