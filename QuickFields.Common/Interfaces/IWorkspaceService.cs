using System.Collections.Generic;
using System.Threading.Tasks;
using Obnevio.QuickFields.Configuration;

namespace Obnevio.QuickFields.Interfaces
{
    /// <summary>
    /// The workspaces kept on this machine: saved ones, and temporary ones kept because their
    /// batches still hold documents.
    /// </summary>
    public interface IWorkspaceService
    {
        /// <summary>The saved (not temporary) workspaces.</summary>
        Task<IList<ConfigurationItem>> GetAllWorkspacesAsync();

        /// <summary>The temporary workspaces that were kept (their batches hold documents).</summary>
        Task<IList<ConfigurationItem>> GetBatchWorkspacesAsync();

        WorkspaceConfiguration LoadWorkspaceConfiguration(ConfigurationItem item);

        /// <param name="isBatchWorkspace">True keeps it as the workspace of an orphaned batch.</param>
        void SaveWorkspaceConfiguration(WorkspaceConfiguration configuration, bool isBatchWorkspace = false);

        WorkspaceConfiguration CreateTemporaryWorkspaceConfiguration(string id = null);

        /// <summary>Opens an item of any kind (workspace, batch, session, document class) as a workspace.</summary>
        WorkspaceConfiguration CreateWorkspaceConfiguration(ConfigurationItem item);

        WorkspaceConfiguration CreateWorkspaceConfigurationFromID(string id);

        WorkspaceConfiguration CreateWorkspaceConfigurationFromPath(string path);

        void DeleteWorkspace(ConfigurationItem item);
    }
}
