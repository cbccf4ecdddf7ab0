/*
 * Holds the settings of one helper field as a mutable set of properties: its name, data type,
 * default value, validation pattern with error text, format, size, list choices, and flags such as
 * required, hidden and read-only. Each property reads or writes its backing field with no checks,
 * so callers must keep the values consistent themselves. String settings start as empty strings
 * rather than null, though their setters accept null. The type's display label comes from
 * localized resources.
 */
using System;
using System.Collections.Generic;

namespace Obnevio.QuickFields.Connection
{
	public class HelperFieldDefinition
	{
		private string name = string.Empty;

		private object defaultValue;

		private bool multiValued;

		private bool required;

		private string regex = string.Empty;

		private string regexError = string.Empty;

		private string format = string.Empty;

		private int size;

		private bool isHidden;

		private bool isReadOnly;

		private bool isDefault;

		private List<string> listValues;

		private FieldType type;

		public object DefaultValue
		{
			get
			{
				return defaultValue;
			}
			set
			{
				defaultValue = value;
			}
		}

		public bool IsMultiValued
		{
			get
			{
				return multiValued;
			}
			set
			{
				multiValued = value;
			}
		}

		public string RegexError
		{
			get
			{
				return regexError;
			}
			set
			{
				regexError = value;
			}
		}

		public string Regex
		{
			get
			{
				return regex;
			}
			set
			{
				regex = value;
			}
		}

		public bool IsRequired
		{
			get
			{
				return required;
			}
			set
			{
				required = value;
			}
		}

		public bool IsHidden
		{
			get
			{
				return isHidden;
			}
			set
			{
				isHidden = value;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return isReadOnly;
			}
			set
			{
				isReadOnly = value;
			}
		}

		public bool IsDefault
		{
			get
			{
				return isDefault;
			}
			set
			{
				isDefault = value;
			}
		}

		public int Size
		{
			get
			{
				return size;
			}
			set
			{
				size = value;
			}
		}

		public string Format
		{
			get
			{
				return format;
			}
			set
			{
				format = value;
			}
		}

		/// <summary>
		/// When no list was ever assigned, the getter returns a fresh empty list that is not
		/// stored, so adding items to it changes nothing.
		/// </summary>
		public IEnumerable<string> ListValues
		{
			get
			{
				if (listValues == null)
				{
					return new List<string>();
				}
				return listValues;
			}
			set
			{
				// Copies the incoming sequence, so later changes to the caller's collection do not
				// reach this definition; a null value throws here.
				listValues = new List<string>(value);
			}
		}

		public FieldType Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		public HelperFieldDefinition()
		{
		}

		/// <summary>
		/// Returns Name, which is an empty string until it is set.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}

		public string GetFieldTypeDisplayName()
		{
			// Maps each supported FieldType to its localized label. Any value without a case here
			// throws NotSupportedException, so a new enum member needs its own case.
			return Type switch
			{
				FieldType.String => Resource.FieldType_String, 
				FieldType.Number => Resource.FieldType_Numeric, 
				FieldType.List => Resource.FieldType_List, 
				FieldType.Blob => Resource.FieldType_Binary, 
				FieldType.LongInteger => Resource.FieldType_Long, 
				FieldType.ShortInteger => Resource.FieldType_Short, 
				FieldType.Date => Resource.FieldType_Date, 
				FieldType.DateTime => Resource.FieldType_DateTime, 
				FieldType.Time => Resource.FieldType_Time, 
				_ => throw new NotSupportedException($"The field type {Type} is not recognized."), 
			};
		}
	}
}
