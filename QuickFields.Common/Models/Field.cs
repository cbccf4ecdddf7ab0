using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Obnevio.QuickFields.Models
{
    /// <summary>
    /// A field value of a document. A multi-valued field holds a list; Index names one of its
    /// values (-1: the whole field).
    /// </summary>
    [Serializable]
    public class Field
    {
        public Field(string name, object value)
            : this(name, value, -1)
        {
        }

        public Field(string name, object value, bool isVerified)
            : this(name, value, -1)
        {
            IsVerified = isVerified;
        }

        public Field(string name, object value, int index)
        {
            Name = name;
            Value = value;
            Index = index;
            IsVerified = true;
        }

        public string Name { get; set; }

        public object Value { get; set; }

        public int Index { get; set; }

        public bool IsVerified { get; set; }

        /// <summary>
        /// The value as a list: a list value's items, a single value as one item, none for null.
        /// </summary>
        public List<object> GetValueAsList()
        {
            List<object> values = new List<object>();
            if (Value is IEnumerable && !(Value is string))
            {
                foreach (object item in (IEnumerable)Value)
                {
                    values.Add(item);
                }
            }
            else if (Value != null)
            {
                values.Add(Value);
            }
            return values;
        }
    }

    [Serializable]
    public class FieldCollection : Collection<Field>
    {
    }
}
