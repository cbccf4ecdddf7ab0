/*
 * Display formats for field values, grouped by numeric range: tens for dates, twenties for
 * date-times, thirties for times, forties for numbers, and 9999 for Custom.
 */
namespace Obnevio.QuickFields.Connection
{
    /// <summary>
    /// Enumerates the format in which fields can be displayed.
    /// </summary>
    public enum FieldFormat
    {
        [QFDisplayNameAttribute("None")] None = 0,
        /// <summary>
        /// Within each date and time group the first code is the short form and the next is the
        /// long form, for example ShortDate 10 and LongDate 11.
        /// </summary>
        [QFDisplayNameAttribute("Short Date")] ShortDate = 10,
        [QFDisplayNameAttribute("Long Date")] LongDate = 11,
        [QFDisplayNameAttribute("Short Date Time")] ShortDateTime = 20,
        [QFDisplayNameAttribute("Long Date Time")] LongDateTime = 21,
        [QFDisplayNameAttribute("Short Time")] ShortTime = 30,
        [QFDisplayNameAttribute("Long Time")] LongTime = 31,
        [QFDisplayNameAttribute("General Number")] GeneralNumber = 40,
        [QFDisplayNameAttribute("Currency")] Currency = 41,
        [QFDisplayNameAttribute("Percent")] Percent = 42,
        [QFDisplayNameAttribute("Scientific")] Scientific = 43,
        [QFDisplayNameAttribute("Custom")] Custom = 9999
    }
}
