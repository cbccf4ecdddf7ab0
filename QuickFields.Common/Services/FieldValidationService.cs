/*
 * Validates one field's value, or each item of a multi-valued value, returning a
 * FieldValidationResult with one DocumentError per failing item. Each non-empty item is turned
 * into text in the current culture and checked in order: type, list membership, then the regex.
 * The first check that fails supplies that item's only error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Connection.Utilities;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;

namespace Obnevio.QuickFields.Services
{
    /// <summary>
    /// Checks field values against their definition: type, list values and mask. Blank values are
    /// left to the required-field check. Errors name the field as "Document.Field.NAME".
    /// </summary>
    public class FieldValidationService : IFieldValidationService
    {
        public FieldValidationResult ValidateFieldValue(FieldDefinition definition, bool isDynamicField, IEnumerable<string> dynamicListValues, object value)
        {
            var errors = new List<IValidationError>();
            string source = "Document.Field." + definition.Name;
            // Any non-string IEnumerable counts as several values, while a string or a scalar
            // becomes a one-item array, so "abc" is one value and not three characters.
            IEnumerable values = value is IEnumerable && !(value is string) ? (IEnumerable)value : new[] { value };
            // Dynamic fields are checked against the supplied list, and a null list skips the list
            // check.
            IEnumerable<string> listValues = isDynamicField ? dynamicListValues : definition.ListValues;

            foreach (object item in values)
            {
                if (FieldValueUtility.IsEmpty(item))
                {
                    continue;
                }
                string text = Convert.ToString(item, CultureInfo.CurrentCulture);
                string error = CheckType(definition.Type, item, text);
                // The list check compares the text exactly and is case-sensitive.
                if (error == null && definition.Type == FieldType.List && listValues != null && !listValues.Contains(text))
                {
                    error = "The value is not in the list.";
                }
                if (error == null && !string.IsNullOrEmpty(definition.Regex) && !Regex.IsMatch(text, definition.Regex))
                {
                    error = string.IsNullOrEmpty(definition.RegexError) ? "The value does not match the field's format." : definition.RegexError;
                }
                if (error != null)
                {
                    errors.Add(new DocumentError(error, false, source, 951));
                }
            }

            return new FieldValidationResult(errors);
        }

        /// <summary>
        /// Returns null when the value fits the type and a message otherwise. Short accepts -32768
        /// to 32767. Long is parsed as int, so 3000000000 fails. Number needs an IConvertible value
        /// that parses as a decimal. A DateTime value passes without parsing, and any other type
        /// passes unchecked.
        /// </summary>
        private static string CheckType(FieldType type, object value, string text)
        {
            switch (type)
            {
                case FieldType.Number:
                    return value is IConvertible && decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out decimal number) ? null : "The value is not a number.";
                case FieldType.Short:
                    return short.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out short shortValue) ? null : "The value is not a whole number from -32768 to 32767.";
                case FieldType.Long:
                    return int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out int longValue) ? null : "The value is not a whole number.";
                case FieldType.Date:
                case FieldType.Time:
                case FieldType.DateTime:
                    return value is DateTime || DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime date) ? null : "The value is not a date or time.";
                default:
                    return null;
            }
        }
    }
}
