namespace Obnevio.QuickFields.Interfaces
{
    /// <summary>
    /// Lets the user pick a repository folder (012 ObnevioFolderBrowserService).
    /// </summary>
    public interface IFolderBrowserService
    {
        /// <summary>The chosen path, or initialPath when the user cancels.</summary>
        string BrowseFolder(string connectionID, string initialPath);
    }
}
