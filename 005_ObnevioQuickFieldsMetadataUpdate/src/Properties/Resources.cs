namespace Obnevio.QuickFields.MetadataUpdater.Properties
{
    /// <summary>
    /// The part's resources under the name most files use (Properties.Resources); the strings are those of
    /// <see cref="MetadataUpdater.Resources"/>.
    /// </summary>
    internal class Resources : MetadataUpdater.Resources
    {
    }
}
