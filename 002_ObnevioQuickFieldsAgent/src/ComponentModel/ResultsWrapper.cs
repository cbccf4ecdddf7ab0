/*
 * Exposes one session's result entries as typed properties, each tagged with a display name. The
 * constructor copies the parallel id and value arrays of a Results object into a dictionary once.
 * Each property getter then looks up one fixed key and parses its text again on every call. A
 * missing or unparsable entry gives a default instead of an exception: null for the name,
 * DateTime.MinValue for the times, and zero for the duration and every count.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Obnevio.QuickFields.Agent.ComponentModel
{
    public class ResultsWrapper
    {
        /// <summary>
        /// Holds the copied entries keyed by result id. It uses the default case-sensitive
        /// comparer, unlike Results.GetResult, which ignores case, so every key looked up below
        /// must match the stored id exactly, character for character.
        /// </summary>
        Dictionary<string,string> resultValues = new Dictionary<string, string>();

        public ResultsWrapper(Results result)
        {
            // The loop stops at the shorter of the two arrays, so unmatched trailing ids or values
            // are dropped. For example, 3 ids with 2 values copy only the first 2 pairs. If either
            // array is null, reading its Length throws here.
            for (int i = 0; i < result.ResultsIds.Length && i < result.ResultValues.Length; i++)
            {
                string resultId = result.ResultsIds[i];
                string resultValue = result.ResultValues[i];

                // The indexer overwrites, so when an id repeats the later value wins. A null id
                // throws ArgumentNullException.
                resultValues[resultId] = resultValue;
            }
        }

        [SRDisplayName("Result_SessionName")]
        public string SessionName
        {
            get
            {
                string retValue = String.Empty;
                // TryGetValue assigns null to the out variable when the key is absent. The
                // String.Empty start value is therefore discarded, and the property returns null
                // for a missing name.
                resultValues.TryGetValue("Name", out retValue);
                return retValue;
            }
        }
        [SRDisplayName("Result_StartTime")]
        public DateTime StartTime
        {
            get
            {
                string DateTimeOfSessionStart = string.Empty;
                DateTime dtStart = DateTime.MinValue;
                resultValues.TryGetValue("Start Time", out DateTimeOfSessionStart);
                // Parsing uses the invariant culture. AssumeUniversal treats text with no zone as
                // UTC, and the result comes back converted to local time. A missing key gives a
                // null string, TryParse fails, and the result is DateTime.MinValue.
                DateTime.TryParse(DateTimeOfSessionStart, CultureInfo.InvariantCulture.DateTimeFormat, DateTimeStyles.AssumeUniversal, out dtStart);
                return dtStart;
            }
        }
        [SRDisplayName("Result_EndTime")]
        public DateTime EndTime
        {
            get
            {
                string DateTimeOfSessionEnd = string.Empty; //DateTime
                DateTime dtEnd = DateTime.MinValue;
                resultValues.TryGetValue("End Time", out DateTimeOfSessionEnd);
                // Parsed exactly like StartTime, so the same UTC assumption and MinValue fallback
                // apply to the end time.
                DateTime.TryParse(DateTimeOfSessionEnd, CultureInfo.InvariantCulture.DateTimeFormat, DateTimeStyles.AssumeUniversal, out dtEnd);
                return dtEnd;
            }
        }
        [SRDisplayName("Result_Duration")]
        public TimeSpan Duration
        {
            get
            {
                string sessionDuration = "0"; //TimeSpan.Tick
                long ticks = 0;
                resultValues.TryGetValue("Duration", out sessionDuration);
                // The stored value is a count of 100-nanosecond ticks, so "600000000" becomes a
                // 60-second span. Missing or unparsable text leaves ticks at zero, which gives
                // TimeSpan.Zero.
                long.TryParse(sessionDuration, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out ticks);
                return TimeSpan.FromTicks(ticks);
            }
        }
        #region Counts
        [SRDisplayName("Result_DocumentsCreated")]
        public int DocumentsCreated
        {
            get
            {
                string documentcreatedcount = "0"; //int
                int totaldocumentscreated = 0;
                resultValues.TryGetValue("Documents Created", out documentcreatedcount);
                // This parse pattern repeats for every count below. NumberStyles.Any with the
                // invariant culture accepts forms such as "1,234" (read as 1234) or "(5)" (read as
                // -5). Text that is not numeric, or lies outside the int range, leaves the result
                // at zero.
                int.TryParse(documentcreatedcount, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out totaldocumentscreated);
                return totaldocumentscreated;
            }
        }
        [SRDisplayName("Result_PagesCreated")]
        public int PagesCreated
        {
            get
            {
               string pagecreatedcount = "0"; //int
               int totalpagescreated = 0;
               resultValues.TryGetValue("Pages Created", out pagecreatedcount);
               int.TryParse(pagecreatedcount, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out totalpagescreated);
               return totalpagescreated;
            }
        }
        [SRDisplayName("Result_UnidentifiedDocuments")]
        public int UnidentifiedDocuments
        {
            get
            {
                string unidentifiedDocumentCount = "0"; //int
                int totalunidentifieddocs = 0;
                // The keys "Unidentified Documents", "Processing Errors", "Unstored Documents" and
                // "Storage Errors" match the KnownId constants declared on Results.
                resultValues.TryGetValue("Unidentified Documents", out unidentifiedDocumentCount);
                int.TryParse(unidentifiedDocumentCount, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out totalunidentifieddocs);
                return totalunidentifieddocs;
            }
        }
        [SRDisplayName("Result_ProcessingErrors")]
        public int ProcessingErrors
        {
            get
            {
                string processingErrorCount = "0"; //int
                int processingerrors = 0;
                resultValues.TryGetValue("Processing Errors", out processingErrorCount);
                int.TryParse(processingErrorCount, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out processingerrors);
                return processingerrors;
            }
        }
        /// <summary>
        /// Reads "Processing Warnings" with the same count parsing. Unlike the properties around
        /// it, it carries no SRDisplayName attribute.
        /// </summary>
        public int ProcessingWarnings
        {
            get
            {
                string processingWarningCount = "0"; //int
                int processingWarningsCount = 0;
                resultValues.TryGetValue("Processing Warnings", out processingWarningCount);
                int.TryParse(processingWarningCount, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out processingWarningsCount);
                return processingWarningsCount;
            }
        }
        [SRDisplayName("Result_StoredDocuments")]
        public int StoredDocuments
        {
            get
            {
                string storedDocumentCount = "0"; //int
                int totalStoredDocs = 0;
                resultValues.TryGetValue("Stored Documents", out storedDocumentCount);
                int.TryParse(storedDocumentCount, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out totalStoredDocs);
                return totalStoredDocs;
            }
        }
        [SRDisplayName("Result_UnstoredDocuments")]
        public int UnstoredDocuments
        {
            get
            {
                string unstoredDocumentCount = "0"; //int
                int totalUnstoredDocs = 0;
                resultValues.TryGetValue("Unstored Documents", out unstoredDocumentCount);
                int.TryParse(unstoredDocumentCount, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out totalUnstoredDocs);
                return totalUnstoredDocs;
            }
        }
        [SRDisplayName("Result_StorageErrors")]
        public int StorageErrors
        {
            get
            {
                string storageErrorCount = "0"; //int
                int storageErrors = 0;
                resultValues.TryGetValue("Storage Errors", out storageErrorCount);
                int.TryParse(storageErrorCount, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out storageErrors);
                return storageErrors;
            }
        }
        [SRDisplayName("Result_StorageWarnings")]
        public int StorageWarnings
        {
            get
            {
                string storageWarningsText = "0"; //int
                int storageWarnings = 0;
                resultValues.TryGetValue("Storage Warnings", out storageWarningsText);
                int.TryParse(storageWarningsText, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out storageWarnings);
                return storageWarnings;
            }
        }
        [SRDisplayName("Result_PPM")]
        public int PPM
        {
            get
            {
                string ppmText = "0"; //int
                int pagesPerMinute = 0;
                // The rate is parsed as an int, so a stored value with a fractional part such as
                // "12.5" fails to parse and yields zero.
                resultValues.TryGetValue("PPM", out ppmText);
                int.TryParse(ppmText, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out pagesPerMinute);
                return pagesPerMinute;
            }
        }
        #endregion

        [SRDisplayName("Result_DocumentsInSession")]
        public int DocumentsInSession
        {
            get
            {
                string sessionDocumentRemainingCount = "0";
                int documentsRemainingInSession = 0;
                // The count comes from the "Remaining Documents" entry.
                resultValues.TryGetValue("Remaining Documents", out sessionDocumentRemainingCount);
                int.TryParse(sessionDocumentRemainingCount, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out documentsRemainingInSession);
                return documentsRemainingInSession;
            }
        }
        [SRDisplayName("Result_PagesInSession")]
        public int PagesInSession
        {
            get
            {
                string remainingPagesText = "0";
                int pagesRemainingInSession = 0;
                // Likewise reads the "Remaining Pages" entry.
                resultValues.TryGetValue("Remaining Pages", out remainingPagesText);
                int.TryParse(remainingPagesText, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out pagesRemainingInSession);
                return pagesRemainingInSession;
            }
        }

        [SRDisplayName("Result_InvalidDocuments")]
        public int InvalidDocuments
        {
            get
            {
                string invalidDocumentsCount = "0";
                int invalidDocuments = 0;
                resultValues.TryGetValue("Invalid Documents", out invalidDocumentsCount);
                int.TryParse(invalidDocumentsCount, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out invalidDocuments);
                return invalidDocuments;
            }
        }
    }
}
