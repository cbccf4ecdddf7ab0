/*
 * Options for handling a field's old and new values. The display names repeat the member names
 * instead of giving spaced text.
 */
namespace Obnevio.QuickFields.Connection
{
    public enum FieldOverwriteOption
    {
        [QFDisplayNameAttribute("Overwrite")] Overwrite = 0,
        [QFDisplayNameAttribute("OverwriteOnlyNewValueNotEmpty")] OverwriteOnlyNewValueNotEmpty = 1,
        [QFDisplayNameAttribute("KeepOldValue")] KeepOldValue = 2,
        [QFDisplayNameAttribute("KeepOldValueIfNotEmpty")] KeepOldValueIfNotEmpty = 3,
        [QFDisplayNameAttribute("Append")] Append = 4
    }
}
