namespace Obnevio.QuickFields.Interfaces
{
    /// <summary>
    /// The folders the client keeps its files in.
    /// </summary>
    public interface IDirectoryService
    {
        /// <summary>Per-user settings (options).</summary>
        string SettingsDirectory { get; }

        /// <summary>The saved and kept workspaces.</summary>
        string WorkspacesDirectory { get; }
    }
}
