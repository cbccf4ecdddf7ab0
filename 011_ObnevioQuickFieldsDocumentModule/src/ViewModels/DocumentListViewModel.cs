/*
 * Backs the document list pane. It keeps every loaded document as a view model in Documents and
 * derives DisplayedDocuments from it through a filter. It also mirrors selection to and from the
 * shared document selection service. Work arrives through bound commands, shared global composite
 * commands, Prism event-aggregator messages about loading, creation, updates, storing and
 * processing, and selection-service events. Store, delete and reprocess each pass through confirm
 * methods that end in an internal method doing the work, and deletion and reprocessing run on
 * background tasks. Several flags and storeDocumentCounter are set in one method and cleared in
 * another, so each method's effect depends on the order in which these paths run.
 */
using Obnevio.QuickFields.Commands;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Enums;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using IProcessingService = Obnevio.QuickFields.Interfaces.IProcessingService;
using Obnevio.QuickFields.ViewModels;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.Regions;
using Unity;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Document = Obnevio.QuickFields.Models.Document;
using DocumentChanges = Obnevio.QuickFields.Events.DocumentChanges;
using EventArgs = System.EventArgs;
using ThreadOption = Microsoft.Practices.Prism.PubSubEvents.ThreadOption;

namespace Obnevio.QuickFields.DocumentModule.ViewModels
{
    /// <summary>
    /// IsSelected on each DocumentViewModel follows the selection service rather than leading it:
    /// list clicks reach the service through OnSelectionChanged, and the flags are written here
    /// when the service reports back through SelectionService_DocumentSelectionChanged.
    /// </summary>
    public class DocumentListViewModel : BindableBase
    {
        private readonly ILocalDocumentService documentService;
        private readonly Microsoft.Practices.Prism.PubSubEvents.IEventAggregator eventAggregator;
        private readonly IRegionManager regionManager;
        private readonly IStorageService storageService;
        private readonly IAccountService accountService;
        private readonly IOptionsService optionsService;
        /// <summary>
        /// Kept after construction so each DocumentViewModel can be created with the same
        /// container.
        /// </summary>
        private readonly IUnityContainer container;
        private readonly IDocumentSelectionService selectionService;
        private readonly IProcessingService processingService;
        private readonly IConfigurationService configService;
        private readonly IProcessConfigurationService processingConfigService;
        private readonly IApplicationManagementService appService;
        private bool useCompactLayout;
        /// <summary>
        /// Set around every selection change this class makes itself, so OnSelectionChanged ignores
        /// list selection events caused by those changes instead of sending the same selection back
        /// to the service. UpdateDisplayedDocuments clears it only from a dispatcher callback, so
        /// it can stay set a little longer than the method call.
        /// </summary>
        private bool isChangingSelection;
        /// <summary>
        /// True while StoreDocumentsInternal awaits the storage service; it makes a second store
        /// call do nothing and makes both store commands report that they cannot execute.
        /// </summary>
        private bool isStoring;
        /// <summary>
        /// True from the moment AssignDocumentClass hands documents to processing, or a
        /// ProcessingStartedEvent arrives, until a ProcessingCompletedEvent clears it. While it is
        /// set, another AssignDocumentClass throws a busy error, and
        /// ReprocessSelectedDocumentsInternal spins on it between document-class groups.
        /// </summary>
        private bool isProcessing;
        /// <summary>
        /// Every document of the current configuration in list order; DisplayedDocuments is always
        /// rebuilt from this collection and never edited on its own.
        /// </summary>
        private ObservableCollectionEx<DocumentViewModel> documents;
        private ObservableCollectionEx<DocumentViewModel> displayedDocuments;
        private DocumentFilterViewModel documentFilter;
        private bool showFilter;
        /// <summary>
        /// Set while documents load or processing runs so UpdateDisplayedDocuments skips its
        /// rebuild; the matching end handlers clear it and rebuild once.
        /// </summary>
        private bool preventUpdateDisplayedDocuments;
        /// <summary>
        /// Number of store results still expected from the current store run. Each stored or failed
        /// event subtracts one, and the event that brings it to zero publishes
        /// StoringCompletedEvent. Example: storing 3 documents sets it to 3, and the third result
        /// event publishes the completion.
        /// </summary>
        private int storeDocumentCounter;

