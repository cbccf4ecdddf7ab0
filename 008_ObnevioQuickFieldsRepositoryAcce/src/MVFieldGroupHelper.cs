using Obnevio.RepositoryAccess;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.QuickFields.RepositoryAccess
{
    /// <summary>Helps with MVField group support in Obnevio 9.2.</summary>
    /// <remarks>
    /// This is a workaround to support Application.Document.Field.GroupField feature in Obnevio 9.2 APIs
    /// and earlier.
    /// </remarks>
    internal class MVFieldGroupHelper
    {

        /// <summary>Return a map of fieldName-to-FieldValueCollection.</summary>
        /// <remarks>
        /// This method expands MVField values in the <paramref name="fieldData"/> to the same
        /// number of rows as the 'group'.
        /// </remarks>
        /// <param name="fieldData">A FieldValueCollection with MVField values.</param>
        /// <returns>A field-name-to-field-values mapping. Field values all have the same data size.</returns>
        public static Dictionary<string, List<object>> BuildExpandedFieldNameMap(FieldValueCollection fieldData)
        {
            var map = new Dictionary<string, List<object>>();
            // Row counts are computed across every field first so that all fields in one group
            // expand to the same number of rows.
            var groupFieldRowCountMap = BuildRowCountMap(fieldData);
            foreach (var name in fieldData.FieldNames)
            {
                var fieldValues = ExpandFieldValueByName(name, groupFieldRowCountMap, fieldData);
                // A repeated name in FieldNames overwrites the earlier entry rather than adding a
                // second one.
                map[name] = fieldValues;
            }
            return map;
        }

        /// <summary>Set the MV field data in a <see cref="FieldValueCollection"/>.</summary>
        /// <remarks>
        /// This method collapses the MVField values to be stored in a <see cref="FieldValueCollection"/>, by removing
        /// empty entries upon insertion. For example, setting a 2-element MVField to the values of
        /// [ "", "", "PO123456", "", "PO789012" ] will result in the FieldValueCollection containing an MVField
        /// with the value of [ "PO123456", "PO789012" ]. This method also updates the row meta map on
        /// the FieldValueCollection, as needed.
        /// </remarks>
        /// <param name="fieldName">The name of the MVField to set value for.</param>
        /// <param name="values">The values of the MVField, including ALL empty values.</param>
        /// <param name="fieldData">The target data structure to insert field-name-to-field-values mapping</param>
        /// <param name="templateInfo">(Optional) Templates</param>
        /// <returns>true if the values are set successfully. False, otherwise.</returns>
        public static bool SetExpandedFieldValues(string fieldName, object[] values, FieldValueCollection fieldData, TemplateInfo templateInfo)
        {
            // Without templates there is no way to tell whether the field belongs to a group, so
            // nothing is written.
            if (templateInfo == null)
            {
                return false;
            }
            try
            {
                // Only fields whose template group id is above zero are collapsed; ungrouped
                // fields fall through and return false without touching fieldData.
                if (templateInfo.ContainsField(fieldName)
                    && templateInfo.GetFieldGroupId(fieldName) > 0)
                {
                    var rowMap = new List<int>();
                    var collapsedValues = CollapseList(values, rowMap);
                    // The collapsed values and their row numbers are stored together so that a
                    // later expand can put each value back in its original row.
                    fieldData[fieldName] = collapsedValues;
                    fieldData.SetFieldRowNumbers(fieldName, rowMap);
                    return true;
                }
            }
            catch // ignore any errors if fieldname does not exist in templates
            {

            }
            return false;
        }

        #region helpers

        /// <summary>
        /// Builds a map from group id to the highest row number seen in that group. Fields with no
        /// group all share the key 0.
        /// </summary>
        private static Dictionary<int, int> BuildRowCountMap(FieldValueCollection fieldData)
        {
            var groupFieldRowCountMap = new Dictionary<int, int>();
            foreach (var name in fieldData.FieldNames)
            {
                var id = GetFieldGroupByName(fieldData, name);
                // A group that has not been seen yet reads as zero rows.
                groupFieldRowCountMap.TryGetValue(id, out int currentRowCount);
                var rowMap = fieldData.GetFieldRowNumbers(name);
                if (rowMap != null && rowMap.Count > 0)
                {
                    var lst = new List<int>(rowMap.Cast<int>());
                    lst.Sort();
                    if (lst.Count > 0)
                    {
                        // the largest row number introduced by this field.
                        var curMaxRowNumber = Math.Max(lst[lst.Count - 1], lst.Count - 1); // (physical) rowId => array value index
                        if (curMaxRowNumber > currentRowCount)
                        {
                            groupFieldRowCountMap[id] = curMaxRowNumber;
                        }
                    }
                }
            }
            return groupFieldRowCountMap;
        }

        // Expands a field value into a list of values. Empty list values are added into the returned list
        // based on the row number map and 'group name' to 'row count' map.
        private static List<object> ExpandFieldValueByName(string name, Dictionary<int, int> groupFieldRowCountMap, FieldValueCollection fieldData)
        {
            // Ungrouped fields are returned as they are: an array or sequence becomes a list, and
            // a single value becomes a one-item list.
            var fieldValue = fieldData[name];
            var groupId = GetFieldGroupByName(fieldData, name);
            if (groupId > 0)
            {
                var fieldRowNumbers = fieldData.GetFieldRowNumbers(name); // 1-based row number => array value index
                groupFieldRowCountMap.TryGetValue(groupId, out int maxGroupRowCount);
                return ExpandFieldValue(fieldValue, fieldRowNumbers, maxGroupRowCount);
            }
            // Checking for Array before the cast to IEnumerable<object> matters because arrays of
            // value types do not cast to IEnumerable<object>.
            if (fieldValue is Array || fieldValue is IEnumerable<object>)
            {
                return new List<object>(((IEnumerable)fieldValue).Cast<object>());
            }
            return new List<object>() { fieldValue };
        }

        // Returns a collapsed array of objects and the row map for the fields
        // This method removes the empty values in the <paramref name="values"/>
        // and returns the non-empty values.
        private static Array CollapseList(object[] values, List<int> rowMap)
        {
            var collapsed = new List<object>();
            int rowNumber = 0;
            foreach (var v in values)
            {
                // The counter advances before the emptiness test, so each row number always
                // matches the value's position even when empty values are skipped.
                rowNumber++;
                if (!IsEmpty(v))
                {
                    collapsed.Add(v);
                    rowMap.Add(rowNumber);
                }
            }
            return collapsed.ToArray();
        }

        // This helper function expand the unexpanded values array to fill empty values
        // to the entries without data
        private static List<object> ExpandFieldValue(object data, List<int> rowsWithData, int maxRowCount)
        {
            var retList = new List<object>(); // return value
            var array = data as Array; // to get the value at the index
            // A single non-array value is treated as a one-element array.
            if (array == null && data != null)
            {
                array = new[] { data };
            }
            // With no data at all, the result is maxRowCount empty strings.
            if (array == null || array.Length == 0)
            {
                for (int i = retList.Count; i < maxRowCount; i++)
                {
                    retList.Add(string.Empty);
                }
                return retList;
            }
            // Sorting puts the rows in ascending order so the gap filling works; this sorts the
            // caller's list in place.
            rowsWithData.Sort();
            int nextRowId = 1;
            int fieldValueIndex = 0;
            var queue = new Queue<int>(rowsWithData); // 1-based row number queue
            while (queue.Count > 0)
            {
                var rowToProcess = queue.Dequeue();
                for(int i = nextRowId; i < rowToProcess; i++) // fill in empty values in the missing rows
                {
                    retList.Add(string.Empty);
                    nextRowId++;
                }
                // Values are read in order, which assumes the i-th stored value belongs to the
                // i-th row after sorting.
                var val = array.GetValue(fieldValueIndex++);
                retList.Add(val);
                nextRowId++;
            }
            // If the group is longer than this field's last row, the remaining rows are padded so
            // every field in the group has the same length.
            for (int i = nextRowId; i <= maxRowCount; i++) // fill rest of the rows if needed
            {
                retList.Add(string.Empty);
            }
            return retList;
        }

        private static int GetFieldGroupByName(FieldValueCollection fieldData, string name)
        {
            // A name that cannot be looked up is treated as ungrouped, with group id 0.
            try
            {
                return fieldData.GetFieldGroupId(name);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Null, whitespace-only strings, and collections whose elements are all empty count as
        /// empty; other values are tested on their string form.
        /// </summary>
        private static bool IsEmpty(object data)
        {
            if (data != null)
            {
                if (data is string)
                {
                    return string.IsNullOrWhiteSpace((string)data);
                }
                else if (data is Array)
                {
                    foreach (var d in (Array)data)
                    {
                        if (!IsEmpty(d))
                        {
                            return false;
                        }
                    }
                }
                else if (data is IEnumerable<object>)
                {
                    foreach (var d in (IEnumerable<object>)data)
                    {
                        if (!IsEmpty(d))
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return string.IsNullOrWhiteSpace(Convert.ToString(data));
                }
            }
            return true;
        }

        #endregion helpers
    }
}
