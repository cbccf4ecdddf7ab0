namespace Obnevio.QuickFields.Interfaces
{
    /// <summary>
    /// Asks the user for a file to save to.
    /// </summary>
    public interface IFileDialogService
    {
        /// <returns>The chosen path, or null when the user cancelled.</returns>
        string SaveFile(string title, string initialDirectory, string fileName, string defaultExtension, string filter, int filterIndex);
    }
}
