namespace Obnevio.QuickFields.MetadataUpdater.Options
{
    /// <summary>
    /// Names the options of the metadata updater use.
    /// </summary>
    public static class UpdateOptions
    {
        /// <summary>
        /// The name of the token that stands for the updated session's name in the e-mail subject.
        /// </summary>
        public const string RESOURCE_UPDATE_NAME = "SessionName";
    }
}
