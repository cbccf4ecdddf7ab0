namespace Obnevio.QuickFields.Connection
{
    /// <summary>
    /// Enumerates the types of external services associated with components.
    /// </summary>
    public enum ExternalServiceType
    {
        /// <summary>
        /// Custom is set to 20, leaving 6 to 19 free.
        /// </summary>
        [QFDisplayNameAttribute("Directory Service")] DirectoryService = 1,
        [QFDisplayNameAttribute("Database")] Database = 2,
        [QFDisplayNameAttribute("Document Store")] DocumentStore = 3,
        [QFDisplayNameAttribute("Localization")] Localization = 4,
        [QFDisplayNameAttribute("Lookup")] Lookup = 5,
        [QFDisplayNameAttribute("Custom")] Custom = 20
    }
}