        /// <summary>
        /// Resolves all services from the given container, then wires events, commands, gestures
        /// and subscriptions, and finally starts an initial load on a background task. Order
        /// matters here: ToggleCompactLayoutCommand and eventAggregator must exist before
        /// UseCompactLayout is assigned from the layout query, because its setter calls into both.
        /// </summary>
        public DocumentListViewModel(IUnityContainer unityContainer)
        {
            container = unityContainer;
            documentService = container.Resolve<ILocalDocumentService>();
            eventAggregator = container.Resolve<Microsoft.Practices.Prism.PubSubEvents.IEventAggregator>();
            regionManager = container.Resolve<IRegionManager>();
            storageService = container.Resolve<IStorageService>();
            accountService = container.Resolve<IAccountService>();
            optionsService = container.Resolve<IOptionsService>();
            selectionService = container.Resolve<IDocumentSelectionService>();
            processingService = container.Resolve<IProcessingService>();
            configService = container.Resolve<IConfigurationService>();
            processingConfigService = container.Resolve<IProcessConfigurationService>();
            appService = container.Resolve<IApplicationManagementService>();

            // Every selection change, whether made here or elsewhere, comes back through this
            // handler, which sets IsSelected on the view models and rewires the page commands.
            selectionService.DocumentSelectionChanged += SelectionService_DocumentSelectionChanged;
            // The storage service raises this when it needs credentials for a connection;
            // HandleCredentialsRequest answers it through a login dialog.
            storageService.CredentialsRequested += HandleCredentialsRequest;

            documentFilter = new DocumentFilterViewModel();
            documentFilter.FilterChanged += DocumentFilter_FilterChanged;

            documents = new ObservableCollectionEx<DocumentViewModel>();
            // Subscribed before any document is added, so each later add, remove or reset
            // re-filters and rebuilds DisplayedDocuments.
            documents.CollectionChanged += Documents_CollectionChanged;
            displayedDocuments = new ObservableCollectionEx<DocumentViewModel>();

            // The view binds to these interaction requests to show dialogs; each Raise call passes
            // a callback that runs with the dialog's result.
            ConfirmDeleteDocumentsRequest = new InteractionRequest<ConfirmationPromptViewModel>();
            ConfirmStoreDocumentsRequest = new InteractionRequest<ConfirmationPromptViewModel>();
            ConfirmReprocessDocumentsRequest = new InteractionRequest<ConfirmationPromptViewModel>();
            AssignDocumentClassRequest = new InteractionRequest<ChooseDocumentClassesViewModel>();
            ObnevioLoginRequest = new InteractionRequest<LoginRequestViewModel>();

            SelectionChangedCommand = new DelegateCommand<SelectionChangedEventArgs>(OnSelectionChanged);
            // Enabled when at least one selected document allows its HasBeenReviewed state to
            // change; executing toggles that state through MarkSelectedDocumentsAsReviewed.
            MarkAsReviewedCommand = new DelegateCommandEx(() => MarkSelectedDocumentsAsReviewed(), () => SelectedDocuments.Any(doc => doc.AllowReviewDocuments));

            StoreAllDocumentsCommand = new DelegateCommand(StoreAllDocuments, CanStoreAllDocuments);
            DeleteAllDocumentsCommand = new DelegateCommand(DeleteAllDocuments, () => HasDocuments);
            // Executing flips UseCompactLayout, whose setter publishes LayoutChangedEvent to the
            // rest of the application.
            ToggleCompactLayoutCommand = new DelegateCommandEx(() => { UseCompactLayout = !UseCompactLayout; }, () => UseCompactLayout);
            // Enabled only when exactly one document is selected; SelectedDocuments is recomputed
            // from the view models on each CanExecute query.
            ViewSelectedDocumentCommand = new DelegateCommand(ViewSelectedDocument, () => SelectedDocuments.Count() == 1);

            // Execute and CanExecute call the same search. With dontPerformSelection set,
            // SelectNextDocument only reports whether a target exists, so each of these commands
            // is enabled exactly when executing it would move the selection.
            GoToNextDocumentCommand = new DelegateCommand(() => SelectNextDocument(true), () => SelectNextDocument(true, false, true));
            GoToPreviousDocumentCommand = new DelegateCommand(() => SelectNextDocument(false), () => SelectNextDocument(false, false, true));
            GoToNextDocumentWithErrorCommand = new DelegateCommand(() => SelectNextDocument(true, true), () => SelectNextDocument(true, true, true));
            GoToPreviousDocumentWithErrorCommand = new DelegateCommand(() => SelectNextDocument(false, true), () => SelectNextDocument(false, true, true));

            // These composite page commands start empty. SelectionService_DocumentSelectionChanged
            // unregisters everything and registers the page commands of each selected document, so
            // they act on the pages of the currently selected documents.
            RescanSelectedPageCommand = new CompositeCommand();
            RotateSelectedPagesCommand = new CompositeCommand();
            CreateDocumentFromSelectedPagesCommand = new CompositeCommand();
            SplitDocumentAtSelectedPageCommand = new CompositeCommand();
            DeleteSelectedPagesCommand = new CompositeCommand();
            CutSelectedPagesCommand = new CompositeCommand();
            PastePagesCommand = new CompositeCommand();

            // Gestures are registered by name under a context, and the same key may appear in two
            // contexts: Delete with no modifiers is bound to DeletePages here and to
            // DeleteDocuments under the Document context below.
            GestureService.Instance.RegisterContext("Thumbnails", Resources.Category_Thumbnails);
            GestureService.Instance.RegisterCommand("CutPages", "Thumbnails", Resources.Page_Menu_Cut, Key.X, ModifierKeys.Control);
            GestureService.Instance.RegisterCommand("PastePages", "Thumbnails", Resources.Page_Menu_Paste, Key.V, ModifierKeys.Control);
            GestureService.Instance.RegisterCommand("SplitDocument", "Thumbnails", Resources.Page_Menu_SplitFrom, Key.D, ModifierKeys.Control);
            GestureService.Instance.RegisterCommand("CreateDocument", "Thumbnails", Resources.Page_Menu_CreateFrom, Key.D, ModifierKeys.Control | ModifierKeys.Shift);
            GestureService.Instance.RegisterCommand("RotatePages", "Thumbnails", Resources.Page_Menu_Rotate, Key.R, ModifierKeys.Control | ModifierKeys.Alt);
            GestureService.Instance.RegisterCommand("RotatePagesAlternate", "Thumbnails", Resources.Page_Menu_Rotate, Key.Right, ModifierKeys.Control | ModifierKeys.Alt);
            GestureService.Instance.RegisterCommand("DeletePages", "Thumbnails", Resources.Page_Menu_Delete, Key.Delete, ModifierKeys.None);
            GestureService.Instance.RegisterCommand("RescanPage", "Thumbnails", Resources.Page_Menu_Rescan, Key.R, ModifierKeys.Control | ModifierKeys.Shift);

            // AssignDocumentClassCommand, ReprocessDocumentsCommand and DeleteDocumentsCommand are
            // static properties, so each new instance's constructor replaces the commands set by
            // an earlier one. Their string parameter is a document ID from a context menu, or null
            // or empty from the toolbar.
            AssignDocumentClassCommand = new DelegateCommand<string>(ShowDocumentClassDialog);
            ReprocessDocumentsCommand = new DelegateCommand<string>(ReprocessDocuments, CanReprocessDocuments);
            StoreDocumentsCommand = new DelegateCommand(StoreDocuments, CanStoreDocuments);
            DeleteDocumentsCommand = new DelegateCommand<string>(DeleteDocuments);

            GestureService.Instance.RegisterContext("Document", Resources.Category_Document);
            GestureService.Instance.RegisterCommand("AssignDocumentClass", "Document", Resources.DocumentList_AssignDocumentClass, Key.P, ModifierKeys.Control);
            GestureService.Instance.RegisterCommand("ReprocessDocuments", "Document", Resources.DocumentList_Reprocess, Key.P, ModifierKeys.Control | ModifierKeys.Shift);
            GestureService.Instance.RegisterCommand("StoreDocuments", "Document", Resources.DocumentList_Store, Key.T, ModifierKeys.Control);
            GestureService.Instance.RegisterCommand("DeleteDocuments", "Document", Resources.DocumentList_Delete, Key.Delete, ModifierKeys.None);

            // Registering with the shared global composite commands lets commands invoked
            // elsewhere in the application run these instance commands.
            GlobalCommands.StoreDocuments.RegisterCommand(StoreDocumentsCommand);
            GlobalCommands.StoreAllDocuments.RegisterCommand(StoreAllDocumentsCommand);
            GlobalCommands.DeleteAllDocuments.RegisterCommand(DeleteAllDocumentsCommand);
            GlobalCommands.MarkDocumentAsReviewed.RegisterCommand(MarkAsReviewedCommand);
            GlobalCommands.ToggleCompactLayout.RegisterCommand(ToggleCompactLayoutCommand);
            GlobalCommands.GoToNextDocument.RegisterCommand(GoToNextDocumentCommand);
            GlobalCommands.GoToPreviousDocument.RegisterCommand(GoToPreviousDocumentCommand);
            GlobalCommands.GoToNextDocumentWithError.RegisterCommand(GoToNextDocumentWithErrorCommand);
            GlobalCommands.GoToPreviousDocumentWithError.RegisterCommand(GoToPreviousDocumentWithErrorCommand);

            // Handlers subscribed with ThreadOption.UIThread run on the UI thread.
            // StoreDocumentErrorEvent and ChangeLayoutEvent use Prism's default option and run on
            // the publishing thread.
            eventAggregator.GetEvent<QuickFields.Events.OpenApplicationConfigurationEvent>().Subscribe(OnLoad, ThreadOption.UIThread);
            eventAggregator.GetEvent<QuickFields.Events.DocumentCreatedEvent>().Subscribe(OnNewDocument, ThreadOption.UIThread);
            eventAggregator.GetEvent<QuickFields.Events.DocumentLoadedEvent>().Subscribe(OnLoadDocument, ThreadOption.UIThread);
            eventAggregator.GetEvent<QuickFields.Events.DocumentUpdatedEvent>().Subscribe(OnDocumentUpdated, ThreadOption.UIThread);
            eventAggregator.GetEvent<QuickFields.Events.DocumentStoredEvent>().Subscribe(OnDocumentStored, ThreadOption.UIThread);
            eventAggregator.GetEvent<QuickFields.Events.StoreDocumentErrorEvent>().Subscribe(OnDocumentStoreError);
            eventAggregator.GetEvent<QuickFields.Events.ChangeLayoutEvent>().Subscribe(HandleChangeLayoutEvent);
            eventAggregator.GetEvent<QuickFields.Events.RequestDeleteDocumentEvent>().Subscribe(OnRequestDeleteDocument, ThreadOption.UIThread);
            eventAggregator.GetEvent<QuickFields.Events.ProcessingStartedEvent>().Subscribe(HandleProcessingStarted, ThreadOption.UIThread);
            eventAggregator.GetEvent<QuickFields.Events.ProcessingCompletedEvent>().Subscribe(HandleProcessingStopped, ThreadOption.UIThread);
            eventAggregator.GetEvent<QuickFields.Events.DocumentsLoadingStartEvent>().Subscribe(HandleDocumentsLoadingStart, ThreadOption.UIThread);
            eventAggregator.GetEvent<QuickFields.Events.DocumentsLoadingEndEvent>().Subscribe(HandleDocumentsLoadingEnd, ThreadOption.UIThread);

            // Queries the current compact-layout setting. A subscriber that answers sets Handled
            // and Data on the same args object during Publish, so the value is read right after
            // the call. If no subscriber handles it, useCompactLayout keeps its default of false.
            var eventArgs = new QuickFields.Events.RequestLayoutInfoEventArgs(string.Empty, QuickFields.Events.LayoutChangeType.Compact, false);
            eventAggregator.GetEvent<QuickFields.Events.RequestLayoutInfoEvent>().Publish(eventArgs);
            if (eventArgs.Handled)
            {
                UseCompactLayout = (bool)eventArgs.Data;
            }

            // Both focus commands raise SetFocusOnDocument and differ only in the key string that
            // tells subscribers which part to focus.
            PutFocusOnSelectedDocumentCommand = new DelegateCommand(() =>
            {
                SetFocusOnDocument?.Invoke(this, new EventArgs<string>("DocumentList"));
            });

            PutFocusOnSelectedDocumentPagesCommand = new DelegateCommand(() =>
            {
                SetFocusOnDocument?.Invoke(this, new EventArgs<string>("ScannedPages"));
            });

            GestureService.Instance.RegisterContext("DocumentList", Resources.Category_DocumentList);
            GestureService.Instance.RegisterCommand("ShowFilter", "DocumentList", Resources.DocumentList_ShowFilter, Key.F, ModifierKeys.Control);
            ShowFilterCommand = new DelegateCommand(() =>
            {
                // Prism SetProperty functionality has a check of old/new value
                // in the prop setter, thus when invoked multiple times will not fire the PropertyChanged event.
                // This function sets the property explicitly to make this possible.

                ShowFilter = true;
                ShowFilter = false;
            });

            // The first load runs on a thread-pool thread. OnLoad with null args loads the current
            // application configuration's documents only if the list is still empty.
            Task.Run(() => OnLoad(null));
        }

        #region Events

        public event EventHandler<EventArgs<string>> SetFocusOnDocument;

        /// <summary>
        /// Raised from SelectionService_DocumentSelectionChanged when exactly one document ends up
        /// selected, carrying the first view model whose IsSelected is set.
        /// </summary>
        public event EventHandler<EventArgs<DocumentViewModel>> ScrollDocumentIntoView;

        #endregion Events

        #region Commands

        public InteractionRequest<ConfirmationPromptViewModel> ConfirmDeleteDocumentsRequest { get; private set; }

        public InteractionRequest<ConfirmationPromptViewModel> ConfirmStoreDocumentsRequest { get; private set; }

        public InteractionRequest<ConfirmationPromptViewModel> ConfirmReprocessDocumentsRequest { get; private set; }

        public InteractionRequest<ChooseDocumentClassesViewModel> AssignDocumentClassRequest { get; private set; }

        public InteractionRequest<LoginRequestViewModel> ObnevioLoginRequest { get; private set; }

