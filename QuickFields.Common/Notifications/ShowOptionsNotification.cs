using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;

namespace Obnevio.QuickFields.Notifications
{
    /// <summary>
    /// Opens the options dialog with the current options; on OK it carries back the changed ones.
    /// </summary>
    public class ShowOptionsNotification : Confirmation
    {
        public ShowOptionsNotification(OptionsValueSet options, IWorkspaceService workspaceService, IOptionsService optionsService)
        {
            Options = options;
            WorkspaceService = workspaceService;
            OptionsService = optionsService;
        }

        public OptionsValueSet Options { get; set; }

        public IWorkspaceService WorkspaceService { get; private set; }

        public IOptionsService OptionsService { get; private set; }
    }
}
