using Obnevio.QuickFields.Commands;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.BriviZo;
using Obnevio.QuickFields.Models;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;


namespace Obnevio.QuickFields.DocumentModule.ViewModels
{
   
    /// <summary>
    /// ViewModel for the Document Metadata Panel
    /// </summary>
    public class DocumentMetadataViewModel : BindableBase, IRegionMemberLifetime, INavigationAware
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IDocumentValidationService validationService;
        private readonly IBriviZoManager connectionManager;
        private readonly IConfigurationService configurationService;
        private readonly IApplicationManagementService appService;

        private string selectionSummary = string.Empty;
        private ReadOnlyCollection<Document> documents;

        private bool putFocusInEditBox;
        private string newDocumentName;

        private int selectedTabIndex;
        private DispatcherTimer loadDelayTimer;
        
        /// <summary>
        /// DocumentMetadataViewModel constructor
        /// </summary>
        /// <param name="eventAggregator"></param>
        /// <param name="selectionService"></param>
        public DocumentMetadataViewModel(IEventAggregator eventAggregator, IDocumentSelectionService selectionService,
                                         IDocumentValidationService validationService, IBriviZoManager connectionManager,
                                         IConfigurationService configurationService, IApplicationManagementService appService)
        {
            this.eventAggregator = eventAggregator;
            this.validationService = validationService;
            this.connectionManager = connectionManager;
            this.configurationService = configurationService;
            this.appService = appService;
            

            // subscribe to events on the event aggregator
            this.eventAggregator.GetEvent<DocumentUpdatedEvent>().Subscribe(this.HandleDocumentUpdated);
            // OnLoad runs on the UI thread because it resets Documents, which raises property
            // change notifications and starts a DispatcherTimer.
            eventAggregator.GetEvent<OpenApplicationConfigurationEvent>().Subscribe(OnLoad, ThreadOption.UIThread);
            this.eventAggregator.GetEvent<ProcessingConfigurationsUpdatedEvent>().Subscribe(HandleProcessingConfigurationsUpdatedEvent);
            //Subscribe for the document selection changed event raised by the DocumentSelectionService
            selectionService.DocumentSelectionChanged += this.SelectionService_DocumentSelectionChanged;

            // Rename is only possible for exactly one document that has a document class, or that
            // lacks one while unidentified-document editing is allowed.
            this.RenameDocumentCommand = new DelegateCommand(this.RenameDocument, () => this.CanRenameDocuments);

            // Gesture for this command is defined here
            GestureService.Instance.RegisterContext("Document", Resources.Category_Document);
            // F2 with no modifiers is the gesture that triggers RenameDocumentCommand through
            // GlobalCommands.RenameDocument.
            GestureService.Instance.RegisterCommand("RenameDocument", "Document", Resources.DocumentList_Rename, Key.F2, ModifierKeys.None);
            GlobalCommands.RenameDocument.RegisterCommand(this.RenameDocumentCommand);

            // IsNameValid is also the CanExecute of Accept, so each CanExecute query reruns
            // validation and refreshes DocumentNameErrors.
            this.AcceptNewNameCommand = new DelegateCommand(this.AcceptNewName, this.IsNameValid);
            this.DiscardNewNameCommand = new DelegateCommand(this.DiscardNewName);
            this.ValidationErrorClickedCommand = new DelegateCommand<DocumentError>(this.GoToValidationErrorSource);

            this.ViewFieldsCommand = new DelegateCommand<Action>(callback =>
            {
                if (this.SelectedTabIndex != 0)
                {
                    // We need to let the new tab render before we callback or the callback
                    // may not have any effect because it may attempt to manipulate UI elements
                    // that don't exist yet in the tab.
                    // If we don't do this, we may see a weird case where the callback will make it 
                    // appear that the first tab has scrolled over or some fields may not be focused
                    this.SelectedTabIndex = 0;
                    // ApplicationIdle runs the callback only after the tab switch has rendered, so
                    // the callback finds the controls of the first tab.
                    Application.Current.Dispatcher.BeginInvoke(callback, DispatcherPriority.ApplicationIdle, null);
                }
                else
                {
                    // Tab was already selected so we can callback right away
                    callback();
                }
            });

            this.DocumentLoadedCommand = new DelegateCommand<Action>(callback =>
            {
                // Callback immediately
                callback();
            });

            this.DocumentNameErrors = new List<IValidationError>();

            // SharedInfo is created once here and never replaced, so UpdateConnectionInformation
            // can dereference it without a null check.
            this.SharedInfo = new SharedMetadataConnectionInfo(this.configurationService, this.eventAggregator, this.connectionManager);
        }

