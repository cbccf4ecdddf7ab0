using System.Collections.Generic;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.Models.Fields;

namespace Obnevio.QuickFields.Configuration
{
    /// <summary>
    /// A field of a document class as designed: its default value and how it is shown and checked.
    /// </summary>
    public class FieldDesign
    {
        public FieldDesign()
        {
            Mask = new FieldMask();
        }

        /// <summary>
        /// The field's name and default value (which may hold tokens).
        /// </summary>
        public Field Field { get; set; }

        public FieldType Type { get; set; }

        public bool IsMultiValued { get; set; }

        public IEnumerable<string> ListValues { get; set; }

        public string Format { get; set; }

        public int Rank { get; set; }

        public bool Required { get; set; }

        public bool IsDefaultField { get; set; }

        public bool IsIndependent { get; set; }

        public FieldMask Mask { get; set; }

        public FieldVisibility Visibility { get; set; }

        public ZoomField ZoomField { get; set; }

        public FieldDefinition Convert()
        {
            return new FieldDefinition
            {
                Name = Field.Name,
                Type = Type,
                IsMultiValued = IsMultiValued,
                DefaultValue = Field.Value,
                ListValues = ListValues,
                Format = Format,
                SortRank = Rank,
                IsRequired = Required,
                IsDefault = IsDefaultField,
                IsIndependent = IsIndependent,
                Regex = Mask?.Regex,
                RegexError = Mask?.Error
            };
        }
    }


    /// <summary>
    /// A tag assigned to the documents of a class, with its comment.
    /// </summary>
    public class TagDesign
    {
        public string Name { get; set; }

        public string Comment { get; set; }

        public TagDefinition Convert()
        {
            return new TagDefinition(Name, null, 0, false);
        }
    }
}

namespace Obnevio.QuickFields.Models.Fields
{
    /// <summary>
    /// The pattern a field's values must match, and the message shown when one does not.
    /// </summary>
    public class FieldMask
    {
        public string Regex { get; set; }

        public string Error { get; set; }
    }
}
