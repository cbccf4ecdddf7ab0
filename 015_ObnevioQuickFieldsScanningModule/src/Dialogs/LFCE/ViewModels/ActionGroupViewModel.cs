/*
 * Manages one group of actions together with a filter that picks which kinds of documents and
 * shortcuts the group applies to. Four bool properties each toggle one flag of the private
 * `Filter`. The setter of `Filter` picks a resource string for `Description` from the exact
 * combination of flags. Commands from the view add actions by `ActionType`. The command path
 * allows at most one action of each type. Every added action gets a delete command that leads back
 * to `OnDeleteAction`, and that method raises the change notifications the bindings depend on. The
 * `Show*` properties tell the view which types can still be added. The connection ID is kept
 * current through `SetConnectionEvent`, so actions created after a change use the new connection.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio.QuickFields.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels
{
    public class ActionGroupViewModel : BindableBase
    {
        /// <summary>
        /// Holds unique action types only when actions are added through `AddActionCommand`. The
        /// public `AddAction(ActionBaseViewModel)` adds without checking.
        /// </summary>
        private ObservableCollection<ActionBaseViewModel> actions =
            new ObservableCollection<ActionBaseViewModel>();

        private string description;
        private DocumentFilter filter;
        private readonly IFieldsService fieldsService;
        private readonly IFolderBrowserService folderBrowserService;
        private readonly ITagsService tagsService;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Passed to each action when it is created. An update from `ConnectionUpdated` reaches
        /// only actions created after it.
        /// </summary>
        private string connectionID;
        /// <summary>
        /// Set when a delete action is added and cleared when one is removed through its delete
        /// command.
        /// </summary>
        private bool hasDeleteAction;

        public ActionGroupViewModel(string connectionID, IFieldsService fieldService, ITagsService tagService, IFolderBrowserService folderBrowserService, IEventAggregator eventAggregator)
        {
            fieldsService = fieldService;
            this.folderBrowserService = folderBrowserService;
            tagsService = tagService;
            this.eventAggregator = eventAggregator;
            this.connectionID = connectionID;
            // Goes through the `Filter` setter, so `Description` starts as `LFCE_AllDocuments`,
            // the text for Documents plus EDocuments.
            Filter = DocumentFilter.Documents | DocumentFilter.EDocuments;
            ChangeFilterCommand = new DelegateCommand(ChangeFilter);
            // The parameter is nullable, so a command raised with no action type arrives as null
            // and is ignored.
            AddActionCommand = new DelegateCommand<ActionType?>(AddAction);
            DeleteActionCommand = new DelegateCommand<ActionBaseViewModel>(DeleteAction);

            this.eventAggregator.GetEvent<SetConnectionEvent>().Subscribe(ConnectionUpdated);
        }

        public string Description
        {
            get { return description; }
            set { SetProperty(ref description, value); }
        }

        /// <summary>
        /// Each of the four `Is*` setters sets or clears one flag and leaves the others alone. For
        /// example, starting from Documents|EDocuments, setting this to false leaves EDocuments,
        /// and `Description` becomes `LFCE_EDocuments`.
        /// </summary>
        public bool IsDocument
        {
            get { return Filter.HasFlag(DocumentFilter.Documents); }
            set
            {
                if (value)
                {
                    Filter |= DocumentFilter.Documents;
                }
                else
                {
                    Filter &= ~DocumentFilter.Documents;
                }
            }
        }

        public bool IsDocumentShortcut
        {
            get { return Filter.HasFlag(DocumentFilter.DocumentShortcuts); }
            set
            {
                if (value)
                {
                    Filter |= DocumentFilter.DocumentShortcuts;
                }
                else
                {
                    Filter &= ~DocumentFilter.DocumentShortcuts;
                }
            }
        }

        public bool IsEDocument
        {
            get { return Filter.HasFlag(DocumentFilter.EDocuments); }
            set
            {
                if (value)
                {
                    Filter |= DocumentFilter.EDocuments;
                }
                else
                {
                    Filter &= ~DocumentFilter.EDocuments;
                }
            }
        }

        public bool IsEDocumentShortcut
        {
            get { return Filter.HasFlag(DocumentFilter.EDocumentShortcuts); }
            set
            {
                if (value)
                {
                    Filter |= DocumentFilter.EDocumentShortcuts;
                }
                else
                {
                    Filter &= ~DocumentFilter.EDocumentShortcuts;
                }
            }
        }

        /// <summary>
        /// True only while the group has no actions at all, so Delete can be offered only as the
        /// first action. Once any action exists it is hidden. `AddAction` and `OnDeleteAction`
        /// raise notifications for it.
        /// </summary>
        public bool ShowDeleteAction
        {
            get
            {
                if (Actions.Count > 0)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// True while no `MoveDocument` action exists. The other `Show*` properties below follow
        /// the same rule for their own types.
        /// </summary>
        public bool ShowMoveAction
        {
            get
            {
                return !Actions.Any(a => a.Type == ActionType.MoveDocument);
            }
        }

        public bool ShowAssignFieldsAction
        {
            get { return !Actions.Any(a => a.Type == ActionType.AssignFields); }
        }

        public bool ShowAssignTagsAction
        {
            get { return !Actions.Any(a => a.Type == ActionType.AssignTags); }
        }

        public bool ShowAssignTemplateAction
        {
            get { return !Actions.Any(a => a.Type == ActionType.AssignTemplate); }
        }

        public bool HasDeleteAction
        {
            get
            {
                return hasDeleteAction;
            }
        }

        public DelegateCommand ChangeFilterCommand { get; private set; }

        public DelegateCommand<ActionBaseViewModel> DeleteActionCommand { get; private set; }
        public DelegateCommand<ActionType?> AddActionCommand { get; private set; }
        public ObservableCollection<ActionBaseViewModel> Actions
        {
            get
            {
                return actions;
            }
        }
        public bool HasActions
        {
            get { return Actions.Count > 0; }
        }

        /// <summary>
        /// Adds an action built elsewhere, for example one returned by `CreateAction`. It does not
        /// check for duplicates and raises no property notifications. It does wire the delete
        /// command and set the delete flag itself.
        /// </summary>
        public void AddAction(ActionBaseViewModel action)
        {
            Actions.Add(action);
            action.DeleteActionCommand = new DelegateCommand<ActionBaseViewModel>(OnDeleteAction);
            if (action is DeleteActionViewModel)
            {
                hasDeleteAction = true;
            }
        }

        private void ChangeFilter()
        {
        }

        /// <summary>
        /// Target of `AddActionCommand`. A null type or a type already in the list returns early,
        /// before anything is added or notified.
        /// </summary>
        private void AddAction(ActionType? actionType)
        {
            if (actionType is null)
            {
                return;
            }

            if (actions.Any(a => a.Type == actionType)) { return; }

            switch (actionType)
            {
                case ActionType.AssignFields:
                    actions.Add(new AssignFieldsViewModel(connectionID, fieldsService, eventAggregator));
                    break;

                case ActionType.AssignTags:
                    actions.Add(new AssignTagsViewModel(connectionID, tagsService, eventAggregator));
                    break;
                case ActionType.AssignTemplate:
                    actions.Add(new AssignTemplateViewModel(connectionID, fieldsService, eventAggregator));
                    break;
                // `HasDeleteAction` is notified here because only this branch changes it. The
                // notifications after the switch cover the count-based properties.
                case ActionType.DeleteDocument:
                    actions.Add(new DeleteActionViewModel());
                    hasDeleteAction = true;
                    OnPropertyChanged(() => HasDeleteAction);
                    break;

                case ActionType.MoveDocument:
                    actions.Add(new MoveActionViewModel(connectionID, fieldsService, folderBrowserService, eventAggregator));
                    break;

                default:
                    break;
            }
            // handle the deletion of the recent action just added to the list
            this.actions[this.actions.Count - 1].DeleteActionCommand = new DelegateCommand<ActionBaseViewModel>(OnDeleteAction);
            // `HasActions` and `ShowDeleteAction` are computed from the collection count, so
            // bindings recompute them only when notified.
            OnPropertyChanged(() => this.Actions);
            OnPropertyChanged(() => this.HasActions);
            OnPropertyChanged(() => this.ShowDeleteAction);
        }

        /// <summary>
        /// Runs through the command each action receives on being added.
        /// `ObservableCollection.Remove` returns false and does nothing if the action is not in the
        /// list. Removing a delete action clears the flag, which lets Delete be chosen again once
        /// the list is empty.
        /// </summary>
        private void OnDeleteAction(ActionBaseViewModel action)
        {
            this.actions.Remove(action);
            if (action is DeleteActionViewModel)
            {
                hasDeleteAction = false;
                OnPropertyChanged(() => HasDeleteAction);
            }
            OnPropertyChanged(() => this.Actions);
            OnPropertyChanged(() => this.HasActions);
            OnPropertyChanged(() => this.ShowDeleteAction);
        }

        /// <summary>
        /// The setter compares the whole flag value against each of the 15 non-empty combinations
        /// of the four flags and picks the matching resource string. For example,
        /// Documents|DocumentShortcuts gives `LFCE_DocumentsShortcuts`. When every flag is cleared,
        /// no branch matches and `Description` keeps its previous text.
        /// </summary>
        private DocumentFilter Filter
        {
            get { return filter; }

            set
            {
                filter = value;
                if (filter == DocumentFilter.Documents)
                    Description = Resources.LFCE_Documents;
                else if (filter == DocumentFilter.EDocuments)
                    Description = Resources.LFCE_EDocuments;
                else if (filter == DocumentFilter.DocumentShortcuts)
                    Description = Resources.LFCE_DocumentShortcuts;
                else if (filter == DocumentFilter.EDocumentShortcuts)
                    Description = Resources.LFCE_EDocumentShortcuts;
                else if (filter == (DocumentFilter.Documents | DocumentFilter.EDocuments))
                    Description = Resources.LFCE_AllDocuments;
                else if (filter == (DocumentFilter.DocumentShortcuts | DocumentFilter.EDocumentShortcuts))
                    Description = Resources.LFCE_AllShortcuts;
                else if (filter == (DocumentFilter.Documents | DocumentFilter.DocumentShortcuts))
                    Description = Resources.LFCE_DocumentsShortcuts;
                else if (filter == (DocumentFilter.Documents | DocumentFilter.EDocumentShortcuts))
                    Description = Resources.LFCE_DocumentsEDocumentShortcuts;
                else if (filter == (DocumentFilter.EDocuments | DocumentFilter.EDocumentShortcuts))
                    Description = Resources.LFCE_EDocumentsShortcuts;
                else if (filter == (DocumentFilter.EDocuments | DocumentFilter.DocumentShortcuts))
                    Description = Resources.LFCE_EDocumentsDocumentShortcuts;
                else if (filter == (DocumentFilter.Documents | DocumentFilter.EDocuments | DocumentFilter.DocumentShortcuts))
                    Description = Resources.LFCE_AllDocsDocShortcuts;
                else if (filter == (DocumentFilter.Documents | DocumentFilter.EDocuments | DocumentFilter.EDocumentShortcuts))
                    Description = Resources.LFCE_AllDocsEDocShortcuts;
                else if (filter == (DocumentFilter.Documents | DocumentFilter.DocumentShortcuts | DocumentFilter.EDocumentShortcuts))
                    Description = Resources.LFCE_AllShortcutsDocuments;
                else if (filter == (DocumentFilter.EDocuments | DocumentFilter.DocumentShortcuts | DocumentFilter.EDocumentShortcuts))
                    Description = Resources.LFCE_AllShortcutsEDocs;
                else if (filter == (DocumentFilter.Documents | DocumentFilter.EDocuments | DocumentFilter.DocumentShortcuts | DocumentFilter.EDocumentShortcuts))
                    Description = Resources.LFCE_AllShortcutsAllDocuments;
            }
        }

        private void DeleteAction(ActionBaseViewModel actionViewModel)
        {
            OnPropertyChanged(() => HasActions);
        }

        /// <summary>
        /// Handler for `SetConnectionEvent`. It only stores the new ID, and actions already in the
        /// list keep the one they were created with.
        /// </summary>
        private void ConnectionUpdated(string connectionID)
        {
            this.connectionID = connectionID;
        }
    }
}
