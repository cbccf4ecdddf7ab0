/*
 * Value types with display names, numbered implicitly from None = 0 to Currency = 7, so member
 * order fixes each code.
 */
namespace Obnevio.QuickFields.Connection
{
    public enum DataType
    {
        [QFDisplayNameAttribute("None")] None = 0,
        [QFDisplayNameAttribute("String")] String,
        [QFDisplayNameAttribute("Integer")] Integer,
        [QFDisplayNameAttribute("Boolean")] Boolean,
        [QFDisplayNameAttribute("Date")] Date,
        [QFDisplayNameAttribute("Time")] Time,
        [QFDisplayNameAttribute("DateTime")] DateTime,
        [QFDisplayNameAttribute("Currency")] Currency
    }
}
