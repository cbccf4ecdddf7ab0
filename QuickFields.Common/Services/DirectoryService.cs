using System;
using System.IO;
using Obnevio.QuickFields.Interfaces;

namespace Obnevio.QuickFields.Services
{
    /// <summary>
    /// The client's folders: settings under the user's roaming application data (beside the
    /// layout files the shell writes), workspaces under the local application data (beside the
    /// batches).
    /// </summary>
    public class DirectoryService : IDirectoryService
    {
        public string SettingsDirectory { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Obnevio", "Quick Fields", "Scanning");

        public string WorkspacesDirectory { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Obnevio", "Quick Fields", "Workspaces");
    }
}
