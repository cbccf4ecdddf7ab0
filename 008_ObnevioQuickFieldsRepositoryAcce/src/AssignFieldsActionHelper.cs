/*
 * Writes field name/value pairs into one repository entry and saves it. The entry's existing
 * values are read first and updated in place, so fields not in the list keep their values, and
 * empty values are skipped rather than clearing a field.
 */
using Obnevio.RepositoryAccess;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Connection.Utilities;
using System;
using System.Collections.Generic;

namespace Obnevio.QuickFields.RepositoryAccess
{
    public static class AssignFieldsActionHelper
    {
        #region Internal Methods

        public static void AssignFieldsHelper(BriviZo lfConn, int resolvedEntryID, List<KeyValuePair<string, object>> fieldNameAndValues, TokenResolver tokenResolver)
        {
            using (DocumentInfo documentInfo = Document.GetDocumentInfo(resolvedEntryID, lfConn.ISession))
            {
                FieldValueCollection fieldValueCollection = documentInfo.GetFieldValues();
                foreach (KeyValuePair<string, object> nameValuePair in fieldNameAndValues)
                {
                    object value = nameValuePair.Value;
                    if (FieldValueUtility.IsEmpty(value))
                    {
                        continue;
                    }

                    // The exact runtime type is compared, so only a boxed TimeSpan takes this
                    // branch, and the collection is given a TimeOfDay built from it instead of the
                    // raw TimeSpan.
                    if (value.GetType() == typeof(System.TimeSpan))
                    {
                        global::Obnevio.RepositoryAccess.Common.TimeOfDay timeOfDay = new global::Obnevio.RepositoryAccess.Common.TimeOfDay((TimeSpan)value);
                        fieldValueCollection[nameValuePair.Key] = timeOfDay;
                    }
                    else
                    {
                        fieldValueCollection[nameValuePair.Key] = value;
                    }

                }
                // Changes live only in the local collection until they are set back on the entry
                // and saved, and the using block disposes the entry info afterwards.
                documentInfo.SetFieldValues(fieldValueCollection);
                documentInfo.Save();
            }
        }

        private static string parseData(string value, bool isDateTime)
        {
            if (isDateTime)
            {
                DateTime dt = DateTime.Now;
                // If parsing fails, the input string is returned unchanged; on success only the
                // hours, minutes and seconds of the local time are kept, so the date part is
                // dropped.
                if (DateTime.TryParse(value, out dt))
                {
                    DateTime outDt = dt.ToLocalTime();
                    global::Obnevio.RepositoryAccess.Common.TimeOfDay timeOfDay = new global::Obnevio.RepositoryAccess.Common.TimeOfDay(outDt.Hour, outDt.Minute, outDt.Second);
                    return timeOfDay.ToString();
                }
            }
            return value;
        }
        #endregion
    }
}