        public DelegateCommand<SelectionChangedEventArgs> SelectionChangedCommand { get; private set; }

        public DelegateCommandEx MarkAsReviewedCommand { get; private set; }

        public DelegateCommandEx ToggleCompactLayoutCommand { get; private set; }

        public DelegateCommand StoreDocumentsCommand { get; private set; }

        public static DelegateCommand<string> DeleteDocumentsCommand { get; private set; }

        public static DelegateCommand<string> AssignDocumentClassCommand { get; private set; }

        public static DelegateCommand<string> ReprocessDocumentsCommand { get; private set; }

        public DelegateCommand StoreAllDocumentsCommand { get; private set; }

        public DelegateCommand DeleteAllDocumentsCommand { get; private set; }

        public DelegateCommand ViewSelectedDocumentCommand { get; private set; }

        public DelegateCommand GoToNextDocumentCommand { get; private set; }

        public DelegateCommand GoToPreviousDocumentCommand { get; private set; }

        public DelegateCommand GoToNextDocumentWithErrorCommand { get; private set; }

        public DelegateCommand GoToPreviousDocumentWithErrorCommand { get; private set; }

        public CompositeCommand RescanSelectedPageCommand { get; private set; }

        public CompositeCommand RotateSelectedPagesCommand { get; private set; }

        public CompositeCommand CreateDocumentFromSelectedPagesCommand { get; private set; }

        public CompositeCommand SplitDocumentAtSelectedPageCommand { get; private set; }

        public CompositeCommand DeleteSelectedPagesCommand { get; private set; }

        public CompositeCommand CutSelectedPagesCommand { get; private set; }

        public CompositeCommand PastePagesCommand { get; private set; }

        public DelegateCommand PutFocusOnSelectedDocumentCommand { get; private set; }

        public DelegateCommand PutFocusOnSelectedDocumentPagesCommand { get; private set; }

        #endregion Commands

        #region Properties

        /// <summary>
        /// The current document list
        /// </summary>
        public ObservableCollectionEx<DocumentViewModel> Documents
        {
            get { return documents; }
        }

        /// <summary>
        /// Documents filtered and ordered as displayed
        /// Do not perform edits or selection changes on the returned collection
        /// </summary>
        public ObservableCollectionEx<DocumentViewModel> DisplayedDocuments
        {
            get { return displayedDocuments; }
        }

        /// <summary>
        /// Collection of selected documents
        /// </summary>
        public IEnumerable<DocumentViewModel> SelectedDocuments
        {
            // Recomputed on every enumeration from the view models' IsSelected flags, which
            // SelectionService_DocumentSelectionChanged keeps in line with the selection service;
            // SelectedDocumentsCount asks the service directly instead.
            get { return Documents.Where(document => document.IsSelected); }
        }

        public int SelectedDocumentsCount
        {
            get { return selectionService.SelectedDocumentsCount; }
        }

        /// <summary>
        /// Determines if the compact view layout is shown
        /// </summary>
        public bool UseCompactLayout
        {
            get { return useCompactLayout; }
            set
            {
                // SetProperty raises PropertyChanged only on a real change, but the two calls
                // after it run on every assignment, so setting the same value still republishes
                // LayoutChangedEvent. HandleChangeLayoutEvent listens to ChangeLayoutEvent, a
                // different event, so this publish does not loop back here.
                SetProperty(ref useCompactLayout, value);
                ToggleCompactLayoutCommand.RaiseIsCheckedChanged();
                eventAggregator.GetEvent<QuickFields.Events.LayoutChangedEvent>().Publish(new QuickFields.Events.LayoutChangedEventArgs(string.Empty, QuickFields.Events.LayoutChangeType.Compact, UseCompactLayout));
            }
        }

        /// <summary>
        /// Serves as the CanExecute of DeleteAllDocumentsCommand and as part of
        /// CanStoreAllDocuments; Documents_CollectionChanged announces its change.
        /// </summary>
        public bool HasDocuments => documents != null && documents.Count > 0;

        /// <summary>
        /// Set by OnLoad when a configuration is opened. It is false for Storage and InMemory
        /// scanner engines.
        /// </summary>
        public bool CanRescan { get; private set; }

        public string DocumentCount
        {
            get
            {
                // Example: with 10 documents of which 3 pass an active filter, the filtered format
                // receives 3 and 10; with no filter applied, the plain format receives only 10.
                if (!DocumentFilter.NoFiltersApplied)
                {
                    return string.Format(Resources.DocumentList_DocumentCount_Filtered, DisplayedDocuments.Count, Documents.Count);
                }
                return string.Format(Resources.DocumentList_DocumentCount, Documents.Count);
            }
        }

        public DelegateCommand ShowFilterCommand { get; private set; }

        public DocumentFilterViewModel DocumentFilter => documentFilter;

