/*
 * Static helpers that compare and convert document field values, which may arrive as single
 * objects or as collections. FieldValueDiffers first asks IsEmpty about both sides, then turns
 * non-array collections into object arrays and unwraps one-element arrays, so that a lone value
 * and a one-item list compare alike. The conversion methods all go through GetSingleValue, then
 * try a System.Convert call and report failure through their bool result instead of throwing.
 */
namespace Obnevio.QuickFields.Connection.Utilities
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Provides static method to help evaluate document field values.
    /// </summary>
    public static class FieldValueUtility
    {
        /// <summary>
        /// Returns true when the values count as different. Emptiness is settled first by IsEmpty,
        /// so null, an empty string and an empty list all match; only when both sides hold
        /// something are they normalised and compared.
        /// </summary>
        public static bool FieldValueDiffers(object oldValue, object newValue)
        {
            bool isEqual = false;
            bool isOldValueEmpty = IsEmpty(oldValue);
            bool isNewValueEmpty = IsEmpty(newValue);
            if (isOldValueEmpty && isNewValueEmpty)
            {
                return false;
            } 
            else if ((!isOldValueEmpty && isNewValueEmpty) || (isOldValueEmpty && !isNewValueEmpty))
            {
                // Exactly one side is empty, for example old null and new "x", so they differ
                // without further checks.
                return true;
            }
            
            // Non-array collections such as a List become object arrays, so the array branch below
            // compares them element by element by index; element order therefore matters.
            if (newValue is ICollection && !(newValue is Array))
            {
                newValue = (new ArrayList(newValue as ICollection)).ToArray();
            }

            if (oldValue is ICollection && !(oldValue is Array))
            {
                oldValue = (new ArrayList(oldValue as ICollection)).ToArray();
            }

            // An array is unwrapped only when it has one element and the other side is a single
            // value. Example: old List{"a"}, new "a": old becomes object[]{"a"}, then "a", and
            // Equals finds them equal, so the method returns false. A two-element array never
            // equals a single value.
            if (oldValue is Array && !(newValue is Array))
            {
                // only combine entries with 1 length.
                Array valueArray = (Array)oldValue;
                if (valueArray.Length == 1)
                {
                    oldValue = valueArray.GetValue(0);
                }
            }

            if (newValue is Array && !(oldValue is Array))
            {
                // only combine entries with 1 length.
                Array valueArray = (Array)newValue;
                if (valueArray.Length == 1)
                {
                    newValue = valueArray.GetValue(0);
                }
            }

            // the use of object.Equals here is because Equals is not guaranteed to be non-abstract
            if (newValue is ValueType)
            {
                // If we are setting a value (as opposed to an array), then check for value equality.
                // In the case of an array, we make several exit points in unequal cases
                isEqual = object.Equals(newValue, oldValue);
            }
            else if (newValue is Array && oldValue is Array)
            {
                // Compare arrays for equivalence
                if (((Array)newValue).Length != ((Array)oldValue).Length)
                {
                    // new value is longer or shorter than previously, so values differ
                    isEqual = false;
                }
                else
                {
                    // arrays have the same length
                    isEqual = true;
                    // Same-length arrays are matched by index, stopping at the first unequal pair.
                    // Two nulls match; null against non-null does not. Non-null elements use their
                    // own Equals, so nested arrays match only when they are the same instance.
                    int count = ((Array)oldValue).Length; // count of equal values
                    int arrayCounter;
                    for (arrayCounter = 0; arrayCounter < count && isEqual; arrayCounter++)
                    {
                        object oldArrayValue = ((Array)oldValue).GetValue(arrayCounter);
                        object newArrayValue = ((Array)newValue).GetValue(arrayCounter);
                        if (oldArrayValue == null)  // If old value is null.
                        {
                            if (newArrayValue != null)  // and new value aren't
                            {
                                isEqual = false;  // they are NOT equal.
                            }
                            else
                            {
                                isEqual = isEqual;  // if both values are null, then next value should be checked.
                            }
                        }
                        else if (newArrayValue != null)
                        {
                            isEqual &= oldArrayValue.Equals(newArrayValue);
                        }
                        else
                        {
                            isEqual = false;
                        }
                    }
                }
            }
            else if (oldValue != null)
            {
                // The new value is a reference type other than a matching array pair, such as a
                // string, so the old value's Equals decides; strings compare by content,
                // case-sensitively. A value-type new value went through object.Equals above, which
                // also checks the boxed type, so int 5 and long 5 differ.
                isEqual = oldValue.Equals(newValue);
            }
            else
            {
                isEqual = oldValue == newValue;
            }

            return !isEqual;
        }

        /// <summary>
        /// Null, the empty string, and any enumerable whose items are all null or whitespace-only
        /// strings (an enumerable with no items included) count as empty. Example: new
        /// object[]{null, " "} is empty, new int[]{0} is not. A string is itself enumerable over
        /// chars, so " " is not empty.
        /// </summary>
        public static bool IsEmpty(object value)
        {
            if (value == null || (value is string && (string)value == string.Empty))
            {
                return true;
            }

            IEnumerable enumerableItem = null;
            if (value is IEnumerable)
            {
                enumerableItem = value as IEnumerable;
            }

            if (enumerableItem != null)
            {
                foreach (var item in enumerableItem)
                {
                    if (item != null)
                    {
                        // Any non-null item that is not a string, such as a number or a char,
                        // makes the value non-empty at once.
                        if (!(item is string))
                        {
                            return false;
                        }
                        else if (!string.IsNullOrWhiteSpace((string)item))
                        {
                            return false;
                        }
                    }

                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Strings are not ICollection, so a string counts as a single value here and in
        /// GetSingleValue.
        /// </summary>
        public static bool IsCollectionValue(object value)
        {
            return value is ICollection;
        }

        /// <summary>
        /// Succeeds only for a single value that Convert.ToUInt32 accepts; on failure uintValue
        /// stays 0. Example: 3.7 becomes 4 by rounding, while "-1" or a two-item list returns
        /// false.
        /// </summary>
        public static bool TryConvertToUint(object value, out uint uintValue)
        {
            var singleValue = GetSingleValue(value);
            uintValue = 0;

            try
            {
                if (singleValue != null)
                {
                    uintValue = Convert.ToUInt32(singleValue);
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Same as TryConvertToUint with a 16-bit range, so 70000 overflows and returns false with
        /// 0.
        /// </summary>
        public static bool TryConvertToUshort(object value, out ushort ushortValue)
        {
            var singleValue = GetSingleValue(value);
            ushortValue = 0;

            try
            {
                if (singleValue != null)
                {
                    ushortValue = Convert.ToUInt16(singleValue);
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Fails when there is no single value, including a null input, leaving stringValue empty.
        /// </summary>
        public static bool ConvertToString(object value, out string stringValue)
        {
            var singleValue = GetSingleValue(value);
            stringValue = string.Empty;

            try
            {
                if (singleValue != null)
                {
                    stringValue = Convert.ToString(singleValue);
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Converts with Convert.ToDateTime, then SpecifyKind marks the result as UTC without
        /// shifting its clock value: a parsed 10:30 stays 10:30. On failure dateValue is
        /// DateTime.MinValue.
        /// </summary>
        public static bool ConvertToDate(object value, out DateTime dateValue)
        {
            var singleValue = GetSingleValue(value);
            dateValue = DateTime.MinValue;

            try
            {
                if (singleValue != null)
                {
                    dateValue = Convert.ToDateTime(singleValue);
                    dateValue = DateTime.SpecifyKind(dateValue, DateTimeKind.Utc);
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Same steps as ConvertToDate; neither method strips any part of the value.
        /// </summary>
        public static bool ConvertToDateTime(object value, out DateTime dateTimeValue)
        {
            var singleValue = GetSingleValue(value);
            dateTimeValue = DateTime.MinValue;

            try
            {
                if (singleValue != null)
                {
                    dateTimeValue = Convert.ToDateTime(singleValue);
                    dateTimeValue = DateTime.SpecifyKind(dateTimeValue, DateTimeKind.Utc);
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Also identical to ConvertToDate, so the result keeps its date part as well as its time.
        /// </summary>
        public static bool ConvertToTime(object value, out DateTime timeValue)
        {
            var singleValue = GetSingleValue(value);
            timeValue = DateTime.MinValue;

            try
            {
                if (singleValue != null)
                {
                    timeValue = Convert.ToDateTime(singleValue);
                    timeValue = DateTime.SpecifyKind(timeValue, DateTimeKind.Utc);
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Convert.ToDecimal parses strings with the current culture, so the accepted decimal
        /// separator follows it.
        /// </summary>
        public static bool ConvertToDecimal(object value, out decimal decimalValue)
        {
            var singleValue = GetSingleValue(value);
            decimalValue = 0;

            try
            {
                if (singleValue != null)
                {
                    decimalValue = Convert.ToDecimal(singleValue);
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Returns a non-collection value unchanged, null included, or the only element of a
        /// one-item collection. Other collections give null: List{7} yields 7 but List{7, 8} yields
        /// null, which makes every converter report failure.
        /// </summary>
        private static object GetSingleValue(object value)
        {
            if (IsCollectionValue(value))
            {
                var collectionValue = (ICollection)value;
                if (collectionValue.Count == 1)
                {
                    foreach (var singleValue in collectionValue)
                    {
                        return singleValue;
                    }
                }
            }
            else
            {
                return value;
            }

            return null;
        }

        /// <summary>
        /// Same selection as GetSingleValue, but the chosen value is cast with as string, so 5 or a
        /// one-item list holding 5 returns null rather than "5".
        /// </summary>
        public static string GetSingleStringValue(object value)
        {
            if (IsCollectionValue(value))
            {
                var collectionValue = (ICollection)value;
                if (collectionValue.Count == 1)
                {
                    foreach (var singleValue in collectionValue)
                    {
                        return (singleValue as string);
                    }
                }
            }
            else
            {
                return (value as string);
            }

            return null;
        }
    }
}
