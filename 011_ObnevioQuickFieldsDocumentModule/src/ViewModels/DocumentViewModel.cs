using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.Utilities;
using Obnevio.QuickFields.ViewModels;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Obnevio.QuickFields.DocumentModule.ViewModels
{
    /// <summary>
    /// A view model that wraps the <see cref="Models.Document"/> domain model.
    /// </summary>
    public class DocumentViewModel : BindableBase, Interfaces.IDroppable
    {
        #region Static variables

        private static IRegionManager regionManager;
        private static IEventAggregator eventAggregator;
        private static ILocalDocumentService documentService;
        private static IProcessingService processingService;
        private static IConfigurationService configService;
        private static IAccountService accountService;
        private static IPageReprocessingService pageReprocessingService;
        private static IScanningService scanningService;
        private static IStorageService storageService;
        private static IBatchService batchService;
        private static IOptionsService optionsService;
        private static IApplicationManagementService appManager;

        private static IEnumerable<ConfigurationItem> configItems;
        private static Task<IList<ConfigurationItem>> getConfigItemsTask;

        #endregion

        /// <summary>
        /// Used to share document selection between all <see cref="DocumentViewModel"/>'s, so that we never have a situation
        /// where one document has selected pages and another document has selected pages.
        /// </summary>
        private IDocumentSelectionService selectionService;

        PageViewModel currentPage;
        bool isSelected;
        bool suspendPageSelectionChanges;
        private DispatcherTimer rotateDelayTimer;
        private DispatcherTimer splitDocumentTimer;
        int rotateCounter = 0;

        /// <summary>
        /// This property is used to determine which page to show when constructing ThumbnailsItemsControl.
        /// </summary>
        bool isSingleDocumentViewMode;

        /// <summary>
        /// This property determines whether the document is being filtered out in ThumbnailsItemsControl.
        /// </summary>
        bool isFiltered;

        #region constructor/deconstructor

        /// <summary>
        /// Initializes the document view model, bound to the given document.
        /// </summary>
        /// <param name="document">The document to add.</param>
        /// <param name="container">A <see cref="IUnityContainer"/> that holds services to be used within the module.</param>
        public DocumentViewModel(Document document, IUnityContainer container)
        {
            // Get the necessary services
            InitializeServices(container);

            // If the selection service hasn't been resolved yet, resolve it
            // This has to be done after the services are set, since the constructor uses them.
            if (this.selectionService == null)
            {
                this.selectionService = container.Resolve<IDocumentSelectionService>();
                this.selectionService.PageSelectionChanged += SelectionService_PageSelectionChanged;
                // Selection is compared by document ID, not by reference.
                this.isSelected = this.selectionService.SelectedDocuments.Any(d => d.ID == document.ID);
            }

            // Add handlers
            documentService.ClipboardData.CollectionChanged += ClipboardData_CollectionChanged;

            // Set up data bindings
            this.Document = document;
            this.Document.Pages.CollectionChanged += Pages_CollectionChanged;

            // Create commands
            this.OpenDocumentCommand = new DelegateCommand(() => ViewDocument());
            this.ToggleOpenDocumentCommand = new DelegateCommand(() => ViewDocument());
            this.SelectionChangedCommand = new DelegateCommand<SelectionChangedEventArgs>(OnSelectionChanged);
            this.ValidationErrors = new ValidationErrorCollection(
                this.Document.ValidationErrors.Where(
                    err =>
                    {
                        return err.IsError || err.IsWarning;
                    })
                    .Select(error => ConvertError(error)));
            this.Document.ValidationErrors.CollectionChanged += Document_ValidationErrors_CollectionChanged;
            eventAggregator.GetEvent<DocumentUpdatedEvent>().Subscribe(OnDocumentUpdated);
            eventAggregator.GetEvent<DocumentViewChangedEvent>().Subscribe(OnDocumentViewChanged);
            this.ActionButtonClickedCommand = new DelegateCommand(EnsureDocumentIsSelected);
            this.MarkAsReviewedCommand = Obnevio.QuickFields.Commands.GlobalCommands.MarkDocumentAsReviewed;
            this.SetFlagCommand = new DelegateCommand<string>((string parameter) => { });
            this.PageActivatedCommand = new DelegateCommand<PageViewModel>(
                (PageViewModel page) => GoToPage(page),
                (PageViewModel page) => (page != null) || this.HasExactlyOnePageSelected);
            this.RescanSelectedPageCommand = new DelegateCommand<PageViewModel>(
                RescanCurrentPage,
                (PageViewModel page) => (page != null) || this.HasExactlyOnePageSelected);
            this.RotateSelectedPagesCommand = new DelegateCommand<PageViewModel>(
                RotateSelectedPages,
                (PageViewModel page) => (page != null) || this.HasSelectedPages);
            this.CreateDocumentFromSelectedPagesCommand = new DelegateCommand<PageViewModel>(
                CreateDocumentFrom,
                (PageViewModel page) => (page != null) || this.HasSelectedPages);
            this.SplitDocumentAtSelectedPageCommand = new DelegateCommand<PageViewModel>(
                SplitDocumentAt,
                (PageViewModel page) => (page != null) || this.HasExactlyOnePageSelected);
            this.DeleteSelectedPagesCommand = new DelegateCommand<PageViewModel>(
                DeleteSelectedPages,
                (PageViewModel page) => (page != null) || this.HasSelectedPages);
            this.CutSelectedPagesCommand = new DelegateCommand(
                CutSelectedPages,
                () => this.HasSelectedPages);
            this.PastePagesCommand = new DelegateCommand<object>(
                PastePages,
                (object parameter) => documentService.ClipboardData.Any(x => x is PageViewModel));
            this.ValidationErrorClickedCommand = new DelegateCommand<ValidationErrorViewModel>(
                GoToValidationErrorSource);

            // Create interaction requests
            this.ConfirmDeletePagesRequest = new InteractionRequest<ConfirmationPromptViewModel>();

            this.Pages = new ObservableCollectionEx<PageViewModel>(
                document.Pages.Select(page =>
                    new PageViewModel(page, eventAggregator)
                    {
                        Document = this,
                        IsSelected = this.selectionService.DocumentWithSelectedPages == this.Document && this.selectionService.SelectedPages.Contains(page)
                    }));
            this.PagesLoaded = 0;
            if (this.Pages.Count > 0)
            {
                this.CurrentPage = this.Pages[0];
            }

            var engineType = appManager.GetCurrentApplicationConfiguration().Engine.Type;
            // Rescanning is disabled for the Document and Image engine types.
            this.CanRescan = engineType != ScannerType.Document
                && engineType != ScannerType.Image;

            // When the quickFieldsServer changes, update the document class data
            eventAggregator.GetEvent<QuickFieldsServerChangedEvent>().Subscribe(UpdateDocumentClasses);
            // The configuration fetch is started only once for all instances, because the task is
            // static.
            if (getConfigItemsTask == null)
            {
                getConfigItemsTask = configService.GetConfigurationItemsAsync(ConfigurationType.DocumentClass);
            }

            this.DocumentClasses = new ObservableCollectionEx<DocumentClassViewModel>();
            // A placeholder entry is shown until the async load in InitializeDocumentClasses
            // replaces it.
            this.DocumentClasses.Add(new DocumentClassViewModel(Resources.DocumentClasses_Loading));

            // Set up drag drop functions.
            eventAggregator.GetEvent<Events.PageDraggedEvent>().Subscribe(HandlePageDragEvent);

            rotateDelayTimer = new DispatcherTimer();
            rotateDelayTimer.Interval = new TimeSpan(0, 0, 0, 0, 250);
            rotateDelayTimer.Tick += RotateDelayTimer_Tick;

            splitDocumentTimer = new DispatcherTimer();
            splitDocumentTimer.Interval = new TimeSpan(0, 0, 0, 0, 250);
            splitDocumentTimer.Tick += SplitDocumentTimer_Tick;

            InitializeDocumentClasses();
        }

        /// <summary>
        /// Detaches the document view model's event handler from the document selection service.
        /// </summary>
        public void DetachFromSelectionService()
        {
            // After detaching, OnSelectionChanged stops forwarding UI selection changes, so a
            // detached view model cannot push its selection to the shared service.
            this.selectionService.PageSelectionChanged -= SelectionService_PageSelectionChanged;
            this.suspendPageSelectionChanges = true;
        }

        #endregion

        #region Services

        /// <summary>
        /// Obtains necessary services.
        /// </summary>
        /// <param name="container">The unity container from which to obtain the services.</param>
        public static void InitializeServices(IUnityContainer container)
        {
            if (regionManager == null)
            {
                regionManager = container.Resolve<IRegionManager>();
            }
            if (eventAggregator == null)
            {
                eventAggregator = container.Resolve<IEventAggregator>();
            }
            if (documentService == null)
            {
                documentService = container.Resolve<ILocalDocumentService>();
            }
            if (configService == null)
            {
                configService = container.Resolve<IConfigurationService>();
            }
            if (processingService == null)
            {
                processingService = container.Resolve<IProcessingService>();
            }
            if (accountService == null)
            {
                accountService = container.Resolve<IAccountService>();
            }
            if (pageReprocessingService == null)
            {
                pageReprocessingService = container.Resolve<IPageReprocessingService>();
            }
            if (storageService == null)
            {
                storageService = container.Resolve<IStorageService>();
            }
            if (scanningService == null)
            {
                scanningService = container.Resolve<IScanningService>();
            }
            if (batchService == null)
            {
                batchService = container.Resolve<IBatchService>();
            }
            if (optionsService == null)
            {
                optionsService = container.Resolve<IOptionsService>();
            }
            if (appManager == null)
            {
                appManager = container.Resolve<IApplicationManagementService>();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Collection of document classes.
        /// </summary>
        public ObservableCollectionEx<DocumentClassViewModel> DocumentClasses { get; private set; }

        /// <summary>
        /// The current document in the batch.
        /// </summary>
        public Models.Document Document { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="DocumentViewModel"/> is selected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this <see cref="DocumentViewModel"/> is selected; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelected
        {
            get { return this.isSelected; }
            set
            {
                if (this.isSelected != value)
                {
                    this.SetProperty(ref this.isSelected, value);
                    OnPropertyChanged(nameof(IsOnlyDocumentSelected));
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether [this document is the only selected document].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [this document is the only selected document]; otherwise, <c>false</c>.
        /// </value>
        public bool IsOnlyDocumentSelected
        {
            get
            {
                var selectedDocs = this.selectionService.SelectedDocuments;
                // SelectedDocuments is enumerated twice here, once for the count and once for the
                // first item.
                return selectedDocs.Count() == 1 && selectedDocs.First() == this.Document;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is filtered.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is filtered; otherwise, <c>false</c>.
        /// </value>
        public bool IsFiltered
        {
            get { return this.isFiltered; }
            set { this.SetProperty(ref this.isFiltered, value); }
        }

        /// <summary>
        /// Gets a boolean value that determines if the currently viewed document should be shown
        /// or some other page instead.
        /// </summary>
        /// <value>
        /// If set to true, display the document's current page only. Otherwise, show a different page in the current page's place.
        /// </value>
        public bool IsSingleDocumentViewMode
        {
            get { return this.isSingleDocumentViewMode; }
            set { this.SetProperty(ref this.isSingleDocumentViewMode, value); }
        }

        /// <summary>
        /// Gets a value indicating whether any pages of the document are selected.
        /// </summary>
        public bool HasSelectedPages
        {
            get
            {
                return this.Pages.Any(page => page.IsSelected == true);
            }
        }

        /// <summary>
        /// Gets a value indicating whether exactly one page of the document is selected.
        /// </summary>
        public bool HasExactlyOnePageSelected
        {
            get
            {
                return this.Pages.Count(page => page.IsSelected == true) == 1;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the rescan button is enabled.
        /// </summary>
        public bool CanRescan { get; private set; }

        /// <summary>
        /// Gets the document name.
        /// </summary>
        /// <value>
        /// The document name.
        /// </value>
        public string Name
        {
            get
            {
                return !string.IsNullOrWhiteSpace(this.Document.Name) ? this.Document.Name : Resources.Document_BlankName;
            }
        }

        /// <summary>
        /// Gets the document class.
        /// </summary>
        /// <value>
        /// The document class.
        /// </value>
        public string DocumentClass
        {
            get
            {
                return IsUnidentified ? Resources.Unidentified : this.Document.DocumentClass;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the document class is "Unidentified".
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is unidentified; otherwise, <c>false</c>.
        /// </value>
        public bool IsUnidentified
        {
            get { return string.IsNullOrEmpty(this.Document.DocumentClass); }
        }

        /// <summary>
        /// Gets a value indicating whether there are errors in this document.
        /// </summary>
        public bool HasErrors
        {
            get { return this.Document.ValidationErrors.Count > 0; }
        }

        /// <summary>
        /// Gets a value indicating whether the the document only has warnings. (No errors).
        /// </summary>
        public bool OnlyHasWarnings
        {
            get
            {
                // True only when the list contains at least one warning and no errors. An empty
                // list gives false.
                return HasErrors && Document.ValidationErrors.Any(e => e.IsWarning) &&
                    !Document.ValidationErrors.Any(e => e.IsError);
            }
        }

        /// <summary>
        /// Gets the error associated with this document.
        /// </summary>
        public ValidationErrorCollection ValidationErrors { get; private set; }

        /// <summary>
        /// Gets if the MarkAsReviewed button should be shown.
        /// </summary>
        public bool AllowReviewDocuments
        {
            // Review is allowed only when the status carries either the Unmarked or the Marked
            // flag.
            get { return this.Document.Status.HasFlag(DocumentReviewState.Unmarked) || this.Document.Status.HasFlag(DocumentReviewState.Marked); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this document has been manually reviewed.
        /// </summary>
        public bool HasBeenReviewed
        {
            get { return this.Document.Status.HasFlag(DocumentReviewState.Marked); }
            set
            {
                // add the Marked flag, or reset to Unmarked
                if (value)
                {
                    // Marking adds the flag and keeps the existing flags.
                    this.Document.Status |= DocumentReviewState.Marked;
                }
                else
                {
                    // Clearing the review resets the status to Unmarked alone, which also drops
                    // any other flags that were set.
                    this.Document.Status = DocumentReviewState.Unmarked;
                }
                OnPropertyChanged(nameof(HasBeenReviewed));
            }
        }

        /// <summary>
        /// Gets the number of pages.
        /// </summary>
        public string PageCount
        {
            get
            {
                if (this.Pages == null || this.Pages.Count == 0)
                {
                    return Resources.NoPages;
                }
                else if (this.Pages.Count == 1)
                {
                    return Resources.OnePage;
                }
                else
                {

                    return string.Format(Resources.PageCount, this.Pages.Count);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this document has any pages.
        /// </summary>
        public bool HasPages
        {
            get { return this.Pages.Count > 0; }
        }

        /// <summary>
        /// Gets the message to display when the document has no pages.
        /// </summary>
        public string NoPagesMessage
        {
            get
            {
                if (!this.HasPages)
                {
                    if (string.IsNullOrEmpty(this.Document.ElectronicDocumentFile))
                    {
                        return Resources.DocumentHasNoPages;
                    }
                    else
                    {
                        return Resources.DocumentIsAnEDoc;
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the pages in this document.
        /// </summary>
        public ObservableCollectionEx<PageViewModel> Pages { get; private set; }

        /// <summary>
        /// Gets or sets the currently selected page.
        /// </summary>
        public PageViewModel CurrentPage
        {
            get
            {
                return this.currentPage;
            }
            set
            {
                this.currentPage = value;
                if (this.IsSelected)
                {
                    // Making a page current also makes it the only selected page in the shared
                    // service, but only while this document is selected. A null page clears the
                    // page selection.
                    selectionService.SelectPages(this.Document, (this.currentPage != null && this.currentPage.Page != null) ? new[] { this.currentPage.Page } : new Models.Page[0], "Document.CurrentPageChanged");
                }
                OnPropertyChanged(nameof(CurrentPage));
                OnPropertyChanged(nameof(PageText));
                OnPropertyChanged(nameof(StatusText));
            }
        }
        /// <summary>
        /// Gets the text displayed in the "message display" box (status bar).
        /// </summary>
        public string StatusText
        {
            get
            {
                if (HasPages && this.CurrentPage != null)
                {
                    return string.IsNullOrEmpty(this.CurrentPage.Text) ? Resources.PageHasNoText : this.CurrentPage.Text;
                }
                else
                {
                    return Resources.DocumentHasNoPages;
                }
            }
        }

        /// <summary>
        /// Gets the the text displayed in the text tab (currently selected page).
        /// </summary>
        public string PageText
        {
            get
            {
                return ((HasPages && CurrentPage != null && !string.IsNullOrEmpty(CurrentPage.Text)) ? CurrentPage.Text : string.Empty);
            }
        }

        /// <summary>
        /// The number of pages loaded (i.e. pages in <see cref="Pages"/>)
        /// </summary>
        public int PagesLoaded { get; set; }
        #endregion

        #region Commands

        /// <summary>
        /// Gets the open document command.
        /// </summary>
        /// <value>
        /// The open document command.
        /// </value>
        public DelegateCommand OpenDocumentCommand { get; private set; }

        /// <summary>
        /// Gets the "open document/show thumbnails" toggle command, bound to space key.
        /// </summary>
        public DelegateCommand ToggleOpenDocumentCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the process page command.
        /// </summary>
        /// <value>
        /// The process page command.
        /// </value>
        public DelegateCommand<PageViewModel> PageActivatedCommand { get; private set; }

        /// <summary>
        /// Gets the "Document Selection Changed" command.
        /// </summary>
        /// <value>
        /// The selection changed command.
        /// </value>
        public DelegateCommand<SelectionChangedEventArgs> SelectionChangedCommand { get; private set; }

        /// <summary>
        /// Gets the "Mark As Reviewed" command.
        /// </summary>
        /// <value>
        /// The "Mark As Reviewed" command.
        /// </value>
        public CompositeCommand MarkAsReviewedCommand { get; private set; }

        /// <summary>
        /// Gets the command that is used to set custom document flags.
        /// </summary>
        public DelegateCommand<string> SetFlagCommand { get; private set; }

        /// <summary>
        /// Gets the command used to indicate the action button has been pressed.
        /// </summary>
        /// <value>
        /// The "action button clicked" command.
        /// </value>
        public DelegateCommand ActionButtonClickedCommand { get; private set; }

        /// <summary>
        /// Gets the "Rescan" command.
        /// </summary>
        /// <value>
        /// The rescan command.
        /// </value>
        public DelegateCommand<PageViewModel> RescanSelectedPageCommand { get; private set; }

        /// <summary>
        /// Gets the "Rotate Right" command.
        /// </summary>
        /// <value>
        /// The "Rotate Right" command.
        /// </value>
        public DelegateCommand<PageViewModel> RotateSelectedPagesCommand { get; private set; }

        /// <summary>
        /// Gets the command that is used to create a new document from the selected pages of this document.
        /// </summary>
        public DelegateCommand<PageViewModel> CreateDocumentFromSelectedPagesCommand { get; private set; }

        /// <summary>
        /// Gets the command that is used to split this document at a certain page.
        /// </summary>
        public DelegateCommand<PageViewModel> SplitDocumentAtSelectedPageCommand { get; private set; }

        /// <summary>
        /// Gets the "Delete Page(s)" command.
        /// </summary>
        public DelegateCommand<PageViewModel> DeleteSelectedPagesCommand { get; private set; }

        /// <summary>
        /// Gets the "Cut Page(s)" command.
        /// </summary>
        public DelegateCommand CutSelectedPagesCommand { get; private set; }

        /// <summary>
        /// Gets the "Paste Page(s)" command.
        /// </summary>
        public DelegateCommand<object> PastePagesCommand { get; private set; }

        /// <summary>
        /// Gets the command that is invoked when a validation error is clicked.
        /// </summary>
        public DelegateCommand<ValidationErrorViewModel> ValidationErrorClickedCommand { get; private set; }
        #endregion

        #region Interaction requests
        /// <summary>
        /// Gets the confirm delete pages request.
        /// </summary>
        public InteractionRequest<ConfirmationPromptViewModel> ConfirmDeletePagesRequest { get; private set; }

        #endregion

        /// <summary>
        /// Forwarding property change notifications to the base class.
        /// </summary>
        /// <param name="property">Name of the property whose value has changed.</param>
        public void RaisePropertyChanged(string property)
        {
            this.OnPropertyChanged(property);
        }

        /// <summary>
        /// Updates the document pointed to by this document view model.
        /// </summary>
        /// <param name="document">The new document.</param>
        public void UpdateDocument(Models.Document document)
        {
            // The shared selection is moved to the new document before the old page lists are
            // detached and cleared.
            selectionService.ReplaceDocumentReference(Document, document);
            this.Document.ValidationErrors.CollectionChanged -= this.Document_ValidationErrors_CollectionChanged;
            this.Document.Pages.CollectionChanged -= this.Pages_CollectionChanged;
            // The old handler is detached first, so clearing the old model's pages does not
            // trigger view-model removals through Pages_CollectionChanged.
            this.Document.Pages.Clear();
            this.Pages.Clear();

            this.Document = document;
            this.Document.Pages.CollectionChanged += this.Pages_CollectionChanged;
            this.Document.ValidationErrors.CollectionChanged += this.Document_ValidationErrors_CollectionChanged;
            // Pages is replaced with a new collection, not refilled, which is why the Pages change
            // is raised explicitly below.
            this.Pages = new ObservableCollectionEx<PageViewModel>(
                document.Pages.Select(page => new PageViewModel(page, eventAggregator)
                {
                    Document = this,
                    IsSelected = this.selectionService.DocumentWithSelectedPages == this.Document && this.selectionService.SelectedPages.Contains(page)
                }));
            this.PagesLoaded = 0;
            if (this.Pages.Count > 0)
            {
                this.CurrentPage = this.Pages[0];
            }

            this.OnPropertyChanged(nameof(Document));
            this.OnPropertyChanged(nameof(Pages));
            this.OnPropertyChanged(nameof(Name));
            this.OnPropertyChanged(nameof(PageCount));
            this.OnPropertyChanged(nameof(DocumentClass));
            this.OnPropertyChanged(nameof(this.IsUnidentified));
            this.OnPropertyChanged(nameof(this.IsSelected));
            this.OnPropertyChanged(nameof(this.HasPages));
            this.OnPropertyChanged(nameof(this.NoPagesMessage));
            this.OnPropertyChanged(nameof(this.CurrentPage));
            this.OnPropertyChanged(nameof(this.PageText));
        }

        private async void InitializeDocumentClasses()
        {
            var documentClassItems = new List<DocumentClassViewModel>();
            // if the task isn't completed, wait for it
            if (!getConfigItemsTask.IsCompleted)
            {
                configItems = await getConfigItemsTask;
            }
            else
            {
                configItems = await getConfigItemsTask;
            }

            if (configItems != null)
            {
                foreach (var configItem in configItems)
                {
                    documentClassItems.Add(new DocumentClassViewModel(configItem, Document.DocumentClass == configItem.Name));
                }
            }
            
            if (!documentClassItems.Any())
            {
                documentClassItems.Add(new DocumentClassViewModel(Resources.NoDocumentClassesAvailable));
            }

            try
            {
                // The classes are sorted by name. If a replace fails, the list stays as it was
                // before, which may still be the loading placeholder.
                this.DocumentClasses.ReplaceItems(documentClassItems.OrderBy(d => d.Name));
            }
            catch
            {
                // The collection is not accessible -- it may be being changed
                // by another thread. Ignore the exception.
            }
        }
        private void Document_ValidationErrors_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(HasErrors));
            OnPropertyChanged(nameof(OnlyHasWarnings));
            ValidationErrors.ReplaceItems(Document.ValidationErrors.Where(
                    err =>
                    {
                        return err.IsError || err.IsWarning;
                    })
                    .Select(error => ConvertError(error)));
        }

        private void Pages_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                foreach (Models.Page page in e.NewItems)
                {
                    PageViewModel pageViewModel = new PageViewModel(page, eventAggregator);
                    pageViewModel.Document = this;
                    pageViewModel.IsSelected = this.selectionService.DocumentWithSelectedPages == this.Document && this.selectionService.SelectedPages.Contains(page);
                    // This inserts at NewStartingIndex for every new item, so an add of several
                    // pages at once would place them in reverse order. Single-page inserts behave
                    // as expected.
                    this.Pages.Insert(e.NewStartingIndex, pageViewModel);
                    this.Pages[e.NewStartingIndex].LoadDefaultThumbnail();
                }

            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                foreach (Models.Page page in e.OldItems)
                {
                    // The loaded count is lowered only if the slot at the removal index is still
                    // present in Pages and was loaded.
                    if (this.PagesLoaded >= 0 && e.OldStartingIndex < this.Pages.Count && this.Pages[e.OldStartingIndex].IsLoaded)
                    {
                        this.PagesLoaded--;
                    }
                    // The page view model is found by its model, because DeletePagesInternal may
                    // already have removed it from Pages.
                    var pageToRemove = this.Pages.FirstOrDefault(p => p.Page == page);
                    if (pageToRemove != null)
                    {
                        this.Pages.Remove(pageToRemove);
                        pageToRemove.Document = null;
                    }

                    if (this.CurrentPage != null && page == this.CurrentPage.Page)
                    {
                        this.CurrentPage = null;
                    }
                }
            }

            // Page numbers are refreshed on every change, because any insert or removal shifts the
            // pages after it.
            foreach (var page in this.Pages)
            {
                page.UpdatePageNumber();
            }
            this.OnPropertyChanged(nameof(PageCount));
            this.OnPropertyChanged(nameof(HasPages));
            this.OnPropertyChanged(nameof(NoPagesMessage));
            this.OnPropertyChanged(nameof(CurrentPage));
            this.OnPropertyChanged(nameof(PageText));
        }

        private void OnDocumentUpdated(DocumentUpdatedEventArgs e)
        {
            if (this.Document.ID == e.Document.ID)
            {
                if (e.Changes.HasFlag(DocumentChanges.Name))
                {
                    this.OnPropertyChanged(nameof(Name));
                }
                if (e.Changes.HasFlag(DocumentChanges.DocumentClass))
                {
                    this.OnPropertyChanged(nameof(DocumentClass));
                    this.OnPropertyChanged(nameof(this.IsUnidentified));
                }
            }
        }

        private void OnDocumentViewChanged(DocumentViewChangedEventArgs e)
        {
            IsSingleDocumentViewMode = e.IsSingleDocumentView;
        }

        /// <summary>
        /// Switches to the document's current page in single document view.
        /// </summary>
        private void GoToPage(PageViewModel pageToSelect = null)
        {
            if (pageToSelect == null)
            {
                pageToSelect = this.Pages.Where((page) => page.IsSelected == true).FirstOrDefault();
            }

            if (!this.IsSelected)
            {
                selectionService.SelectDocuments(new[] { this.Document }, "Document.GoToPage");
            }

            // If we're still in single document view and we're already on the desired page, then switching to single document view will do nothing.
            // If we're in the behavior case where the "current page" can point to a page outside the current document, then we want to be able to come back to this document.
            if (this.CurrentPage != pageToSelect || !this.IsSingleDocumentViewMode)
            {
                this.CurrentPage = pageToSelect;

                // go to single document view
                var parameters = new NavigationParameters();
                parameters.Add("ChangingView", !IsSingleDocumentViewMode);
                regionManager.RequestNavigate("CenterRegion", new Uri("SingleDocumentView", UriKind.Relative), parameters);
            }
        }

        /// <summary>
        /// Switches between "Single document view" vs "Thumbnails view".
        /// </summary>
        private void ViewDocument()
        {
            if (this.IsSingleDocumentViewMode)
            {
                // switch to thumbnails view
                var parameters = new NavigationParameters();
                parameters.Add("ChangingView", true);
                regionManager.RequestNavigate("CenterRegion", new Uri("DocumentsThumbnailView", UriKind.Relative), parameters);
            }
            else
            {
                // Opening the single view always starts at the first page.
                if (this.Pages.Count > 0)
                {
                    this.CurrentPage = this.Pages[0];
                }
                // switch to single document view
                var parameters = new NavigationParameters();
                parameters.Add("ChangingView", true);
                regionManager.RequestNavigate("CenterRegion", new Uri("SingleDocumentView", UriKind.Relative), parameters);
            }
        }

        /// <summary>
        /// Rescans a single page and replaces the image and text of the given (or first selected) page.
        /// </summary>
        /// <param name="pageToRescan">The page to rescan; if null, the first selected page is used.</param>
        private async void RescanCurrentPage(PageViewModel pageToRescan = null)
        {
            try
            {
                PageViewModel selectedPage;
                if (pageToRescan == null)
                {
                    selectedPage = this.Pages.Where((page) => page.IsSelected == true).FirstOrDefault();
                }
                else
                {
                    selectedPage = pageToRescan;
                }
                if (selectedPage != null)
                {
                    // This may seem odd, and maybe it is, but it's how the scanner extension expects its usage to be
                    var newPage = await scanningService.ScanSinglePageAsync(this.Document.BatchID);
                    if (newPage == null)
                    {
                        // scan was cancelled/failed
                        return;
                    }
                    if (!string.IsNullOrEmpty(newPage.ImageFile) && !string.IsNullOrEmpty(selectedPage.ImageFile))
                    {
                        try
                        {
                            // Copy over the image file
                            File.Copy(newPage.ImageFile, selectedPage.ImageFile, true);
                            File.Delete(newPage.ImageFile);
                        }
                        catch (Exception ex)
                        {
                            ex.HandleScanningException();
                        }
                    }
                    if (!string.IsNullOrEmpty(newPage.TextFile) && !string.IsNullOrEmpty(selectedPage.Page.TextFile))
                    {
                        try
                        {
                            // Copy over the text file
                            File.Copy(newPage.TextFile, selectedPage.Page.TextFile, true);
                            File.Delete(newPage.TextFile);
                        }
                        catch (Exception ex)
                        {
                            ex.HandleScanningException();
                        }
                    }

                    var dcConfig = GetDocumentClassConfiguration();
                    if (dcConfig != null)
                    {
                        processingService.ProcessPage(dcConfig, selectedPage.Page);
                    }

                    selectedPage.LoadDefaultThumbnail();
                    // The refresh uses the page number from after processing.
                    eventAggregator.GetEvent<RefreshPagesEvent>().Publish(new RefreshPagesArgs(this.Document, new List<int> { selectedPage.PageNumber }));
                }
            }
            catch (Exception ex)
            {
                ex.HandleScanningException();
            }
        }

        /// <summary>
        /// Gets the document class configuration associated with the document.
        /// </summary>
        /// <param name="dcConfigItem">
        /// Optional: Used in case the ConfigurationItem bound to the document has not yet updated.
        /// </param>
        private DocumentClassConfiguration GetDocumentClassConfiguration(ConfigurationItem dcConfigItem = null)
        {
            if (dcConfigItem == null && !string.IsNullOrEmpty(this.Document.DocumentClass))
            {
                // The lookup only works after InitializeDocumentClasses has filled
                // DocumentClasses. Before that, only the loading placeholder is present, and null
                // is returned.
                DocumentClassViewModel dcViewModel = DocumentClasses.FirstOrDefault(dc => dc.Name == this.Document.DocumentClass);
                if (dcViewModel != null)
                {
                    dcConfigItem = dcViewModel.ConfigurationItem;
                }
            }
            if (dcConfigItem != null)
            {
                // This blocks the calling thread until the configuration data arrives. Task.Run
                // keeps the async continuation off the UI context, so the blocking wait cannot
                // deadlock on it.
                return Task.Run(() => configService.GetConfigurationDataAsync(dcConfigItem)).Result as DocumentClassConfiguration;
            }
            return null;
        }

        /// <summary>
        /// Set a timer until we know the user is done trying to rotate the pages.
        /// </summary>
        private void RotateSelectedPages(PageViewModel pageToRotate = null)
        {
            IEnumerable<PageViewModel> selectedPages;
            if (pageToRotate == null)
            {
                selectedPages = this.Pages.Where((page) => page.IsSelected == true);
            }
            else
            {
                selectedPages = new[] { pageToRotate };
            }
            // Each new request replaces the stored page set, and Stop followed by Start restarts
            // the 250 ms delay. Only a pause of 250 ms with no further requests lets the tick run.
            rotateDelayTimer.Tag = selectedPages;
            rotateDelayTimer.Stop();
            rotateDelayTimer.Start();
            rotateCounter++;
        }
        private async void RotateDelayTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Each rotate request within the delay adds 90 degrees, so the taps collapse into
                // a single rotation when the timer fires. For example, 5 taps give (5 % 4) * 90 =
                // 90 degrees, and 4 taps give 0 degrees, which still calls RotatePage with an
                // angle of zero.
                int angle = (rotateCounter % 4) * 90;
                // Reset before the pages are processed so that new rotate requests arriving during
                // the awaits below start a fresh count.
                rotateCounter = 0;
                rotateDelayTimer.Stop();
                // The pages come from the last request before the timer fired. For selected pages
                // this is a lazy query, so it is evaluated now against the current selection, not
                // against the selection at the time of the click.
                var selectedPages = (IEnumerable<PageViewModel>)rotateDelayTimer.Tag;
                rotateDelayTimer.Tag = null;
                if (selectedPages != null)
                {
                    foreach (var currentPage in selectedPages)
                    {
                        var pageNumber = this.Pages.IndexOf(currentPage);

                        await Task.Run(() =>
                        {
                            try
                            {
                                pageReprocessingService.RotatePage(currentPage.Page, angle);
                                // The rotation is kept in the range 0 to 359 by the modulo on the
                                // next line. For example, 270 + 180 = 450, which becomes 90.
                                currentPage.CurrentRotation += (short)angle;
                                currentPage.CurrentRotation = (short)(currentPage.CurrentRotation % 360);
                            }
                            catch (Exception ex)
                            {
                                ex.HandleDocumentManagementException();
                            }
                        });

                        // Redraw both the document and thumbnail images
                        currentPage.LoadDefaultThumbnail();
                    }
                    // PageNumber is read after all rotations have finished. The lazy selection
                    // query is enumerated again here as well.
                    eventAggregator.GetEvent<RefreshPagesEvent>().Publish(new RefreshPagesArgs(this.Document, selectedPages.Select(p => p.PageNumber)));
                }
            }
            catch (Exception ex)
            {
                ex.HandleProcessingException();
            }
        }

        /// <summary>
        /// Split the document off at a given page.
        /// </summary>
        private void SplitDocumentAt(PageViewModel pageToSplitAt = null)
        {
            SplitDocumentInternal(pageToSplitAt, true);
        }

        private void CreateDocumentFrom(PageViewModel pageToMove = null)
        {
            SplitDocumentInternal(pageToMove, false);
        }

        /// <summary>
        /// Splits the current document into two documents.
        /// </summary>
        /// <param name="page">
        /// Optional parameter -- the start page of the new document (when <paramref name="splitAt"/> is true),
        /// or the page to remove from the current document. If null, the selected pages will be used.
        /// </param>
        /// <param name="splitAt">
        /// If true, splits the document at <paramref name="page"/> and moves <paramref name="page"/> and all proceeding pages to a new document.
        /// If false, creates a new document from the contents of the pages at <paramref name="page"/>.
        /// </param>
        private void SplitDocumentInternal(PageViewModel page, bool splitAt)
        {
            List<Models.Page> pagesToMove;
            if (splitAt)
            {
                if (page == null)
                {
                    // Use the first selected page as the start of the new document.
                    page = this.Pages.First(p => p.IsSelected == true);
                }
                int pageNumber = page.PageNumber;
                // Moves every page numbered at or after the split page, so the split page becomes
                // the first page of the new document.
                pagesToMove = new List<Models.Page>(
                    this.Pages.Where(p => p.PageNumber >= pageNumber)
                        .Select(pvm => pvm.Page));
            }
            else
            {
                IEnumerable<PageViewModel> vms;
                if (page == null)
                {
                    vms = this.Pages.Where(p => p.IsSelected == true);
                }
                else
                {
                    vms = new[] { page };
                }
                pagesToMove = new List<Models.Page>(vms.Select(p => p.Page));
            }
            // The clone keeps the document's other properties but gets a new name, a new ID and an
            // empty page list, and then the pages are moved into it.
            var newDoc = this.Document.Clone() as Models.Document;
            newDoc.Name = string.Format(Resources.SplitDocumentName, this.Document.Name);
            newDoc.ID = batchService.GenerateBatchItemID();
            newDoc.Pages.Clear();
            foreach (Models.Page p in pagesToMove)
            {
                // Removing each page from this document raises Pages_CollectionChanged, which
                // drops the matching PageViewModel and clears CurrentPage if that page was
                // current.
                this.Document.Pages.Remove(p);
                newDoc.Pages.Add(p);
            }


            eventAggregator.GetEvent<DocumentUpdatedEvent>().Publish(new DocumentUpdatedEventArgs(this.Document, DocumentChanges.PageCount, this, true));
            eventAggregator.GetEvent<DocumentCreatedEvent>().Publish(new DocumentCreatedEventArgs(newDoc, true));

            if (optionsService.GetOption<SelectionBehaviorOnDocumentSplit>("Revision", "SelectionBehaviorOnDocumentSplit") == SelectionBehaviorOnDocumentSplit.SelectNewDocumentOnSplit)
            {
                // Note: Do not perform the selection behavior immediately.
                // Because of a quirk with the "ICollectionView collection is already changed. Updating local SourceCollection without propagating the change if it is already changed on its context thread"
                // exception, we instead record the list of pages to be selected and let a timer select the pages for us.
                splitDocumentTimer.Start();
                splitDocumentTimer.Tag = new Tuple<Models.Document, List<Models.Page>>(newDoc, pagesToMove);
            }

            // A document that has had its last page moved out asks to be deleted rather than being
            // left in place empty.
            if (this.Document.Pages.Count == 0)
            {
                // Publish a delete event.
                eventAggregator.GetEvent<RequestDeleteDocumentEvent>().Publish(new RequestDeleteDocumentEventData(this.Document, RequestDeleteDocumentEventData.DeleteReason.LastPageMoved));
            }
        }

        /// <summary>
        /// Tick event for the split document timer.
        /// </summary>
        private void SplitDocumentTimer_Tick(object sender, EventArgs e)
        {
            splitDocumentTimer.Stop();
            var tagInfo = (Tuple<Models.Document, List<Models.Page>>)splitDocumentTimer.Tag;
            selectionService.SelectPages(tagInfo.Item1, tagInfo.Item2, "Document.Split");
        }

        private void DeleteSelectedPages(PageViewModel pageToDelete = null)
        {
            var selectedPages = new List<PageViewModel>();
            if (pageToDelete == null)
            {
                selectedPages.AddRange(this.Pages.Where((page) => page.IsSelected == true));
                // Sort the selected pages in page number order, so that we calculate the message and delete stuff correctly
                selectedPages.Sort((page1, page2) => page1.PageNumber.CompareTo(page2.PageNumber));
            }
            else
            {
                selectedPages.Add(pageToDelete);
            }

            if (optionsService.GetOption<bool>("Prompts", "ConfirmWhenDeletingPages"))
            {
                var confirmMessageFormat = selectedPages.Count == 1 ? Resources.DeletePagesConfirmation_Message_Singular : Resources.DeletePagesConfirmation_Message;
                var pageNumbers = new int[selectedPages.Count];
                for (int i = 0; i < pageNumbers.Length; i++)
                {
                    pageNumbers[i] = selectedPages[i].PageNumber;
                }
                var pageSummaryStr = UIUtil.GetPagesSummary(pageNumbers);

                // Prompt the user for confirmation on our thread.
                ConfirmDeletePagesRequest.Raise(new ConfirmationPromptViewModel
                {
                    Content = string.Format(confirmMessageFormat, pageSummaryStr, this.Document.Name),
                    Title = Resources.DeletePagesConfirmation_Title,
                    ShowDoNotShowAgainCheckbox = true
                }, (modifiedConfirmation) =>
                {
                    // The callback runs only after the prompt closes. If the user cancels, nothing
                    // is deleted.
                    if (modifiedConfirmation.Confirmed)
                    {
                        if (modifiedConfirmation.DoNotShowAgain)
                        {
                            optionsService.SetOption("Prompts", "ConfirmWhenDeletingPages", false);
                        }
                        DeletePagesInternal(selectedPages);
                    }
                });
            }
            else
            {
                DeletePagesInternal(selectedPages);
            }
        }

        private void DeletePagesInternal(List<PageViewModel> selectedPages)
        {
            foreach (PageViewModel page in selectedPages)
            {
                // The view model is removed first, so the later model removal finds nothing left
                // to remove in Pages_CollectionChanged.
                this.Pages.Remove(page);
                this.Document.Pages.Remove(page.Page);
            }

            eventAggregator.GetEvent<DocumentUpdatedEvent>().Publish(new DocumentUpdatedEventArgs(this.Document, DocumentChanges.PageCount, this, true));

            // A document that has no pages left after a delete asks to be deleted.
            if (this.Document.Pages.Count == 0)
            {
                // Publish a delete event.
                eventAggregator.GetEvent<RequestDeleteDocumentEvent>().Publish(new RequestDeleteDocumentEventData(this.Document, RequestDeleteDocumentEventData.DeleteReason.PageDeleted));
            }
        }

        /// <summary>
        /// Cut the selected pages of the current document to the service.
        /// </summary>
        private void CutSelectedPages()
        {
            // Clear old pages
            foreach (var data in documentService.ClipboardData)
            {
                // Clears the cut marker on pages left over from an earlier cut, including pages
                // from other documents.
                if (data is PageViewModel page)
                {
                    page.IsCut = false;
                }
            }

            var selectedPages = this.Pages.Where((page) => page.IsSelected == true);

            // IsCut must be set after selectedPages is computed.
            foreach (var page in selectedPages)
            {
                page.IsCut = true;
            }
            documentService.ClipboardDataSource = this;
            documentService.ClipboardData.ReplaceItems(selectedPages);
        }

        /// <summary>
        /// Pastes the pages from the cache onto the document.
        /// </summary>
        private void PastePages(object appendPages)
        {
            // it comes back as a string for some reason
            bool append = false;
            if (appendPages is string appendString && bool.TryParse(appendString, out var b))
            {
                append = b;
            }

            DocumentViewModel sourceDocumentViewModel = (DocumentViewModel)documentService.ClipboardDataSource;

            var firstSelectedPage = this.Pages.FirstOrDefault((page) => page.IsSelected == true);
            // If "append" is true or nothing is selected, paste at the end, otherwise, paste at the page's index
            int pasteIndex = append == true || firstSelectedPage == null ? this.Pages.Count : this.Pages.IndexOf(firstSelectedPage);
            // If the source and the destination are the same document, subtract pages to be removed from the paste index
            int adjustmentNum = 0;
            if (sourceDocumentViewModel == this)
            {
                // This loop casts every clipboard item to PageViewModel, so the clipboard is
                // expected to hold only page view models when a paste runs.
                foreach (PageViewModel page in documentService.ClipboardData)
                {
                    var index = this.Pages.IndexOf(page);
                    // Invalid pages and pages after the paste index don't need to be adjusted
                    if (index != -1 && index < pasteIndex)
                    {
                        adjustmentNum++;
                    }
                }
            }
            // Cut pages that sit in front of the paste point in the same document are removed
            // before the insert, which shifts the index. For example, with a paste index of 6 and
            // two cut pages at indices 1 and 3, the index becomes 4.
            pasteIndex -= adjustmentNum;

            // Remove the cut pages
            foreach (PageViewModel page in documentService.ClipboardData)
            {
                sourceDocumentViewModel.Document.Pages.Remove(page.Page);
            }

            // Perform the paste
            var pastedPages = new List<Models.Page>();
            foreach (PageViewModel page in documentService.ClipboardData)
            {
                // Each insert raises Pages_CollectionChanged, which builds the matching
                // PageViewModel. First() depends on that having happened and throws otherwise.
                this.Document.Pages.Insert(pasteIndex, page.Page);
                pasteIndex++;
                var pagePasted = this.Pages.First(p => p.Page == page.Page);
                pastedPages.Add(page.Page);
            }

            documentService.UpdateDocument(sourceDocumentViewModel.Document);
            documentService.UpdateDocument(this.Document);
            // The clipboard is cleared only after the pages have been selected, because the
            // clipboard items are still being used at that point.
            selectionService.SelectPages(this.Document, pastedPages, "Document.PastePages");
            documentService.ClipboardDataSource = null;
            documentService.ClipboardData.Clear();

            // Check if the old document is empty and needs to be deleted
            if (sourceDocumentViewModel.Document.ID != Document.ID && sourceDocumentViewModel.Document.Pages.Count == 0)
            {
                // Publish a delete event.
                eventAggregator.GetEvent<RequestDeleteDocumentEvent>().Publish(new RequestDeleteDocumentEventData(sourceDocumentViewModel.Document, RequestDeleteDocumentEventData.DeleteReason.LastPageMoved));
            }
        }

        private ValidationErrorViewModel ConvertError(Models.DocumentError e)
        {
            return new ValidationErrorViewModel(e.Message, e.IsWarning, e.Source, e.ErrorCode);
        }

        private void ClipboardData_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.PastePagesCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Handle selection changed events from the UI.
        /// </summary>
        /// <param name="args">The args.</param>
        private void OnSelectionChanged(SelectionChangedEventArgs args)
        {
            // A change is forwarded when pages are added, or when pages are removed while this is
            // the only selected document. Changes are ignored once the view model has been
            // detached.
            if ((args.AddedItems.Count > 0 ||
                    (this.selectionService.SelectedDocuments.Count() == 1 &&
                    this.selectionService.SelectedDocuments.Contains(Document) &&
                    args.RemovedItems.Count > 0)) &&
                !this.suspendPageSelectionChanges)
            {
                List<Models.Page> selectedPages = new List<Models.Page>();
                // The existing selection is carried forward only when this document owns the
                // shared page selection. Otherwise the selection starts empty.
                if (this.selectionService.DocumentWithSelectedPages == this.Document)
                {
                    selectedPages.AddRange(this.selectionService.SelectedPages);
                }
                foreach (PageViewModel p in args.RemovedItems)
                {
                    if (selectedPages.Contains(p.Page))
                    {
                        selectedPages.Remove(p.Page);
                    }
                }
                foreach (PageViewModel p in args.AddedItems)
                {
                    if (!selectedPages.Contains(p.Page))
                    {
                        selectedPages.Add(p.Page);
                    }
                }

                // Let SelectionService_PageSelectionChanged handle the page selection changes.
                selectionService.SelectPages(this.Document, selectedPages, "Document.SelectionChangedEvent");
            }
        }

        /// <summary>
        /// Called when the global selection service's page selection has changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PageSelectionEventArgs"/> instance containing the event data.</param>
        private void SelectionService_PageSelectionChanged(object sender, PageSelectionEventArgs e)
        {
            // Pages in documents other than the one that owns the selection are all deselected,
            // which keeps the selection to a single document at a time.
            if (e.Document == Document)
            {
                List<PageViewModel> changedPages = new List<PageViewModel>();

                foreach (PageViewModel page in Pages)
                {
                    page.IsSelected = e.SelectedPages.Contains(page.Page);
                    if (page.IsSelected)
                    {
                        changedPages.Add(page);
                    }
                }
            }
            else
            {
                foreach (PageViewModel page in Pages)
                {
                    page.IsSelected = false;
                }
            }
            this.OnPropertyChanged(nameof(this.HasSelectedPages));
            this.OnPropertyChanged(nameof(this.HasExactlyOnePageSelected));
            // Raise CanExecuteChanged for commands if this document is the current document, or the document that's losing the selection.
            if (e.Document == Document || e.PreviousDocument == Document)
            {
                PageActivatedCommand.RaiseCanExecuteChanged();
                RescanSelectedPageCommand.RaiseCanExecuteChanged();
                CreateDocumentFromSelectedPagesCommand.RaiseCanExecuteChanged();
                SplitDocumentAtSelectedPageCommand.RaiseCanExecuteChanged();
                RotateSelectedPagesCommand.RaiseCanExecuteChanged();
                DeleteSelectedPagesCommand.RaiseCanExecuteChanged();
                CutSelectedPagesCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Makes sure that the document is selected.
        /// </summary>
        private void EnsureDocumentIsSelected()
        {
            if (!this.IsSelected)
            {
                selectionService.SelectDocuments(new[] { this.Document }, "Document.ActionButton");
            }
        }

        /// <summary>
        /// Executed when a validation error is clicked.
        /// </summary>
        private void GoToValidationErrorSource(ValidationErrorViewModel error)
        {
            if (!string.IsNullOrEmpty(error.Source) && error.Source.StartsWith("Document.Field."))
            {
                // Focus a field.
                string innerPath = error.Source.Substring("Document.Field.".Length);

                selectionService.SelectDocuments(new[] { this.Document }, "Document.ValidationErrorClicked");

                FocusCoordinator.NavigateTo($"Document.Field.{innerPath}", new[] { "MetadataPane", "FieldsTab", "FieldsLoaded_" + Document.ID });
            }
            else if (error.Source == "NameValidation")
            {
                // Focus the document naming textbox.
                FocusCoordinator.NavigateTo("Document.Rename", new[] { "MetadataPane" });
            }
        }

        /// <summary>
        /// Called when the root API server has changed.
        /// </summary>
        private void UpdateDocumentClasses(string qfServer)
        {
            // A server change starts a new shared fetch. Every subscribed instance overwrites the
            // static task, and each one rebuilds its own class list.
            getConfigItemsTask = configService.GetConfigurationItemsAsync(ConfigurationType.DocumentClass); InitializeDocumentClasses();
        }

        /// <summary>
        /// Called when a page needs to be dragged.
        /// </summary>
        /// <param name="data">The drag event data.</param>
        private void HandlePageDragEvent(Events.PageDraggedEventData data)
        {
            // Only the document that contains the dragged page fills in the drag data. It sends
            // all currently selected pages, together with the source document.
            if (Pages.Contains(data.InitiatingPage))
            {
                if (data.DragEvent == Events.PageDraggedEventData.Event.DragStarted)
                {
                    var selectedPages = new List<Models.Page>(Pages.Where((page) => page.IsSelected == true).Select(pvm => pvm.Page));
                    data.DragData.SetData(typeof(IEnumerable<Models.Page>), selectedPages);
                    data.DragData.SetData(typeof(Models.Document), this.Document);
                }
            }
        }

        #region IDroppable
        bool Interfaces.IDroppable.CanDrop(IDataObject data, int dropIndex)
        {
            if (data != null)
            {
                // Check that the data has Document and IEnumerable<Models.Page>.
                if (data.GetDataPresent(typeof(Models.Document)) && data.GetDataPresent(typeof(IEnumerable<Models.Page>)))
                {
                    // Don't perform any more checks.
                    return true;
                }
            }
            return false;
        }

        void Interfaces.IDroppable.Drop(IDataObject data, int dropIndex)
        {
            if (data.GetDataPresent(typeof(Models.Document)) && data.GetDataPresent(typeof(IEnumerable<Models.Page>)))
            {
                Models.Document sourceDoc = (Models.Document)data.GetData(typeof(Models.Document));
                Models.Document destDoc = Document;
                IEnumerable<Models.Page> dropPages = (IEnumerable<Models.Page>)data.GetData(typeof(IEnumerable<Models.Page>));
                var dropPageCount = dropPages.Count();
                int internalDropIndex = dropIndex;

                if (sourceDoc == destDoc)
                {
                    // Update the drop index based on where it was dragged from.
                    var pageIndices = dropPages.Select(x => sourceDoc.Pages.IndexOf(x));
                    var numberOfPagesBeforeDropIndex = pageIndices.Count(i => i < dropIndex);
                    internalDropIndex = dropIndex - numberOfPagesBeforeDropIndex;
                }

                // Remove dragged pages from source doc.
                foreach (Models.Page page in dropPages)
                {
                    sourceDoc.Pages.Remove(page);
                }

                int numDroppedPages = 0;
                int currDestDocCount = destDoc.Pages.Count;
                // If the drop index does not make sense: for example, appending to end of doc, or dropping a page on itself (i.e., within its area)
                bool dropIndexInvalid = internalDropIndex < 0 || internalDropIndex > currDestDocCount - 1;
                foreach (Models.Page p in dropPages)
                {
                    if (dropIndexInvalid)
                    {
                        destDoc.Pages.Add(p);
                    }
                    else
                    {
                        // Otherwise, if more than one page is dragged, this will insert them in reverse order.
                        destDoc.Pages.Insert(internalDropIndex + numDroppedPages, p);
                        ++numDroppedPages;
                    }
                }

                // Update the total page counts.
                if (sourceDoc == destDoc)
                {
                    eventAggregator.GetEvent<DocumentUpdatedEvent>().Publish(new DocumentUpdatedEventArgs(sourceDoc, DocumentChanges.PageCount, this, true));
                }
                else
                {
                    // Explicitly publish both events.
                    eventAggregator.GetEvent<DocumentUpdatedEvent>().Publish(new DocumentUpdatedEventArgs(destDoc, DocumentChanges.PageCount, this, true));
                    eventAggregator.GetEvent<DocumentUpdatedEvent>().Publish(new DocumentUpdatedEventArgs(sourceDoc, DocumentChanges.PageCount, this, true));
                }

                // Select dropped pages.
                Application.Current.Dispatcher.BeginInvoke((Action<Models.Document, IEnumerable<Models.Page>, string>)selectionService.SelectPages, Document, dropPages, "Document.DragDrop");

                if (sourceDoc.Pages.Count == 0)
                {
                    // Publish a delete event.
                    eventAggregator.GetEvent<RequestDeleteDocumentEvent>().Publish(new RequestDeleteDocumentEventData(sourceDoc, RequestDeleteDocumentEventData.DeleteReason.LastPageMoved));
                }
            }
        }
        #endregion
    }
}