        /// <summary>
        /// Get if document name text is blank
        /// </summary>
        public bool IsNameBlank
        {
            get
            {
                // The name counts as blank only for a single selected document; with zero or
                // several documents this is always false.
                return this.documents != null && this.documents.Count > 0 && this.documents.Count == 1 && string.IsNullOrWhiteSpace(this.documents[0].Name);
            }
        }

        /// <summary>
        /// The name of the current document
        /// </summary>
        public string DocumentName
        {
            get
            {
                if (this.documents != null && this.documents.Count > 0)
                {
                    if (this.documents.Count == 1)
                    {
                        // Display blank name as help text
                        if (this.IsNameBlank)
                        {
                            // A blank name shows help text instead, which is why callers seeding
                            // NewDocumentName use string.Empty when IsNameBlank is true.
                            return Resources.Document_BlankName;
                        }

                        return this.documents[0].Name;
                    }
                    else
                    {
                        return Resources.MultipleDocumentsSelected;
                    }
                }
                else
                {
                    return Resources.NoDocumentsSelected;
                }
            }
            set
            {
                // Renaming applies only to a single document; with zero or several selected the
                // assignment is silently ignored.
                if (this.documents != null && this.documents.Count == 1)
                {
                    string oldName = this.documents[0].Name;
                    // The value is trimmed before comparing, so "Doc " over "Doc" counts as no
                    // change and publishes nothing.
                    string newName = value.Trim();
                    if (!oldName.Equals(newName))
                    {
                        this.documents[0].Name = newName;
                        this.OnPropertyChanged("DocumentName");
                        // Publishing DocumentUpdatedEvent comes back into HandleDocumentUpdated,
                        // which resyncs NewDocumentName from the stored name.
                        this.eventAggregator.GetEvent<DocumentUpdatedEvent>().Publish(new DocumentUpdatedEventArgs(this.documents[0], DocumentChanges.Name, this, true));
                    }
                }
            }
        }

        /// <summary>
        /// The new name of the current document
        /// </summary>
        public string NewDocumentName
        {
            get
            {
                return this.newDocumentName;
            }
            set
            {
                this.SetProperty(ref this.newDocumentName, value);
                // CanExecute of Accept is refreshed on every keystroke because its result depends
                // on the current text.
                this.AcceptNewNameCommand.RaiseCanExecuteChanged();
                this.IsNameValid();
            }
        }

        /// <summary>
        /// True if document selection has at least one document
        /// </summary>
        public bool HasDocuments
        {
            get { return this.documents != null && this.documents.Count > 0; }
        }

        /// <summary>
        /// True if document selection has no documents
        /// </summary>
        public bool NoDocuments
        {
            get { return this.documents == null || this.documents.Count == 0; }
        }

        /// <summary>
        /// True if document selection is exactly 1 document
        /// </summary>
        public bool IsExactlyOneDocument
        {
            get { return this.documents != null && this.documents.Count == 1; }
        }

        /// <summary>
        /// True if document selection is exactly 1 document and doesn't have a document class
        /// </summary>
        public bool IsOneUnidentifiedDocument
        {
            // Null SharedInfo is treated the same as unidentified-document editing being disabled.
            get { return this.documents != null && this.documents.Count == 1 && string.IsNullOrEmpty(this.documents[0].DocumentClass) && ( this.SharedInfo  == null || ! this.SharedInfo.AllowEditingUnidentifiedDocuments); }
        }

        /// <summary>
        /// The collection of document docs
        /// </summary>
        public IEnumerable<Document> Documents
        {
            get { return this.documents; }
            set
            {
                ReadOnlyCollection<Document> oldDocuments = this.documents;
                // The incoming sequence is copied into a new list, so later changes to the
                // caller's collection do not affect this selection.
                ReadOnlyCollection<Document> newDocuments = value != null ? new List<Document>(value).AsReadOnly() : null;
                // The same documents in a different order count as unchanged, so nothing below
                // runs; a null old or new selection always counts as changed.
                if (this.documents == null || newDocuments == null || !this.IsSameSetOfDocuments(this.documents, newDocuments))
                {
                    // Call accept new name in case the edit box has focus and we are changing the document selection
                    this.AcceptNewName();
                    this.SetProperty(ref this.documents, newDocuments);
                    this.OnPropertyChanged("DocumentName");
                    this.OnPropertyChanged("HasDocuments");
                    this.OnPropertyChanged("NoDocuments");
                    this.OnPropertyChanged("IsExactlyOneDocument");
                    this.OnPropertyChanged("IsOneUnidentifiedDocument");
                    this.OnPropertyChanged("DocumentID");
                    this.OnPropertyChanged("CanRenameDocuments");
                    this.RenameDocumentCommand.RaiseCanExecuteChanged();
                    // This must follow SetProperty, since it reads the new documents field to work
                    // out the connection.
                    this.UpdateConnectionInformation();

                    // The edit box is reseeded from the new selection; with several documents it
                    // gets the "multiple selected" text.
                    this.NewDocumentName = this.IsNameBlank ? string.Empty : this.DocumentName;
                    this.IsNameValid();
                }
            }
        }

