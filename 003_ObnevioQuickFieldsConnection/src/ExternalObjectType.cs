namespace Obnevio.QuickFields.Connection
{
    /// <summary>
    /// Enumerates the types of external objects.
    /// </summary>
    public enum ExternalObjectType
    {
        /// <summary>
        /// Starts at 1, so default(0) is not a defined member.
        /// </summary>
        [QFDisplayNameAttribute("Template")] Template = 1,
        [QFDisplayNameAttribute("Field")] Field = 2,
        [QFDisplayNameAttribute("Tag")] Tag = 3
    }
}
