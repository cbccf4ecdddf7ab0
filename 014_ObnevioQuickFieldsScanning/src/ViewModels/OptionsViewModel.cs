/*
 * Provides the data for an options dialog. Values come in through a ShowOptionsNotification, and
 * only the options the user changed are returned through the same notification. Setting
 * Notification seeds each option from the notification's option set. It then loads the workspace
 * list on a background task, and the default-workspace option joins the shared options list only
 * when that load finishes. AcceptChanges, ResetToDefaults and the search filter all walk that
 * list, so they cover the default-workspace option only after it has been added. Each option is
 * addressed by a category/name pair, such as "Prompts" or "Startup", which keys both the incoming
 * and outgoing option sets.
 */
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Notifications;
using Obnevio.QuickFields.ViewModels;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Obnevio.QuickFields.Scanning.ViewModels
{
    public class OptionsViewModel : BindableBase, IInteractionRequestAware
    {
        private ShowOptionsNotification notification;
        /// <summary>
        /// Filled by LoadWorkspaces on the background load. AcceptChanges reads it to turn a chosen
        /// workspace name back into its ID, and LoadDefaultWorkspace reads it to do the reverse.
        /// </summary>
        private IEnumerable<ConfigurationItem> workspaceConfigurationItems;
        /// <summary>
        /// Every option that is seeded, searched, reset and saved. Its order is the constructor's
        /// order, with the default-workspace option added last once loading completes.
        /// </summary>
        private List<IOptionViewModel> options = new List<IOptionViewModel>();
        private string searchText = string.Empty;

        public OptionsViewModel()
        {
            AcceptChangesCommand = new DelegateCommand(AcceptChanges);
            DiscardChangesCommand = new DelegateCommand(DiscardChanges);
            ResetToDefaultsCommand = new DelegateCommand(ResetToDefaults);

            ConfirmWhenStoringDocuments = new OptionViewModel<bool>("Prompts", "ConfirmWhenStoringDocuments", Resources.Option_ConfirmWhenStoringDocuments);
            ConfirmWhenStoringDocumentsWithErrors = new OptionViewModel<bool>("Prompts", "ConfirmWhenStoringDocumentsWithErrors", Resources.Option_ConfirmWhenStoringDocumentsWithErrors);
            ConfirmWhenDeletingDocuments = new OptionViewModel<bool>("Prompts", "ConfirmWhenDeletingDocuments", Resources.Option_ConfirmWhenDeletingDocuments);
            ConfirmWhenReprocessingDocuments = new OptionViewModel<bool>("Prompts", "ConfirmWhenReprocessingDocuments", Resources.Option_ConfirmWhenReprocessingDocuments);
            ConfirmWhenClosingAppWhileScanning = new OptionViewModel<bool>("Prompts", "ConfirmWhenClosingAppWhileScanning", Resources.Option_ConfirmWhenClosingAppWhileScanning);
            ConfirmWhenDeletingWorkspace = new OptionViewModel<bool>("Prompts", "ConfirmWhenDeletingWorkspace", Resources.Option_ConfirmWhenDeletingWorkspaces);
            ConfirmWhenClosingWorkspaceWithDocuments = new OptionViewModel<bool>("Prompts", "ConfirmWhenClosingWorkspaceWithDocuments", Resources.Option_ConfirmWhenClosingWorkspaceWithDocuments);
            ConfirmWhenStoppingScanning = new OptionViewModel<bool>("Prompts", "ConfirmWhenStoppingScanning", Resources.Option_ConfirmWhenStoppingScanning);
            ConfirmWhenConfigurationUpdated = new OptionViewModel<bool>("Prompts", "ConfirmWhenConfigurationUpdated", Resources.Option_ConfirmWhenConfigurationUpdated);

            EmptyDocumentBehavior = new ListOptionViewModel<EmptyDocumentBehavior>("Prompts", "EmptyDocumentBehavior", Resources.Option_EmptyDocumentBehavior);

            FocusBehaviorOnDocumentSelection = new ListOptionViewModel<FocusBehaviorOnDocumentSelection>("Revision",
                "FocusBehaviorOnDocumentSelection", Resources.Option_FocusBehaviorOnDocumentSelection);
            SelectionBehaviorOnDocumentSplit = new ListOptionViewModel<SelectionBehaviorOnDocumentSplit>("Revision",
                "SelectionBehaviorOnDocumentSplit", Resources.Option_SelectionBehaviorOnDocumentSplit);

            // Only options added here, plus the later default-workspace option, take part in
            // seeding, reset, search and saving. A new option property that is not added is never
            // read or written.
            options.Add(ConfirmWhenStoringDocuments);
            options.Add(ConfirmWhenStoringDocumentsWithErrors);
            options.Add(ConfirmWhenDeletingDocuments);
            options.Add(ConfirmWhenReprocessingDocuments);
            options.Add(ConfirmWhenClosingAppWhileScanning);
            options.Add(ConfirmWhenDeletingWorkspace);
            options.Add(ConfirmWhenClosingWorkspaceWithDocuments);
            options.Add(ConfirmWhenStoppingScanning);
            options.Add(ConfirmWhenConfigurationUpdated);
            options.Add(EmptyDocumentBehavior);
            options.Add(FocusBehaviorOnDocumentSelection);
            options.Add(SelectionBehaviorOnDocumentSplit);
        }

        public BindableTask<ListOptionViewModel<string>> DefaultWorkspace { get; private set; }

        public OptionViewModel<bool> ConfirmWhenStoringDocuments { get; private set; }

        public OptionViewModel<bool> ConfirmWhenStoringDocumentsWithErrors { get; private set; }

        public OptionViewModel<bool> ConfirmWhenDeletingWorkspace { get; private set; }

        public OptionViewModel<bool> ConfirmWhenDeletingDocuments { get; private set; }

        public OptionViewModel<bool> ConfirmWhenReprocessingDocuments { get; private set; }

        public OptionViewModel<bool> ConfirmWhenClosingAppWhileScanning { get; private set; }

        public OptionViewModel<bool> ConfirmWhenClosingWorkspaceWithDocuments { get; private set; }

        public OptionViewModel<bool> ConfirmWhenStoppingScanning { get; private set; }

        public OptionViewModel<bool> ConfirmWhenConfigurationUpdated { get; private set; }

        public ListOptionViewModel<EmptyDocumentBehavior> EmptyDocumentBehavior { get; private set; }

        public ListOptionViewModel<FocusBehaviorOnDocumentSelection> FocusBehaviorOnDocumentSelection { get; private set; }

        public ListOptionViewModel<SelectionBehaviorOnDocumentSplit> SelectionBehaviorOnDocumentSplit { get; private set; }

        public Action FinishInteraction { get; set; }

        public INotification Notification
        {
            get
            {
                return notification;
            }

            set
            {
                // Any other notification type is ignored, so the previous notification and option
                // values stay in place.
                if (value is ShowOptionsNotification)
                {
                    notification = value as ShowOptionsNotification;

                    foreach (IOptionViewModel option in options)
                    {
                        // Looks each option up in the incoming set by its category/name pair and
                        // lets the option take that value as its starting point.
                        object optionValue = notification.Options[option.OptionCategory, option.OptionName];
                        option.InitializeValue(optionValue);
                    }

                    // Task.Run with an async lambda unwraps to a Task of the list option, so the
                    // continuation below receives the built option and not a nested task.
                    Task<ListOptionViewModel<string>> loadTask = Task<ListOptionViewModel<string>>.Run(() =>
                    {
                        return LoadWorkspaces(notification.WorkspaceService);
                    });

                    // The continuation turns the stored default-workspace ID into a name and
                    // registers the option in the options list. It runs whenever the load ends,
                    // not on any set thread.
                    loadTask.ContinueWith(t =>
                    {
                        LoadDefaultWorkspace(t.Result);
                    });

                    // The load task is wrapped for binding and announced, so the view can bind to
                    // it while the workspaces are still loading.
                    DefaultWorkspace = new BindableTask<ListOptionViewModel<string>>(loadTask);
                    OnPropertyChanged(nameof(DefaultWorkspace));
                }
            }
        }

        public ICommand AcceptChangesCommand { get; private set; }

        public ICommand DiscardChangesCommand { get; private set; }

        public ICommand ResetToDefaultsCommand { get; private set; }

        public string SearchText
        {
            get
            {
                return searchText;
            }
            set
            {
                SetProperty(ref searchText, value);

                // The filter is reapplied on every assignment, so the visible options always
                // follow the current text.
                ApplySearchCriteria();
            }
        }

        /// <summary>
        /// The returned set holds only the options whose value changed, and it replaces the
        /// notification's set. For example, if only ConfirmWhenDeletingDocuments was toggled, the
        /// result has exactly that one entry. FinishInteraction runs even when there is no
        /// notification.
        /// </summary>
        private void AcceptChanges()
        {
            if (notification != null)
            {
                var optionsValueSet = new Models.OptionsValueSet();
                foreach (IOptionViewModel option in options)
                {
                    if (option.ValueHasChanged)
                    {
                        // The default workspace is shown by name but stored by ID. A
                        // "HasDefaultWorkspace" flag is written alongside it so the two always
                        // agree.
                        if (option.OptionCategory == "Startup" && option.OptionName == "DefaultWorkspace")
                        {
                            // Names are matched without regard to case. If the empty "no default"
                            // entry or any unmatched name is chosen, the else branch clears the ID
                            // and sets the flag to false.
                            ConfigurationItem item = workspaceConfigurationItems.FirstOrDefault(i => i.Name.Equals(option.Value as string, StringComparison.OrdinalIgnoreCase));
                            if (item != null)
                            {
                                optionsValueSet[option.OptionCategory, option.OptionName] = item.ID;
                                optionsValueSet["Startup", "HasDefaultWorkspace"] = true;
                            }
                            else
                            {
                                optionsValueSet[option.OptionCategory, option.OptionName] = null;
                                optionsValueSet["Startup", "HasDefaultWorkspace"] = false;
                            }
                        }
                        else
                        {
                            optionsValueSet[option.OptionCategory, option.OptionName] = option.Value;
                        }
                    }
                }

                notification.Options = optionsValueSet;
                notification.Confirmed = true;
            }

            FinishInteraction();
        }

        /// <summary>
        /// Leaves the notification's option set exactly as it was received and only marks the
        /// dialog as not confirmed.
        /// </summary>
        private void DiscardChanges()
        {
            if (notification != null)
            {
                notification.Confirmed = false;
            }

            FinishInteraction();
        }

        /// <summary>
        /// Values are assigned through Value, as a user edit would be. Nothing reaches the
        /// notification until AcceptChanges runs, and nothing happens when there is no options
        /// service.
        /// </summary>
        private void ResetToDefaults()
        {
            if (notification != null && notification.OptionsService != null)
            {
                foreach (IOptionViewModel option in options)
                {
                    var defaultOption = notification.OptionsService.DefaultOptions[option.OptionCategory, option.OptionName];
                    option.Value = defaultOption;
                }
            }
        }

        /// <summary>
        /// Matching ignores case and uses substring containment. An empty search clears every
        /// filter. With "del", an option stays visible only if its search text contains "del".
        /// </summary>
        private void ApplySearchCriteria()
        {
            var lowered = SearchText.ToLower();
            foreach (var option in options)
            {
                option.IsFiltered = !string.IsNullOrEmpty(lowered) && !option.SearchText.ToLower().Contains(lowered);
            }
        }

        /// <summary>
        /// Runs on the background load and stores the fetched items in workspaceConfigurationItems.
        /// It returns the list option with an empty first entry, followed by the workspace names in
        /// the order the service returned them.
        /// </summary>
        private async Task<ListOptionViewModel<string>> LoadWorkspaces(IWorkspaceService workspaceService)
        {
            workspaceConfigurationItems = await workspaceService.GetAllWorkspacesAsync();

            var listItems = workspaceConfigurationItems.Select(ws => new ListOptionViewModel<string>.ListItem(ws.Name));
            List<ListOptionViewModel<string>.ListItem> workspaceItems = new List<ListOptionViewModel<string>.ListItem>();
            workspaceItems.Add(new ListOptionViewModel<string>.ListItem(string.Empty, null)); // represent no default workspace.
            workspaceItems.AddRange(listItems);
            return new ListOptionViewModel<string>("Startup", "DefaultWorkspace", Resources.DefaultWorkspace, workspaceItems);
        }

        /// <summary>
        /// Sets the starting value only when the stored ID matches a loaded workspace. Otherwise
        /// the option keeps its default selection.
        /// </summary>
        private void LoadDefaultWorkspace(IOptionViewModel option)
        {
            string defaultWorkspaceID = notification.Options[option.OptionCategory, option.OptionName] as string;
            var workspace = workspaceConfigurationItems.FirstOrDefault(i => i.ID == defaultWorkspaceID);
            if (workspace != null)
            {
                option.InitializeValue(workspace.Name);
            }

            // An existing default-workspace entry is replaced rather than appended, so the list
            // never holds two options with the same key.
            var result = options.FirstOrDefault(o => o.OptionCategory == "Startup" && o.OptionName == "DefaultWorkspace");
            if (result == null)
            {
                options.Add(option);
            }
            else
            {
                options[options.IndexOf(result)] = option;
            }
        }
    }
}