        /// <summary>
        /// Get or set the selected tab index
        /// </summary>
        public int SelectedTabIndex
        {
            get
            {
                return this.selectedTabIndex;
            }
            set
            {
                this.SetProperty(ref this.selectedTabIndex, value);
            }
        }

        /// <summary>
        /// Get or set if the edit box should have focus
        /// </summary>
        public bool PutFocusInEditBox
        {
            get
            {
                return this.putFocusInEditBox;
            }
            set
            {
                this.SetProperty(ref this.putFocusInEditBox, value);
            }
        }

        /// <summary>
        /// Gets the document ID for use by Microsoft UI Automation tools such as Snoop
        /// </summary>
        public string DocumentID
        {
            get
            {
                if (this.documents != null && this.documents.Count == 1)
                {
                    return "MetadataDocument_" + this.documents[0].ID;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// True if we can rename the document
        /// </summary>
        public bool CanRenameDocuments
        {
            get
            {
                return this.documents != null && this.documents.Count == 1 && (! string.IsNullOrEmpty(this.documents[0].DocumentClass) || (this.SharedInfo != null && this.SharedInfo.AllowEditingUnidentifiedDocuments));
            }
        }

        /// <summary>
        /// Get the RenameDocumentCommand
        /// </summary>
        public DelegateCommand RenameDocumentCommand { get; private set; }

        /// <summary>
        /// Get the AcceptNewNameCommand
        /// </summary>
        public DelegateCommand AcceptNewNameCommand { get; private set; }

        /// <summary>
        /// Get the DiscardNewNameCommand
        /// </summary>
        public DelegateCommand DiscardNewNameCommand { get; private set; }

        /// <summary>
        /// Get the ViewFieldsCommand
        /// </summary>
        public DelegateCommand<Action> ViewFieldsCommand { get; private set; }

        /// <summary>
        /// Get the DocumentLoadedCommand
        /// </summary>
        public DelegateCommand<Action> DocumentLoadedCommand { get; private set; }

        /// <summary>
        /// Get the ValidationErrorClickedCommand
        /// </summary>
        public DelegateCommand<DocumentError> ValidationErrorClickedCommand { get; private set; }

        /// <summary>
        /// Gets a value that signifies that this instance should never be destroyed.
        /// </summary>
        public bool KeepAlive
        {
            get { return true; }
        }

        /// <summary>
        /// Get the document name validation errors
        /// </summary>
        public List<IValidationError> DocumentNameErrors { get; private set; }

        /// <summary>
        /// Get if there are document name validation errors
        /// </summary>
        public bool DocumentNameHasErrors
        {
            get
            {
                return this.DocumentNameErrors.Count > 0;
            }
        }

        /// <summary>
        /// Called by the prism framework when we navigate to the document metadata view
        /// </summary>
        /// <param name="context"></param>
        public void OnNavigatedTo(NavigationContext context)
        {
        }

        /// <summary>
        /// Called by the prism framework to determine if we should navigate to the document metadata view
        /// </summary>
        /// <param name="context"></param>
        /// <returns>True</returns>
        public bool IsNavigationTarget(NavigationContext context)
        {
            return true;
        }

        /// <summary>
        /// Called by the prism framework when we navigate away from the document metadata view
        /// </summary>
        /// <param name="context"></param>
        public void OnNavigatedFrom(NavigationContext context)
        {
        }

        // RenameDocument event handler
        private void RenameDocument()
        {
            this.NewDocumentName = this.IsNameBlank ? string.Empty : this.DocumentName;
            // Put the focus in the box we need to set false then true so it can know there was a change
            this.PutFocusInEditBox = false;
            this.PutFocusInEditBox = true;
        }

        // On Enter or focus loss, apply pending name changes
        private void AcceptNewName()
        {
            this.PutFocusInEditBox = false;
            // A null or empty edit is dropped rather than applied; whitespace-only text still
            // passes and is trimmed by DocumentName.
            if (!string.IsNullOrEmpty(this.NewDocumentName))
            {
                this.DocumentName = this.NewDocumentName;
            }
        }

        //Check if the new document name is valid and returns the vales
        private bool IsNameValid()
        {
            string newDocumentName = this.NewDocumentName ?? string.Empty;
            bool isValid = true;
            List<IValidationError> errors = new List<IValidationError>();

            // Name validation
            var validationErrors = this.validationService.ValidateDocumentName(newDocumentName.Trim());
            if (validationErrors != null)
            {
                errors.AddRange(validationErrors);
            }

            // A new list is assigned each time instead of clearing the old one, so bindings get a
            // fresh instance with the notification.
            this.DocumentNameErrors = errors;
            this.OnPropertyChanged("DocumentNameErrors");
            this.OnPropertyChanged("DocumentNameHasErrors");

            if (errors.Count > 0)
            {
                isValid = false;
            }

            return isValid;
        }

        // Discard changes and put focus back to title bar.
        private void DiscardNewName()
        {
            this.NewDocumentName = this.IsNameBlank ? string.Empty : this.DocumentName;
            // Discard any text changes and put the focus back in the label
            this.PutFocusInEditBox = false;
        }

        private void GoToValidationErrorSource(DocumentError error)
        {
            // Switch to name field
            this.RenameDocument();
        }

        //Event handler for DocumentUpdated event
        private void HandleDocumentUpdated(DocumentUpdatedEventArgs e)
        {
            // Columns should only be updated for one document
            if (this.documents != null && this.documents.Count == 1 && object.ReferenceEquals(this.documents[0], e.Document))
            {
                // Update the name field
                if (e.Changes.HasFlag(DocumentChanges.Name))
                {
                    this.NewDocumentName = this.IsNameBlank ? string.Empty : this.DocumentName;
                    this.OnPropertyChanged("DocumentName");
                }

                if (e.Changes.HasFlag(DocumentChanges.DocPath))
                {
                    this.OnPropertyChanged("StoragePath");
                }
            }

            // Check if document is in selection by comparing IDs
            if (this.documents != null && e.Changes.HasFlag(DocumentChanges.Save))
            {
                if (this.documents.Select(doc => doc.ID).Contains(e.Document.ID))
                {
                    // Need to update the document selection if the document gets saved since the instance may have changed
                    var newDocuments = new List<Document>(this.Documents);
                    newDocuments.RemoveAll(doc => doc.ID == e.Document.ID);
                    newDocuments.Add(e.Document);
                    // The saved instance replaces the old one, so the reference comparison in
                    // Documents sees a new set and refreshes everything.
                    this.Documents = newDocuments;
                }
            }
        }

        //Event handler for SelectionChanged event
        private void SelectionService_DocumentSelectionChanged(object sender, DocumentSelectionEventArgs e)
        {
            this.Documents = e.SelectedDocuments;
        }

        // Compares to document lists for (reference-based) equality
        private bool IsSameSetOfDocuments(IList<Document> documents1, IList<Document> documents2)
        {
            try
            {
                // Quick way to determine if we have the same documents: compare instance references
                if (object.ReferenceEquals(documents1, documents2))
                {
                    return true;
                }
                else if (documents1 == null || documents2 == null)
                {
                    return false;
                }
                else if (documents1.Count != documents2.Count)
                {
                    return false;
                }
                else
                {
                    // Document list order can change randomly so this is the best way to
                    // compare both document lists
                    var documents2List = new List<Document>(documents2);
                    for (int i = 0; i < documents1.Count; i++)
                    {
                        int idxToRemove = -1;
                        for (int j = 0; j < documents2List.Count; j++)
                        {
                            if (object.ReferenceEquals(documents1[i], documents2List[j]))
                            {
                                idxToRemove = j;
                                break;
                            }
                        }

                        if (idxToRemove != -1)
                        {
                            documents2List.RemoveAt(idxToRemove);
                        }
                        else
                        {
                            return false;
                        }
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                // On any exception the lists are treated as different, which makes the Documents
                // setter refresh.
                ex.HandleApplicationException();
            }

            return false;
        }
        /// <summary>
        /// Get delay timer object before loading
        /// </summary>
        public DispatcherTimer LoadDelayTimer
        {
            get
            {
                if (this.loadDelayTimer == null)
                {
                    this.loadDelayTimer = new DispatcherTimer();
                    // Quick changes of selection restart this 200 ms wait, so only the last
                    // selection triggers a connection lookup.
                    this.loadDelayTimer.Interval = new TimeSpan(0, 0, 0, 0, 200); // Wait 200ms before loading & caching
                    this.loadDelayTimer.Tick += this.LoadDelayTimer_Tick;
                }

                return this.loadDelayTimer;
            }
        }

        /// <summary>
        /// Get the SharedInfo for the selected document
        /// </summary>
        public SharedMetadataConnectionInfo SharedInfo { get; private set; }
        private void UpdateConnectionInformation()
        {
            // Clearing Tag first means a lookup already in flight sees a different Tag when it
            // resumes and discards its result.
            this.LoadDelayTimer.Tag = null;
            if (this.LoadDelayTimer.IsEnabled)
            {
                this.LoadDelayTimer.Stop();
            }

            this.SharedInfo.Documents = this.documents;
            this.SharedInfo.ConnectionID = null;
            // Loading is set on every call; the status setter republishes even when it was already
            // Loading.
            this.SharedInfo.ConnectionIDStatus = ConnectionIDStatus.Loading;

            if (this.documents != null && this.documents.Any())
            {
                bool multipleDocClasses;
                string docClass = this.SharedInfo.GetCommonDocumentClass(this.documents, out multipleDocClasses);
                // An empty class comes either from a mixed selection or from documents with no
                // class; null and empty are both handled here.
                if (string.IsNullOrEmpty(docClass))
                {
                    if (multipleDocClasses)
                    {
                        // Blank doc class is just one of the multiple doc classes, so show 'multiple connection dest.' message instead of blank
                        this.SharedInfo.ConnectionIDStatus = ConnectionIDStatus.MultipleConnections;
                    }
                    else
                    {
                        this.SharedInfo.ConnectionIDStatus = ConnectionIDStatus.NoConnections;
                    }
                }
                else
                {
                    this.LoadDelayTimer.Tag = docClass;
                    this.LoadDelayTimer.Start();
                }
            }
            else
            {
                this.SharedInfo.ConnectionIDStatus = ConnectionIDStatus.NoConnections;
            }
        }

        private async void LoadDelayTimer_Tick(object sender, EventArgs e)
        {
            // The timer is single-shot: it is stopped before the slow lookup so it does not tick
            // again during it.
            this.LoadDelayTimer.Stop();
            string docClass = (string)this.LoadDelayTimer.Tag;
            // GetConnectionIDAsync runs on a pool thread, keeping the configuration reads and
            // connection setup off the UI thread.
            string connID = await Task.Run(() => this.SharedInfo.GetConnectionIDAsync(docClass));
            // A stale result is dropped if the selection changed during the lookup and Tag now
            // holds another class or null.
            if (docClass == (string)this.LoadDelayTimer.Tag)
            {
                if (string.IsNullOrEmpty(connID))
                {
                    this.SharedInfo.ConnectionID = null;
                    this.SharedInfo.ConnectionIDStatus = ConnectionIDStatus.ConnectionNotFound;
                }
                else
                {
                    this.SharedInfo.ConnectionID = connID;
                    this.SharedInfo.ConnectionIDStatus = ConnectionIDStatus.SingleConnection;
                }
            }
        }

        private void OnLoad(OpenApplicationConfigurationEventArgs obj)
        {
            // Clear the selected documents list when closing config
            this.Documents = new List<Document>();
        }

        private void HandleProcessingConfigurationsUpdatedEvent(object data)
        {
            bool unidentifedDocEditingEnabled = false;
            IEnumerable<Configuration.ConfigurationData> configuration = this.appService.GetCurrentProcessingConfiguration();
            
            // Editing unidentified documents is allowed only when exactly one processing
            // configuration is active and it is a session configuration with configured settings;
            // otherwise it is turned off.
            if (configuration.Count() == 1)
            {
                if (configuration.First() is Configuration.SessionConfiguration sessionConfiguration)
                {
                    if (( sessionConfiguration.UnidentifedDocumentSettings != null) && 
                        (sessionConfiguration.UnidentifedDocumentSettings.IsConfigured))
                    {
                        unidentifedDocEditingEnabled = true; 
                    }
                }
            }

            this.SharedInfo.AllowEditingUnidentifiedDocuments = unidentifedDocEditingEnabled;
            this.OnPropertyChanged("CanRenameDocuments");
            // The rename-related properties and command state depend on this flag, so they are
            // refreshed after it changes.
            this.OnPropertyChanged("IsOneUnidentifiedDocument")                ;
            this.RenameDocumentCommand.RaiseCanExecuteChanged();

        }

    }
}
