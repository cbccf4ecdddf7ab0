using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Interfaces;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using System.Collections.Generic;

namespace Obnevio.QuickFields.Scanning.Notifications
{
    /// <summary>
    /// Carries the save-workspace prompt's inputs to the dialog and its result back. Because it
    /// derives from Confirmation, the handler reads the outcome from Confirmed together with
    /// WorkspaceName.
    /// </summary>
    public class SaveWorkspaceNotification : Confirmation
    {
        /// <summary>
        /// Constructs a new instance of <see cref="SaveWorkspaceNotification"/> class.
        /// </summary>
        /// <param name="currentName"> Name to save in the name textbox. </param>
        /// <param name="existingWorkspaces"> Enumerable containing the list of <see cref="Configuration"/>s names. </param>
        /// <param name="isSession"> Whether the window is saving a session. </param>
        public SaveWorkspaceNotification(string currentName, IEnumerable<ConfigurationItem> existingWorkspaces, bool isSession, string defaultName, IBatchService batchService)
        {
            // Each argument is stored as given, with no null or duplicate check. Duplicate names
            // in ExistingWorkspaces are for the prompt to handle.
            this.ExistingWorkspaces = existingWorkspaces;
            // Stays settable so the dialog can write back the name the user typed. Reading it
            // after the prompt closes gives the chosen name, not currentName.
            this.WorkspaceName = currentName;
            this.IsSession = isSession;
            this.DefaultWorkspaceName = defaultName;
            // Only the constructor sets the batch service. The prompt saves from this instance
            // rather than resolving its own.
            this.BatchService = batchService;
        }

        /// <summary>
        /// The current workspace name.
        /// </summary>
        public string WorkspaceName { get; set; }

        /// <summary>
        /// List of existing workspaces in the database.
        /// </summary>
        public IEnumerable<ConfigurationItem> ExistingWorkspaces { get; private set; }

        /// <summary>
        /// Name to default the workspace to when produced.
        /// </summary>
        public string DefaultWorkspaceName { get; set; }

        /// <summary>
        /// Whether we are saving a session profile.
        /// </summary>
        public bool IsSession { get; set; }

        /// <summary>
        /// The batch service the workspace would save from.
        /// </summary>
        public IBatchService BatchService { get; private set; }
    }
}
