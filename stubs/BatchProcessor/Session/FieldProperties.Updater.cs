// Stands in for the batch-processing designer's object model: the definition of a repository field as a session
// keeps it (type, size, constraint, flags, default, rights, list values, rank, group).
using System;
using System.Collections.Generic;
using Obnevio.ComponentModel;

namespace Obnevio.BatchProcessor.ComponentModel
{
    public partial class FieldProperties
    {
        public FieldType Type { get; set; } = FieldType.ShortAlpha;

        public int Size { get; set; }

        public string Regex { get; set; }

        public string RegexError { get; set; }

        public bool IsRequired { get; set; }

        public bool IsMultiValued { get; set; }

        public object DefaultValue { get; set; }

        public FieldSecurity FieldSecurity { get; set; } = FieldSecurity.View | FieldSecurity.Modify | FieldSecurity.Delete;

        public List<string> ListValues { get; set; } = new List<string>();

        public int Rank { get; set; }

        public int GroupId { get; set; }

        public string GroupName { get; set; }

        public bool HasRight(FieldSecurity right)
        {
            return (FieldSecurity & right) == right;
        }
    }
}