        public bool ShowFilter
        {
            get { return showFilter; }
            set { SetProperty(ref showFilter, value); }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Marks each given document hidden, through IsFiltered, when it fails SatisfiesFilter. An
        /// exception from any document ends the loop and goes to HandleApplicationException, so
        /// later documents keep their previous IsFiltered value.
        /// </summary>
        private void ApplyFilter(IEnumerable<DocumentViewModel> documents)
        {
            try
            {
                foreach (var document in documents)
                {
                    document.IsFiltered = !SatisfiesFilter(document);
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// Checks run in order and the first failing one returns false, so a document passes only
        /// when every enabled check passes. With both ShowUnidentifiedDocuments and
        /// ShowIdentifiedDocuments turned off, every document fails one of the two identity checks
        /// and the list shows nothing.
        /// </summary>
        private bool SatisfiesFilter(DocumentViewModel document)
        {
            if (DocumentFilter.ShowOnlyErrors && !document.HasErrors)
            {
                return false;
            }
            if (!DocumentFilter.ShowUnidentifiedDocuments && document.IsUnidentified)
            {
                return false;
            }
            if (!DocumentFilter.ShowIdentifiedDocuments && !document.IsUnidentified)
            {
                return false;
            }

            // Name text (not wildcard)
            if (DocumentFilter.HasNameText)
            {
                // Both sides are lowered before a plain substring test, so the text "inv" matches
                // a document named "Invoice_01".
                var filterText = DocumentFilter.NameText.ToLower();
                if (!document.Document.Name.ToLower().Contains(filterText))
                {
                    return false;
                }
            }

            // Document type text (not wildcard)
            if (DocumentFilter.HasDocumentClassText)
            {
                var filterText = DocumentFilter.DocumentClassText.ToLower();
                if (!document.Document.DocumentClass.ToLower().Contains(filterText))
                {
                    return false;
                }
            }

            // Min page count
            if (DocumentFilter.EnforceMinPageCount && int.TryParse(DocumentFilter.MinPageCount, out int minPageCount))
            {
                if (document.Document.PageCount <= minPageCount)
                {
                    return false;
                }
            }

            // Max page count
            if (DocumentFilter.EnforceMaxPageCount && int.TryParse(DocumentFilter.MaxPageCount, out int maxPageCount))
            {
                if (document.Document.PageCount >= maxPageCount)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Filtering runs first so the new selection keeps only documents that are still visible.
        /// The selection service is then updated before DisplayedDocuments is rebuilt from the new
        /// IsFiltered flags. Example: with A and B selected and B now filtered out, only A stays
        /// selected.
        /// </summary>
        private void DocumentFilter_FilterChanged(object sender, EventArgs e)
        {
            ApplyFilter(Documents);

            // Update selection if needed. Empty selection not allowed
            var newSelection = Documents.Where(doc => !doc.IsFiltered && doc.IsSelected).Select(dvm => dvm.Document);
            selectionService.SelectDocuments(newSelection, "DocumentList.FilterChanged");

            UpdateDisplayedDocuments();
        }

        private DocumentViewModel CreateDocumentViewModel(Document document)
        {
            return new DocumentViewModel(document, container);
        }

        /// <summary>
        /// documentID is non-empty when the command comes from a document's context menu.
        /// Right-clicking a selected document applies the change to the whole selection, while an
        /// unselected document is changed alone. An ID that matches no document leaves the list
        /// empty, so no dialog opens.
        /// </summary>
        private void ShowDocumentClassDialog(string documentID)
        {
            var documentsToUpdate = new List<Document>();

            if (!string.IsNullOrEmpty(documentID)) // not empty if command triggered by a doc's context menu
            {
                // If new assigning, presumably, the user is doing it from a right click,
                // either on a thumbnail or on a selected thumbnail. Either way, we want the doc that was
                // right-clicked to be in the documents that are assigned a new class. (If it's already a selected doc, just get it from the list along with all the rest of them)
                var document = Documents.FirstOrDefault(d => d.Document.ID == documentID);
                if (document != null)
                {
                    if (document.IsSelected) // right-clicked on a selected doc, just get them all
                    {
                        documentsToUpdate.AddRange(selectionService.SelectedDocuments);
                    }
                    else // right-clicked on an unselected one, just get that one
                    {
                        documentsToUpdate.Add(document.Document);
                    }
                }
            }
            else // command triggered by toolbar button: docs already guaranteed to be selected
            {
                documentsToUpdate.AddRange(selectionService.SelectedDocuments);
            }
            if (documentsToUpdate.Count > 0)
            {
                string currentItemName = null; // don't automatically select in the UI anything
                // A class is preselected only for a single document. With several documents
                // currentItemName stays null, so any confirmed document class passes the name
                // comparison in the callback.
                if (documentsToUpdate.Count == 1)
                {
                    currentItemName = documentsToUpdate[0].DocumentClass; // if only one selected, automatically set the current item to be that
                }
                var vm = new ChooseDocumentClassesViewModel(processingConfigService, currentItemName, false);
                vm.Title = Resources.AssignDocumentClass_Title;
                vm.Instructions = Resources.AssignDocumentClass_Instructions;

                AssignDocumentClassRequest.Raise(vm, result =>
                {
                    // Example: for one document of class A, choosing A again fails the name test
                    // and nothing is processed, while choosing B reassigns the document.
                    if (result.Confirmed &&
                        result.ConfigurationItem.ConfigurationType == ConfigurationType.DocumentClass &&
                        result.ConfigurationItem.Name != currentItemName) // make sure the user picked something other than the no-op
                    {
                        AssignDocumentClass(documentsToUpdate, result.ConfigurationItem);
                    }
                });
            }
        }

        /// <summary>
        /// Sets isProcessing before starting and relies on HandleProcessingStopped to clear it when
        /// ProcessingCompletedEvent arrives. It clears the flag itself when no
        /// DocumentClassConfiguration results, or when an exception other than QuickFieldsException
        /// is thrown. A QuickFieldsException, which includes the busy error thrown at the top,
        /// leaves the flag as it is and is shown to the user as a severe notification.
        /// </summary>
        private void AssignDocumentClass(List<Document> documents, ConfigurationItem newDocumentClass)
        {
            try
            {
                if (isProcessing)
                    throw new QuickFieldsException(Resources.ErrorServiceIsBusy);

                isProcessing = true;

                DocumentClassConfiguration newDocumentClassConfiguration = GetDocumentClassConfiguration(newDocumentClass);
                if (newDocumentClassConfiguration != null)
                {
                    // If we're reassigning documents, the corresponding pages are already properly closed and split.
                    newDocumentClassConfiguration.BypassIdentification = true;
                    newDocumentClassConfiguration.BypassEndPageIdentification = true;

                    processingService.ProcessDocuments(newDocumentClassConfiguration, documents);
                }
                else
                {
                    isProcessing = false;
                }
            }
            catch (Exception ex)
            {
                ex.HandleProcessingException();
                if (ex is QuickFieldsException)
                {
                    ex.DisplayUIException(null, null, Enums.NotificationSeverity.Severe);
                }
                else
                {
                    isProcessing = false;
                }
            }
        }

        /// <summary>
        /// Error-level validation errors split the documents. Those still Unreviewed or StoreFailed
        /// stay in the list and are collected for the second prompt, while those in any other state
        /// are removed and not stored. The loop walks a ToArray copy, so removing from
        /// documentsToStore does not break the enumeration.
        /// </summary>
        private void ConfirmStoringDocuments(List<Document> documentsToStore)
        {
            var documentsWithErrorsGoingToDocRevision = new List<Document>();
            var emptyDocuments = new List<Document>();

            foreach (var document in documentsToStore.ToArray())
            {
                if (document.ValidationErrors.Where(error => error.IsError).Any())
                {
                    if (document.Status == DocumentReviewState.Unreviewed ||
                        document.Status == DocumentReviewState.StoreFailed)
                    {
                        documentsWithErrorsGoingToDocRevision.Add(document);
                    }
                    else
                    {
                        emptyDocuments.Add(document); // too detail-oriented to call them "empty"
                        documentsToStore.Remove(document); // don't store them as usual
                    }
                }
            }

            if (optionsService.GetOption<bool>("Prompts", "ConfirmWhenStoringDocuments"))
            {
                string message = string.Empty;
                // The message is chosen from the list after those removals. One document is named,
                // a count equal to the whole list uses the "all" text, and any other count is
                // shown as a number. Example: storing 5 of 8 documents gives the counted message
                // with 5.
                if (documentsToStore.Count == 1)
                {
                    message = string.Format(Resources.StoreDocumentsConfirmation_Message_Singular, documentsToStore[0].Name);
                }
                else if (documentsToStore.Count == Documents.Count)
                {
                    message = Resources.StoreDocumentsConfirmation_Message_All;
                }
                else
                {
                    message = string.Format(Resources.StoreDocumentsConfirmation_Message, documentsToStore.Count);
                }
                var confirmation = new ConfirmationPromptViewModel();
                confirmation.Content = message;
                confirmation.Title = Resources.StoreDocumentsConfirmation_Title;
                confirmation.ShowDoNotShowAgainCheckbox = true;

                this.ConfirmStoreDocumentsRequest.Raise(confirmation, modifiedConfirmation =>
                {
                    if (modifiedConfirmation.Confirmed)
                    {
                        // DoNotShowAgain is saved only together with a confirmed answer;
                        // cancelling saves nothing, stores nothing and leaves the selection as it
                        // was.
                        if (modifiedConfirmation.DoNotShowAgain)
                        {
                            optionsService.SetOption<bool>("Prompts", "ConfirmWhenStoringDocuments", false);
                        }
                        ConfirmStoringDocumentsWithErrors(documentsToStore, documentsWithErrorsGoingToDocRevision);
                    }
                });
            }
            else
            {
                ConfirmStoringDocumentsWithErrors(documentsToStore, documentsWithErrorsGoingToDocRevision);
            }
        }

        /// <summary>
        /// Asks a second question only when some documents with errors are still Unreviewed or
        /// StoreFailed and the ConfirmWhenStoringDocumentsWithErrors option is on. Every answer
        /// leads to storing: a confirmed answer stores all, and any other answer first drops the
        /// documents with errors. Example: 5 documents, 2 with errors, declined stores 3. If all
        /// had errors, declining leaves an empty list, and StoreDocumentsInternal stores nothing
        /// but still clears the selection.
        /// </summary>
        private void ConfirmStoringDocumentsWithErrors(List<Document> documentsToStore, List<Document> documentsWithErrorsGoingToDocRevision)
        {
            // Traditional behavior: just store 'em.
            if (documentsWithErrorsGoingToDocRevision.Count > 0)
            {
                if (optionsService.GetOption<bool>("Prompts", "ConfirmWhenStoringDocumentsWithErrors"))
                {
                    string confirmMessage = string.Format(Resources.StoreDocumentsWithErrorsConfirmation_Message,
                        documentsWithErrorsGoingToDocRevision.Count);

                    var confirmation = new ConfirmationPromptViewModel();
                    confirmation.Content = confirmMessage;
                    confirmation.Title = Resources.StoreDocumentsWithErrorsConfirmation_Title;
                    confirmation.ShowDoNotShowAgainCheckbox = true;
                    confirmation.OKButtonText = Resources.Yes;
                    confirmation.CancelButtonText = Resources.No;

                    this.ConfirmStoreDocumentsRequest.Raise(confirmation, modifiedConfirmation =>
                    {
                        if (modifiedConfirmation.Confirmed)
                        {
                            // Let 'em go!
                            if (modifiedConfirmation.DoNotShowAgain)
                            {
                                optionsService.SetOption<bool>("Prompts", "ConfirmWhenStoringDocumentsWithErrors", false);
                            }
                        }
                        else
                        {
                            // Remove the ones that reported errors
                            // The user will pretty likely be heading to the revision area.
                            foreach (Document doc in documentsWithErrorsGoingToDocRevision)
                            {
                                documentsToStore.Remove(doc);
                            }
                        }
                        StoreDocumentsInternal(documentsToStore);
                    });
                }
                else
                {
                    StoreDocumentsInternal(documentsToStore);
                }
            }
            else
            {
                StoreDocumentsInternal(documentsToStore);
            }
        }

        /// <summary>
        /// Because the method is async void, callers continue before storing finishes, and
        /// exceptions are handled only by the catch here. While isStoring is set, a second call
        /// does nothing. The selection is cleared with isChangingSelection set so
        /// OnSelectionChanged ignores the list's reaction. storeDocumentCounter is set before
        /// StoreAll so the per-document stored and error events can count down to
        /// StoringCompletedEvent.
        /// </summary>
        private async void StoreDocumentsInternal(List<Document> documents)
        {
            try
            {
                if (!isStoring)
                {
                    isStoring = true;
                    StoreDocumentsCommand.RaiseCanExecuteChanged();
                    StoreAllDocumentsCommand.RaiseCanExecuteChanged();

                    // Do this so navigation doesn't happen
                    isChangingSelection = true;
                    selectionService.SelectDocuments(null, "Document.StoreDocuments");
                    isChangingSelection = false;

                    // An empty list publishes neither the status message nor StoringStartedEvent,
                    // so no matching completion is sent for it.
                    if (documents.Any())
                    {
                        storeDocumentCounter = documents.Count;
                        eventAggregator.GetEvent<QuickFields.Events.StatusUpdateEvent>().Publish(new QuickFields.Events.StatusUpdateEventArgs(Resources.Status_StoringDocuments, true));
                        eventAggregator.GetEvent<QuickFields.Events.StoringStartedEvent>().Publish(null);
                        await storageService.StoreAll(documents);
                        eventAggregator.GetEvent<QuickFields.Events.StatusUpdateEvent>().Publish(new QuickFields.Events.StatusUpdateEventArgs());
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the counter is reset and StoringCompletedEvent is published directly,
                // ending the run without waiting for the counter to reach zero.
                ex.HandleStorageException();
                ex.DisplayUIException("StoringDocuments", null, Enums.NotificationSeverity.Severe);
                storeDocumentCounter = 0;
                eventAggregator.GetEvent<QuickFields.Events.StoringCompletedEvent>().Publish(null);
            }
            finally
            {
                // isStoring is cleared only after StoreAll has completed or failed, so store
                // commands stay disabled for the whole run.
                isStoring = false;
                StoreAllDocumentsCommand.RaiseCanExecuteChanged();
            }
        }

        private bool CanStoreAllDocuments()
        {
            return HasDocuments && !isStoring;
        }

        /// <summary>
        /// Takes every document regardless of filter or selection; ConfirmStoringDocuments may
        /// still drop documents with errors.
        /// </summary>
        private void StoreAllDocuments()
        {
            // Store it all!
            var documentsToStore = Documents.Select(d => d.Document).ToList();

            // Display prompts if neccessary; if user declines, selection is still intact
            ConfirmStoringDocuments(documentsToStore);
        }

        /// <summary>
        /// forcePrompt makes the confirmation appear even when ConfirmWhenDeletingDocuments is off
        /// and hides the do-not-show-again box, so the option cannot be turned off from this
        /// prompt.
        /// </summary>
        private void DeleteAllDocuments()
        {
            // Prompt to delete it all!
            ConfirmDeletingDocuments(new List<DocumentViewModel>(Documents), true);
        }

        /// <summary>
        /// Mirrors the removal rule of ConfirmStoringDocuments: a selected document counts unless
        /// it has an error-level validation error and is neither Unreviewed nor StoreFailed.
        /// Example: one selected Unreviewed document with errors still enables the command; the
        /// same document in any other state does not.
        /// </summary>
        private bool CanStoreDocuments()
        {
            var documentsToStore = new List<Document>();
            documentsToStore.AddRange(selectionService.SelectedDocuments);
            documentsToStore.RemoveAll(document => document.Status != DocumentReviewState.Unreviewed && document.Status != DocumentReviewState.StoreFailed
                && document.ValidationErrors.Any(error => error.IsError));
            return documentsToStore.Count > 0 && !isStoring;
        }

        /// <summary>
        /// Stores the selected documents
        /// </summary>
        private void StoreDocuments()
        {
            var documentsToStore = new List<Document>();
            documentsToStore.AddRange(selectionService.SelectedDocuments);
            if (documentsToStore.Count > 0)
            {
                ConfirmStoringDocuments(documentsToStore);
            }
        }

        /// <summary>
        /// Deletes the specified document
        /// </summary>
        /// <param name="documentID"></param>
        private void DeleteDocuments(string documentID = null)
        {
            // Unlike ShowDocumentClassDialog, a context-menu ID deletes only that document even
            // when it belongs to a larger selection; without an ID, the selected view models are
            // taken.
            var documentsToDelete = new List<DocumentViewModel>();

            if (!string.IsNullOrEmpty(documentID)) // not empty if command triggered by a doc's context menu
            {
                var document = Documents.FirstOrDefault(d => d.Document.ID == documentID);
                if (document != null)
                {
                    documentsToDelete.Add(document);
                }
            }
            else
            {
                documentsToDelete.AddRange(Documents.Where(d => d.IsSelected));
            }

            if (documentsToDelete.Count > 0)
            {
                ConfirmDeletingDocuments(documentsToDelete);
            }
        }

        /// <summary>
        /// The singular message names the one document and the plural message shows the count. When
        /// a prompt appears, deletion happens only after a confirmed answer.
        /// </summary>
        private void ConfirmDeletingDocuments(List<DocumentViewModel> selectedDocuments, bool forcePrompt = false)
        {
            if (forcePrompt || optionsService.GetOption<bool>("Prompts", "ConfirmWhenDeletingDocuments"))
            {
                string message = string.Empty;
                if (selectedDocuments.Count == 1)
                {
                    message = string.Format(Resources.DeleteDocumentsConfirmation_Message_Singular, selectedDocuments[0].Name);
                }
                else
                {
                    message = string.Format(Resources.DeleteDocumentsConfirmation_Message, selectedDocuments.Count);
                }
                var confirmation = new ConfirmationPromptViewModel();
                confirmation.Content = message;
                confirmation.Title = Resources.DeleteDocumentsConfirmation_Title;
                confirmation.ShowDoNotShowAgainCheckbox = !forcePrompt;

                this.ConfirmDeleteDocumentsRequest.Raise(confirmation, modifiedConfirmation =>
                {
                    if (modifiedConfirmation.Confirmed)
                    {
                        if (modifiedConfirmation.DoNotShowAgain)
                        {
                            optionsService.SetOption<bool>("Prompts", "ConfirmWhenDeletingDocuments", false);
                        }
                        DeleteDocumentsInternal(selectedDocuments);
                    }
                });
            }
            else
            {
                DeleteDocumentsInternal(selectedDocuments);
            }
        }

        /// <summary>
        /// Reads EmptyDocumentBehavior. Ask shows a Yes/No prompt, Delete removes the document
        /// without asking, and Keep does nothing. When the user ticks do-not-show-again, the answer
        /// becomes the stored behavior: Yes stores Delete and No stores Keep. The No button stays
        /// enabled so that choice can be made.
        /// </summary>
        private void ConfirmDeletingEmptyDocument(DocumentViewModel document)
        {
            var docViewModels = new List<DocumentViewModel> { document };

            EmptyDocumentBehavior option = optionsService.GetOption<EmptyDocumentBehavior>(
                "Prompts", "EmptyDocumentBehavior");

            if (option == EmptyDocumentBehavior.Ask)
            {
                var confirmation = new ConfirmationPromptViewModel();
                confirmation.Content = string.Format(Resources.DeleteEmptyDocumentConfirmation_Message, document.Document.Name);
                confirmation.Title = Resources.DeleteEmptyDocumentConfirmation_Title;
                confirmation.ShowDoNotShowAgainCheckbox = true;
                confirmation.DisableCancelButtonWhenDoNotShowAgain = false;
                confirmation.OKButtonText = Resources.Yes;
                confirmation.CancelButtonText = Resources.No;

                this.ConfirmDeleteDocumentsRequest.Raise(confirmation, modifiedConfirmation =>
                {
                    if (modifiedConfirmation.DoNotShowAgain)
                    {
                        optionsService.SetOption(
                            "Prompts",
                            "EmptyDocumentBehavior",
                            modifiedConfirmation.Confirmed ? EmptyDocumentBehavior.Delete : EmptyDocumentBehavior.Keep);
                    }

                    if (modifiedConfirmation.Confirmed)
                    {
                        DeleteDocumentsInternal(docViewModels);
                    }
                });
            }
            else if (option == EmptyDocumentBehavior.Delete)
            {
                DeleteDocumentsInternal(docViewModels);
            }

            // Intentionally do nothing if option == EmptyDocumentBehavior.Keep
        }

        /// <summary>
        /// Navigates the center region back to the thumbnail view first, with ChangingView true
        /// only when leaving the single-document view, and then clears the selection. The removal
        /// loop runs on a background task, and the bound list changes only once at the end, when
        /// the trimmed copy replaces the contents of Documents on the UI thread.
        /// </summary>
        private void DeleteDocumentsInternal(List<DocumentViewModel> selectedDocuments)
        {
            try
            {
                // Clear out the view (in case we are in Single Document Mode)
                var navParameters = new NavigationParameters();
                navParameters.Add("ChangingView", IsSingleDocumentMode());
                regionManager.RequestNavigate("CenterRegion", new Uri("DocumentsThumbnailView", UriKind.Relative), navParameters);

                // No selection available
                isChangingSelection = true;
                selectionService.SelectDocuments(null, "Document.DeleteDocuments");
                isChangingSelection = false;

                // Deselect and delete the documents on separate thread.
                Task.Run(() =>
                {
                    eventAggregator.GetEvent<QuickFields.Events.StatusUpdateEvent>().Publish(new QuickFields.Events.StatusUpdateEventArgs(Resources.Status_DeletingDocuments, 0, Documents.Count));
                    int count = 0;
                    int total = selectedDocuments.Count;

                    // Report progress every X documents
                    int m = 1;
                    // m becomes the smallest power of two for which total / m, with integer
                    // division, is at most 100. Example: 500 documents give m = 8 (500, 250, 125,
                    // then 62), so progress is published at counts 0, 8, 16 and so on, about 63
                    // updates.
                    while (total / m > 100) { m *= 2; }

                    // A copy is trimmed instead of Documents itself, so the bound collection is
                    // not edited from the background thread.
                    var updatedDocumentList = new List<DocumentViewModel>(documents);

                    // Invert ordering here to avoid re-assigning prev/next documents: last is removed first, then second-to-last, etc
                    for (int i = total - 1; i >= 0; i--)
                    {
                        var docViewModel = selectedDocuments[i];

                        documentService.RemoveDocument(docViewModel.Document);
                        updatedDocumentList.Remove(docViewModel);

                        // Report progress. The "remove" is ~fast. Deleting image files, not so much,
                        // thus justifying the status updates.
                        if (count % m == 0)
                        {
                            eventAggregator.GetEvent<QuickFields.Events.StatusUpdateEvent>().Publish(new QuickFields.Events.StatusUpdateEventArgs(Resources.Status_DeletingDocuments, count, total));
                        }
                        count++;
                    }

                    // Invoke blocks until the UI thread has replaced the items, so the closing
                    // status update is published only after the list has changed.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Limited supports batch remove, so let's manually assign the new list
                        documents.ReplaceItems(updatedDocumentList);
                    });
                    eventAggregator.GetEvent<QuickFields.Events.StatusUpdateEvent>().Publish(new QuickFields.Events.StatusUpdateEventArgs());
                });
            }
            catch (Exception ex)
            {
                // handled here because happens after the process has been confirmed and/or initiated
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// The dictionary groups documents by class, with unidentified documents under the
        /// empty-string key. That group is left out of the count and reported in a separate
        /// addendum. Example: 3 documents of class A, 1 of class B and 2 unidentified give the
        /// counted message with 4 plus the plural addendum with 2. A single identified document is
        /// named from the first group whose key is not empty.
        /// </summary>
        private void ConfirmReprocessingDocuments(Dictionary<string, List<Document>> documents)
        {
            if (optionsService.GetOption<bool>("Prompts", "ConfirmWhenReprocessingDocuments"))
            {
                int totalDocs = documents.Sum(docSet => docSet.Key == string.Empty ? 0 : docSet.Value.Count);
                string message = string.Empty;
                if (totalDocs == 1)
                {
                    message = string.Format(Resources.ReprocessDocumentsConfirmation_Message_Singular, documents.First(docSet => docSet.Key != string.Empty).Value.First().Name);
                }
                else
                {
                    message = string.Format(Resources.ReprocessDocumentsConfirmation_Message, totalDocs);
                }

                if (documents.ContainsKey(string.Empty) && documents[string.Empty].Count > 0)
                {
                    if (documents[string.Empty].Count == 1)
                    {
                        message = message + Environment.NewLine + Environment.NewLine +
                            Resources.ReprocessDocumentsConfirmation_UnidentifiedAddendum_Singular;
                    }
                    else
                    {
                        message = message + Environment.NewLine + Environment.NewLine +
                            string.Format(Resources.ReprocessDocumentsConfirmation_UnidentifiedAddendum,
                            documents[string.Empty].Count);
                    }
                }

                var confirmation = new ConfirmationPromptViewModel();
                confirmation.Content = message;
                confirmation.Title = Resources.ReprocessDocumentsConfirmation_Title;
                confirmation.ShowDoNotShowAgainCheckbox = true;

                this.ConfirmDeleteDocumentsRequest.Raise(confirmation, modifiedConfirmation =>
                {
                    if (modifiedConfirmation.Confirmed)
                    {
                        if (modifiedConfirmation.DoNotShowAgain)
                        {
                            optionsService.SetOption<bool>("Prompts", "ConfirmWhenReprocessingDocuments", false);
                        }
                        // After a confirmed answer, or with no prompt at all, every group is
                        // passed on, including the unidentified one.
                        ReprocessSelectedDocumentsInternal(documents);
                    }
                });
            }
            else
            {
                ReprocessSelectedDocumentsInternal(documents);
            }
        }

        /// <summary>
        /// Picks documents the same way ReprocessDocuments does and enables the command when at
        /// least one of them has a document class, so a selection of only unidentified documents
        /// disables it.
        /// </summary>
        private bool CanReprocessDocuments(string documentID = null)
        {
            var docs = new List<Document>();
            if (!string.IsNullOrEmpty(documentID)) // not empty if command triggered by a doc's context menu
            {
                var document = Documents.FirstOrDefault(d => d.Document.ID == documentID);
                if (document != null)
                {
                    docs.Add(document.Document);
                }
            }
            else // command triggered by toolbar button: docs already guaranteed to be selected
            {
                docs.AddRange(selectionService.SelectedDocuments);
            }
            return docs.Any(doc => !string.IsNullOrEmpty(doc.DocumentClass)); // there are some we can actually reprocess
        }

        /// <summary>
        ///  Reprocess the specified document
        /// </summary>
        /// <param name="documentID"></param>
        private void ReprocessDocuments(string documentID = null)
        {
            var docsToReprocess = new List<Document>(); // not just the visual ones (for now)

            if (!string.IsNullOrEmpty(documentID)) // not empty if command triggered by a doc's context menu
            {
                var document = Documents.FirstOrDefault(d => d.Document.ID == documentID);
                if (document != null)
                {
                    docsToReprocess.Add(document.Document);
                }
            }
            else // command triggered by toolbar button: docs already guaranteed to be selected
            {
                docsToReprocess.AddRange(selectionService.SelectedDocuments);
            }
            if (docsToReprocess.Count > 0)
            {
                // Split up documents into their doc class groups
                var docSets = new Dictionary<string, List<Document>>();
                foreach (Document doc in docsToReprocess)
                {
                    // A null class and an empty class share one group. Example: classes A, null, A
                    // and empty produce two groups, A with two documents and the empty key with
                    // two.
                    string className = (string.IsNullOrEmpty(doc.DocumentClass)) ? string.Empty : doc.DocumentClass;
                    if (!docSets.ContainsKey(className))
                    {
                        docSets[className] = new List<Document>();
                    }
                    docSets[className].Add(doc);
                }

                ConfirmReprocessingDocuments(docSets);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread and handles the groups one after another. Before each group
        /// it spins until isProcessing is false. AssignDocumentClass then sets the flag again and
        /// hands the whole group to processing with the first document's
        /// DocumentClassConfiguration. A group that yields no DocumentClassConfiguration clears the
        /// flag at once, so the next group does not wait.
        /// </summary>
        private void ReprocessSelectedDocumentsInternal(Dictionary<string, List<Document>> documentsByDocClass)
        {
            Task.Run(() =>
            {
                foreach (var docClass in documentsByDocClass)
                {
                    // Every group was created together with its first document, so First always
                    // finds one.
                    Document doc = docClass.Value.First();
                    if (doc != null)
                    {
                        // Each group waits for the previous run to finish before starting.
                        SpinWait.SpinUntil(() => !isProcessing);
                        AssignDocumentClass(docClass.Value, doc.DocumentClassConfiguration);
                    }
                }
            });
        }

        /// <summary>
        /// Blocks the calling thread until the configuration service's asynchronous load finishes.
        /// Starting it through Task.Run means its continuations do not need the calling thread. A
        /// result of another type becomes null through the as cast, and AssignDocumentClass then
        /// only clears isProcessing. A failure surfaces from Result as an AggregateException.
        /// </summary>
        private DocumentClassConfiguration GetDocumentClassConfiguration(ConfigurationItem dcConfigItem)
        {
            if (dcConfigItem != null)
            {
                return Task.Run(() => configService.GetConfigurationDataAsync(dcConfigItem)).Result as DocumentClassConfiguration;
            }
            return null;
        }

        /// <summary>
        /// Anchors on the first selected document in display order and scans the documents after
        /// it, reversing the list for backward moves. Example: with A, B, C and D displayed and B
        /// selected, forward checks C then D, while backward uses D, C, B, A and checks only A.
        /// Returns false when nothing is selected, nothing qualifies, or an exception is handled.
        /// </summary>
        private bool SelectNextDocument(bool next, bool onlyWithErrors = false, bool dontPerformSelection = false)
        {
            try
            {
                var currentDocument = DisplayedDocuments.FirstOrDefault(d => d.IsSelected);

                if (currentDocument != null)
                {
                    var documents = new List<DocumentViewModel>((next) ? DisplayedDocuments : DisplayedDocuments.Reverse());
                    var startIndex = documents.IndexOf(currentDocument);
                    for (var index = startIndex + 1; index < documents.Count; index++)
                    {
                        var document = documents[index];
                        // && binds tighter than ||, so without onlyWithErrors every following
                        // document qualifies. In error mode, a document qualifies only when
                        // HasErrors is set and OnlyHasWarnings is not.
                        if (!onlyWithErrors || document.HasErrors && !document.OnlyHasWarnings)
                        {
                            if (!dontPerformSelection)
                            {
                                isChangingSelection = true;
                                selectionService.SelectDocuments(new[] { document.Document }, "DocumentList.NextPrevDocument");
                                isChangingSelection = false;
                            }

                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }

            return false;
        }

        /// <summary>
        /// Has two entry points: the constructor's background call with null args, and
        /// OpenApplicationConfigurationEvent. Null args load the current configuration's documents
        /// only when the list is empty, then return before CanRescan is touched. A real event
        /// clears the selection and the list and starts loading the new configuration, except for
        /// save-as, which keeps the documents. CanRescan is recomputed in both event cases, and
        /// LoadDocumentsAsync is never awaited here.
        /// </summary>
        private void OnLoad(QuickFields.Events.OpenApplicationConfigurationEventArgs args)
        {
            try
            {
                if (args == null) // not loading a config
                {
                    if (appService != null && documents.Count == 0)
                    {
                        var appConfig = appService.GetCurrentApplicationConfiguration();
                        if (appConfig != null)
                        {
                            documentService.LoadDocumentsAsync(appConfig.ID);
                        }
                    }
                    return;
                }
                else
                { // loading a brand new config, so wipe out all existing documents
                    if (!args.IsSaveAs) // if doing save as, don't change anything
                    {
                        selectionService.SelectDocuments(null, "DocumentList.OnLoad");
                        documents.Clear();
                        documentService.LoadDocumentsAsync(args.NewConfiguration.ID);
                    }
                }

                if (args != null && args.NewConfiguration != null)
                {
                    // Rescanning is offered unless the new configuration's engine is Storage or
                    // InMemory.
                    CanRescan = args.NewConfiguration.Engine.Type != ScannerType.Storage && args.NewConfiguration.Engine.Type != ScannerType.InMemory;
                }
                else
                {
                    CanRescan = true;
                }
                OnPropertyChanged(nameof(CanRescan));
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// Finds the first view model with the updated document's ID and applies the flagged
        /// changes on the UI thread. Dispatcher.Invoke is synchronous, so docClassChanged is
        /// already set when it is checked after the loop. A class change updates the wrapped
        /// document and then re-evaluates ReprocessDocumentsCommand; review-state changes
        /// re-evaluate StoreDocumentsCommand.
        /// </summary>
        private void OnDocumentUpdated(QuickFields.Events.DocumentUpdatedEventArgs e)
        {
            try
            {
                var docClassChanged = false;
                for (var i = 0; i < Documents.Count; i++)
                {
                    var docViewModel = Documents[i];
                    if (docViewModel.Document.ID == e.Document.ID)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            if (e.Changes.HasFlag(DocumentChanges.PageCount)) // Whenever the PageCount changes in Document, DocumentViewModel does not expose this to the UI. So it needs to be listened to
                            {
                                docViewModel.RaisePropertyChanged("PageCount");
                            }
                            if (e.Changes.HasFlag(DocumentChanges.DocumentClass))
                            {
                                docViewModel.UpdateDocument(e.Document);
                                docClassChanged = true;
                            }
                            if (e.Changes.HasFlag(DocumentChanges.ReviewState) || e.Changes.HasFlag(DocumentChanges.CustomReviewState))
                            {
                                StoreDocumentsCommand.RaiseCanExecuteChanged();
                            }
                        });
                        break;
                    }
                }
                if (docClassChanged)
                {
                    ReprocessDocumentsCommand.RaiseCanExecuteChanged();
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// Counts one result of the current store run. The result that reaches zero publishes
        /// StoringCompletedEvent, and the counter is clamped at zero so extra results cannot push
        /// it negative. The stored document then leaves Documents, and Documents_CollectionChanged
        /// refreshes the commands and DisplayedDocuments.
        /// </summary>
        private void OnDocumentStored(Document doc)
        {
            try
            {
                storeDocumentCounter--;
                if (storeDocumentCounter <= 0)
                {
                    storeDocumentCounter = 0;
                    eventAggregator.GetEvent<QuickFields.Events.StoringCompletedEvent>().Publish(null);
                }

                var document = Documents.FirstOrDefault(dv => dv.Document.ID == doc.ID);
                if (document != null)
                {
                    Documents.Remove(document);
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// Subscribed without a thread option, so this runs on the publishing thread; it only
        /// counts the result down.
        /// </summary>
        private void OnDocumentStoreError(QuickFields.Events.StoreDocumentErrorArgs args)
        {
            try
            {
                storeDocumentCounter--;
                if (storeDocumentCounter <= 0)
                {
                    storeDocumentCounter = 0;
                    eventAggregator.GetEvent<QuickFields.Events.StoringCompletedEvent>().Publish(null);
                }
                // keep it in the list so the user can review it and correct the error
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// Empty documents go through ConfirmDeletingEmptyDocument and its EmptyDocumentBehavior
        /// option, while any other reason deletes the document at once without a prompt. A document
        /// that is not in the list is ignored.
        /// </summary>
        private void OnRequestDeleteDocument(QuickFields.Events.RequestDeleteDocumentEventData data)
        {
            var document = Documents.FirstOrDefault(dv => dv.Document.ID == data.Document.ID);
            if (document != null)
            {
                if (data.Reason == QuickFields.Events.RequestDeleteDocumentEventData.DeleteReason.EmptyDocument)
                {
                    ConfirmDeletingEmptyDocument(document);
                }
                else
                {
                    var docList = new List<DocumentViewModel> { document };
                    DeleteDocumentsInternal(docList);
                }
            }
        }

        /// <summary>
        /// Appends each loaded document. Between DocumentsLoadingStartEvent and
        /// DocumentsLoadingEndEvent the collection's change events are suspended, so these adds are
        /// filtered and displayed together when loading ends.
        /// </summary>
        private void OnLoadDocument(Document doc)
        {
            try
            {
                var documentViewModel = CreateDocumentViewModel(doc);

                Documents.Add(documentViewModel);
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// A document created by a split goes right after the first selected document; any other
        /// new document is appended. Example: Documents A, B, C with B selected becomes A, B, new,
        /// C. If the selected document is missing from Documents, First throws, the exception goes
        /// to HandleApplicationException, and the new document is not added.
        /// </summary>
        private void OnNewDocument(QuickFields.Events.DocumentCreatedEventArgs args)
        {
            try
            {
                var document = CreateDocumentViewModel(args.Document);
                if (args.FromSplit && selectionService.SelectedDocumentsCount > 0) // if splitting single page w/ no selected doc,
                { // (hack, since it will not be displayed in the doc list b/c it has 0 pages and will be deleted on split)
                    // Insert new document after the current one
                    Document currentDocument = selectionService.SelectedDocuments.First();
                    var currentDocumentViewModel = Documents.First(dvm => dvm.Document.ID == currentDocument.ID);
                    int index = Documents.IndexOf(currentDocumentViewModel);
                    Documents.Insert(index + 1, document);
                }
                else
                {
                    Documents.Add(document);
                }
                UpdateDisplayedDocuments();
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// Default multi-select handling that keeps selection in sync with the document service.
        /// </summary>
        /// <param name="args"></param>
        private void OnSelectionChanged(SelectionChangedEventArgs args)
        {
            try
            {
                if (!isChangingSelection)
                {
                    var selectedDocuments = new List<Document>(selectionService.SelectedDocuments);

                    var removedDocumentIDs = args.RemovedItems.Cast<DocumentViewModel>().Select(dvm => dvm.Document.ID);
                    selectedDocuments.RemoveAll(doc => removedDocumentIDs.Contains(doc.ID));

                    foreach (DocumentViewModel document in args.AddedItems)
                    {
                        if (!selectedDocuments.Contains(document.Document))
                        {
                            selectedDocuments.Add(document.Document);
                        }
                    }

                    isChangingSelection = true;

                    selectionService.SelectDocuments(selectedDocuments, "DocumentList.SelectionChangedEvent");
                    isChangingSelection = false;
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// Responds to every selection change. It refreshes CanExecute of the selection-dependent
        /// commands, then rebuilds the composite page commands from scratch so only the page
        /// commands of selected documents stay registered. A Prism CompositeCommand executes every
        /// registered command and can execute only when all of them can, so with two documents
        /// selected a rotate acts on both.
        /// </summary>
        private void SelectionService_DocumentSelectionChanged(object sender, DocumentSelectionEventArgs e)
        {
            try
            {
                ViewSelectedDocumentCommand.RaiseCanExecuteChanged();
                GoToNextDocumentCommand.RaiseCanExecuteChanged();
                GoToPreviousDocumentCommand.RaiseCanExecuteChanged();
                GoToNextDocumentWithErrorCommand.RaiseCanExecuteChanged();
                GoToPreviousDocumentWithErrorCommand.RaiseCanExecuteChanged();
                MarkAsReviewedCommand.RaiseCanExecuteChanged();
                ReprocessDocumentsCommand.RaiseCanExecuteChanged();
                StoreDocumentsCommand.RaiseCanExecuteChanged();
                RescanSelectedPageCommand.UnregisterAllCommands();
                RotateSelectedPagesCommand.UnregisterAllCommands();
                CreateDocumentFromSelectedPagesCommand.UnregisterAllCommands();
                SplitDocumentAtSelectedPageCommand.UnregisterAllCommands();
                DeleteSelectedPagesCommand.UnregisterAllCommands();
                CutSelectedPagesCommand.UnregisterAllCommands();
                PastePagesCommand.UnregisterAllCommands();
                // IsSelected is written with isChangingSelection set, so list selection events
                // caused by these writes are not sent back to the service.
                isChangingSelection = true;

                // Update selected documents
                for (var x = 0; x < Documents.Count; x++)
                {
                    var document = Documents[x];

                    document.IsSelected = e.SelectedDocuments.Any(d => d.ID == document.Document.ID);

                    // Register document page commands
                    if (document.IsSelected)
                    {
                        RescanSelectedPageCommand.RegisterCommand(document.RescanSelectedPageCommand);
                        RotateSelectedPagesCommand.RegisterCommand(document.RotateSelectedPagesCommand);
                        CreateDocumentFromSelectedPagesCommand.RegisterCommand(document.CreateDocumentFromSelectedPagesCommand);
                        SplitDocumentAtSelectedPageCommand.RegisterCommand(document.SplitDocumentAtSelectedPageCommand);
                        DeleteSelectedPagesCommand.RegisterCommand(document.DeleteSelectedPagesCommand);
                        CutSelectedPagesCommand.RegisterCommand(document.CutSelectedPagesCommand);
                        PastePagesCommand.RegisterCommand(document.PastePagesCommand);
                    }
                }
                isChangingSelection = false;

                // Change view when the document count is singular
                if (e.SelectedDocuments.Count() == 1)
                {
                    string docID = e.SelectedDocuments.First().ID;
                    FocusBehaviorOnDocumentSelection behavior = optionsService.GetOption<FocusBehaviorOnDocumentSelection>("Revision", "FocusBehaviorOnDocumentSelection");
                    if (behavior == FocusBehaviorOnDocumentSelection.DefaultField)
                    {
                        FocusCoordinator.NavigateTo("Document.DefaultField", new[] { "MetadataPane", "MetadataDocument_" + docID, "FieldsTab", "FieldsLoaded_" + docID });
                    }
                    else if (behavior == FocusBehaviorOnDocumentSelection.CurrentField)
                    {
                        FocusCoordinator.NavigateTo("Document.CurrentField", new[] { "MetadataPane", "MetadataDocument_" + docID, "FieldsTab", "FieldsLoaded_" + docID });
                    }
                    else if (behavior == FocusBehaviorOnDocumentSelection.RenameTextBox)
                    {
                        FocusCoordinator.NavigateTo("Document.Rename", new[] { "MetadataPane", "MetadataDocument_" + docID });
                    }

                    if (ScrollDocumentIntoView != null)
                    {
                        var document = Documents.FirstOrDefault(dvm => dvm.IsSelected);
                        if (document != null)
                        {
                            ScrollDocumentIntoView(this, new EventArgs<DocumentViewModel>(document));
                        }
                    }
                }
                // SelectedDocuments is a computed query, so its change is announced explicitly
                // after the IsSelected flags are updated.
                OnPropertyChanged(nameof(SelectedDocuments));
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// View the current selection
        /// </summary>
        private void ViewSelectedDocument()
        {
            try
            {
                // Opens the first selected document; the command is enabled only when exactly one
                // document is selected.
                var document = Documents.FirstOrDefault(x => x.IsSelected);
                if (document != null)
                {
                    ViewDocument(document);
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// Switch to single document viewing mode to display the specified document
        /// </summary>
        /// <param name="document"></param>
        private void ViewDocument(DocumentViewModel document)
        {
            var navParameters = new NavigationParameters();
            // ChangingView is true when the center region is not already showing the
            // single-document view. In DeleteDocumentsInternal it is true when leaving that view,
            // so both calls mark a change of view type.
            navParameters.Add("ChangingView", !IsSingleDocumentMode());
            regionManager.RequestNavigate("CenterRegion", new Uri("SingleDocumentView", UriKind.Relative), navParameters);
        }

        /// <summary>
        /// Determines if the center region is displaying the Single Document View
        /// </summary>
        /// <returns></returns>
        private bool IsSingleDocumentMode()
        {
            // Compares the type of the first active view in CenterRegion. An empty region, or any
            // exception while reading it, counts as not being in single-document mode.
            try
            {
                var region = regionManager.Regions["CenterRegion"];
                var view = region.ActiveViews.FirstOrDefault();
                if (view != null)
                {
                    return view.GetType() == typeof(Views.SingleDocumentView);
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Listens for the document collection to change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Documents_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Runs for every change to Documents. It refreshes the list-dependent commands and
            // HasDocuments, re-filters, and rebuilds DisplayedDocuments. When the event carries
            // new items, only those are filtered; otherwise a Reset or Replace re-filters the
            // whole list. A plain removal needs no filtering because the remaining documents keep
            // their flags.
            ViewSelectedDocumentCommand.RaiseCanExecuteChanged();
            GoToNextDocumentCommand.RaiseCanExecuteChanged();
            GoToPreviousDocumentCommand.RaiseCanExecuteChanged();
            GoToNextDocumentWithErrorCommand.RaiseCanExecuteChanged();
            GoToPreviousDocumentWithErrorCommand.RaiseCanExecuteChanged();
            StoreAllDocumentsCommand.RaiseCanExecuteChanged();
            DeleteAllDocumentsCommand.RaiseCanExecuteChanged();
            OnPropertyChanged(nameof(HasDocuments));

            // Only run the filter if adding a new document
            if (e.NewItems != null)
            {
                ApplyFilter(e.NewItems.Cast<DocumentViewModel>());
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset || e.Action == NotifyCollectionChangedAction.Replace)
            {
                ApplyFilter(Documents);
            }

            UpdateDisplayedDocuments();
            OnPropertyChanged(nameof(DocumentCount));
        }

        /// <summary>
        /// Updates the thumbnail's IsSelected notification, making sure the values change in the thumbnail view
        /// to match the underlying ObservableCollection's values
        /// </summary>
        private void UpdateDisplayedDocuments()
        {
            // Rebuilds DisplayedDocuments from the unfiltered documents in Documents order, unless
            // loading or processing has suspended updates. isChangingSelection is set before the
            // rebuild and cleared only in a callback queued on the dispatcher, after IsSelected
            // has been re-announced for every document. OnSelectionChanged therefore ignores
            // selection events the rebuilt list raises in between.
            if (!preventUpdateDisplayedDocuments)
            {
                isChangingSelection = true;

                DisplayedDocuments.ReplaceItems(Documents.Where(doc => !doc.IsFiltered));

                // Reset UIElement values
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    foreach (var doc in Documents)
                    {
                        doc.RaisePropertyChanged(nameof(doc.IsSelected));
                    }

                    isChangingSelection = false;
                }));
                OnPropertyChanged(nameof(DocumentCount));
            }
        }

        private void HandleProcessingStarted(object data)
        {
            // Processing started elsewhere also sets isProcessing, so AssignDocumentClass reports
            // busy and DisplayedDocuments stays frozen until processing completes.
            isProcessing = true;
            preventUpdateDisplayedDocuments = true;
        }

        private void HandleProcessingStopped(QuickFields.Events.ProcessingCompletedEventArgs data)
        {
            // Clearing isProcessing releases the spin wait in ReprocessSelectedDocumentsInternal
            // for its next group, and the frozen display is then rebuilt once.
            isProcessing = false;
            preventUpdateDisplayedDocuments = false;
            UpdateDisplayedDocuments();
        }

        private void HandleDocumentsLoadingStart(object data)
        {
            // While suspended, documents added by OnLoadDocument do not each run
            // Documents_CollectionChanged.
            Documents.SuspendCollectionChangedEvent(); // these events are not needed; performance suffers when the extras are handled
            preventUpdateDisplayedDocuments = true;
        }

        private void HandleDocumentsLoadingEnd(object data)
        {
            // If resuming raises the reset right away, its handler re-filters all documents while
            // preventUpdateDisplayedDocuments is still set. The display is then rebuilt only once,
            // by the explicit call below.
            Documents.ResumeCollectionChangedEvent(true); // perform a reset after it's all loaded
            preventUpdateDisplayedDocuments = false;
            UpdateDisplayedDocuments();
        }

        private void HandleCredentialsRequest(object sender, CredentialsRequestedArgs e)
        {
            // Parses the connection string from the request and shows the login dialog filled in
            // with its server, database and SSL setting. The answer goes back only through the
            // event args: a confirmed dialog supplies SecureConnectionResult, and any other
            // outcome sets Cancel.
            ConnectionStringParts parts = ConnectionStringParts.Parse(e.ConnectionString);
            var vm = new LoginRequestViewModel(parts.Server, parts.Database, parts.UseSSL);
            ObnevioLoginRequest.Raise(vm, result =>
            {
                if (result.Confirmed)
                {
                    e.SecureConnectionResult = result.ConnectionString;
                }
                else
                {
                    e.Cancel = true;
                }
            });
        }

        /// <summary>
        /// Toggles HasBeenReviewed across the eligible selected documents. If any of them is still
        /// false, all become true; if all are already true, all become false. Example: three
        /// eligible documents with one false all become true, and a second run sets all three
        /// false. Each change is published as a ReviewState update, which OnDocumentUpdated uses to
        /// refresh StoreDocumentsCommand.
        /// </summary>
        private void MarkSelectedDocumentsAsReviewed()
        {
            var docs = SelectedDocuments.Where((document) => document.AllowReviewDocuments);
            var allReviewed = docs.Any(x => !x.HasBeenReviewed);

            foreach (var doc in docs)
            {
                doc.HasBeenReviewed = allReviewed;
                eventAggregator.GetEvent<QuickFields.Events.DocumentUpdatedEvent>().Publish(new QuickFields.Events.DocumentUpdatedEventArgs(doc.Document, DocumentChanges.ReviewState, this, true));
            }
        }

        private void HandleChangeLayoutEvent(QuickFields.Events.ChangeLayoutEventArgs e)
        {
            // Only Compact changes are handled, with Data cast to bool, so a Data value that is
            // not a bool throws. Assigning UseCompactLayout republishes LayoutChangedEvent through
            // its setter.
            if (e.ChangeType == QuickFields.Events.LayoutChangeType.Compact)
            {
                UseCompactLayout = (bool)e.Data;
            }
        }

        #endregion Methods
    }
}
