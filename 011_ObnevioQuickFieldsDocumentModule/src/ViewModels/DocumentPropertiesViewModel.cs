/*
 * Builds the view model for the storage-location panel of the documents held in SharedInfo. It
 * exposes their common storage path for editing and shows a tree of repository, folder and
 * document nodes built from each document's path. The tree is rebuilt as a task bound through
 * FolderPaths, and a flattened copy backs the selection-driven commands and the drag-and-drop
 * indices. Renames and moves in the tree are written back to the Document objects and announced
 * through DocumentUpdatedEvent, which this class also handles. suspendFolderTreeConstruction
 * suppresses rebuilds during batch writes. emptyFolders keeps document-less folders alive across
 * rebuilds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Obnevio.QuickFields.Commands;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Enums;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.Utilities;
using Obnevio.QuickFields.ViewModels;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Obnevio.QuickFields.DocumentModule.ViewModels
{
    /// <summary>
    /// Drag-and-drop is handled through the explicit IDroppable members, which map a drop index
    /// onto flattenedTree.
    /// </summary>
    public class DocumentPropertiesViewModel : BindableBase, IDroppable
    {
        #region Fields
        private readonly IEventAggregator eventAggregator;
        private readonly IDocumentValidationService validationService;
        private readonly IBriviZoManager connectionManager;
        /// <summary>
        /// Never mutated in place: every rebuild replaces it with a new task so the view rebinds to
        /// the new tree.
        /// </summary>
        private BindableTask<ObservableCollection<FolderViewModel>> folderPaths;
        /// <summary>
        /// Keyed by repository node name; each value holds the GetFullPath strings of Folder nodes
        /// that had no direct Document child. It is captured before a rebuild, replayed after the
        /// documents are placed, and cleared whenever the connection status changes.
        /// </summary>
        private Dictionary<string, List<string>> emptyFolders = new Dictionary<string, List<string>>();
        private bool isEditingStoragePath = false;
        /// <summary>
        /// Set to true to ask the view to focus the path edit box; accepting or discarding an edit
        /// resets it.
        /// </summary>
        private bool putFocusInEditStoragePathBox = false;
        private string newStoragePath;
        /// <summary>
        /// Depth-first preorder list of every node in the current tree. It is null until the first
        /// construction finishes, and CanDrop and Drop read it as flattenedTree[dropIndex - 1].
        /// </summary>
        private List<FolderViewModel> flattenedTree;
        /// <summary>
        /// True while this class writes paths to several documents itself, so HandleDocumentUpdated
        /// does not start one rebuild per published event.
        /// </summary>
        private bool suspendFolderTreeConstruction = false;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Builds no tree here. FolderPaths stays null until a connection-status event or a path
        /// change triggers construction.
        /// </summary>
        public DocumentPropertiesViewModel(IBriviZoManager connectionManager, IConfigurationService configService,
            IEventAggregator eventAggregator, IDocumentValidationService validationService)
        {
            this.connectionManager = connectionManager;
            this.eventAggregator = eventAggregator;
            this.validationService = validationService;
            // This handler also receives the DocumentUpdatedEvents that this class publishes
            // itself.
            this.eventAggregator.GetEvent<DocumentUpdatedEvent>().Subscribe(HandleDocumentUpdated);
            this.eventAggregator.GetEvent<SharedMetadataConnectionInfo.ConnectionIDStatusChangedEvent>().Subscribe(OnConnnectionIDStatusChanged);
            this.eventAggregator.GetEvent<SharedMetadataConnectionInfo.PropertyChangedEvent>().Subscribe(OnSharedInfoPropertyChanged);

            // Enabled only while CanAllDocumentsPathsBeChanged holds. It is re-queried when
            // IsEditingStoragePath changes or when shared info reports a change.
            this.ChangeStoragePathCommand = new DelegateCommand(this.ChangeStoragePath, () => this.CanAllDocumentsPathsBeChanged);
            // Its CanExecute, IsNewStoragePathValid, also refreshes DocumentPathErrors each time
            // it is queried.
            this.AcceptNewStoragePathCommand = new DelegateCommand(this.AcceptNewStoragePath, this.IsNewStoragePathValid);
            this.DiscardNewStoragePathCommand = new DelegateCommand(this.DiscardNewStoragePath);
            // These three commands forward to the selected node's own commands. They are
            // re-queried whenever a node reports a Selection change.
            this.RenameSelectedFolderCommand = new DelegateCommand(this.RenameSelectedFolder, this.CanRenameSelectedFolder);
            this.DeleteSelectedFolderCommand = new DelegateCommand(this.DeleteSelectedFolder, this.CanDeleteSelectedFolder);
            this.CreateSubFolderInSelectedFolderCommand =
                new DelegateCommand(this.CreateSubFolderInSelectedFolder, this.CanCreateSubFolderInSelectedFolderCommand);

            this.DocumentPathErrors = new List<IValidationError>();

            // Registers the StorageLocation context with F2 for rename, Ctrl+N for a new subfolder
            // and Delete for delete.
            GestureService.Instance.RegisterContext("StorageLocation", Resources.Category_StorageLocation);
            GestureService.Instance.RegisterCommand("RenameFolder", "StorageLocation", Resources.Properties_RenameFolder, Key.F2, ModifierKeys.None);
            GestureService.Instance.RegisterCommand("CreateSubFolder", "StorageLocation", Resources.Properties_CreateSubFolder, Key.N, ModifierKeys.Control);
            GestureService.Instance.RegisterCommand("DeleteFolder", "StorageLocation", Resources.Properties_DeleteFolder, Key.Delete, ModifierKeys.None);
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Assigned from outside. Every document-dependent member reads through it and treats null
        /// as having no documents.
        /// </summary>
        public SharedMetadataConnectionInfo SharedInfo { get; set; }

        public ReadOnlyCollection<Document> Documents
        {
            get
            {
                if (this.SharedInfo == null)
                {
                    return null;
                }

                return this.SharedInfo.Documents;
            }
        }

        public string StoragePath
        {
            get
            {
                // Returns the common path when all documents agree, the localized multiple-paths
                // text when they differ, and empty when there are none. The comparison is an exact
                // ordinal string match. For example, "A\B" and "A\B" give "A\B", while "A\B" and
                // "a\B" give the multiple-paths text.
                if (this.Documents != null && this.Documents.Count > 0)
                {
                    string path = this.Documents[0].Path;
                    foreach (Document doc in this.Documents)
                    {
                        if (doc.Path != path)
                        {
                            return Resources.Properties_MultiplePaths;
                        }
                    }

                    return path;
                }

                return string.Empty;
            }

            set
            {
                // Every document gets the value and its own Path event. Suspension makes
                // HandleDocumentUpdated skip those events, so the tree is rebuilt once afterwards.
                // When Documents is null, nothing is written and no notification is raised.
                if (this.Documents != null)
                {
                    this.suspendFolderTreeConstruction = true;
                    foreach (Document document in this.Documents)
                    {
                        document.Path = value;
                        this.eventAggregator.GetEvent<DocumentUpdatedEvent>().Publish(new DocumentUpdatedEventArgs(document, DocumentChanges.Path, this, true));
                    }

                    this.suspendFolderTreeConstruction = false;
                    this.RefreshFolderTree();

                    this.OnPropertyChanged(() => this.StoragePath);
                }
            }
        }

        public string NewStoragePath
        {
            get
            {
                return this.newStoragePath;
            }

            set
            {
                this.SetProperty(ref this.newStoragePath, value);
                // Re-queries the accept command so validation reruns as the user types.
                this.AcceptNewStoragePathCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsExactlyOneDocument
        {
            get
            {
                return this.Documents != null && this.Documents.Count == 1;
            }
        }

        public bool CanAllDocumentsPathsBeChanged
        {
            get
            {
                // True only when there is at least one document and either every document has a
                // non-empty DocumentClass or shared info allows editing unidentified documents.
                // Because && binds tighter than ||, the SharedInfo null check guards only the
                // second alternative.
                if (this.Documents != null && this.Documents.Count > 0)
                {
                    return this.Documents.All(document => !string.IsNullOrEmpty(document.DocumentClass)) ||
                        this.SharedInfo != null && this.SharedInfo.AllowEditingUnidentifiedDocuments;
                }

                return false;
            }
        }

        public bool IsEditingStoragePath
        {
            get
            {
                return this.isEditingStoragePath;
            }

            set
            {
                this.SetProperty(ref this.isEditingStoragePath, value);
                // Both commands depend on this flag. Validation reads NewStoragePath only while
                // editing, and ChangeStoragePath is re-queried with it.
                this.AcceptNewStoragePathCommand.RaiseCanExecuteChanged();
                this.ChangeStoragePathCommand.RaiseCanExecuteChanged();
            }
        }

        public bool PutFocusInEditStoragePathBox
        {
            get
            {
                return this.putFocusInEditStoragePathBox;
            }

            set
            {
                this.SetProperty(ref this.putFocusInEditStoragePathBox, value);
            }
        }

        /// <summary>
        /// IsNewStoragePathValid replaces this list with a new one; DocumentPathHasErrors is
        /// derived from its count.
        /// </summary>
        public List<IValidationError> DocumentPathErrors { get; private set; }

        public bool DocumentPathHasErrors
        {
            get
            {
                return this.DocumentPathErrors.Count > 0;
            }
        }
        #region Commands

        public DelegateCommand ChangeStoragePathCommand { get; private set; }

        public DelegateCommand AcceptNewStoragePathCommand { get; private set; }

        public DelegateCommand DiscardNewStoragePathCommand { get; private set; }

        public DelegateCommand RenameSelectedFolderCommand { get; private set; }

        public DelegateCommand DeleteSelectedFolderCommand { get; private set; }

        public DelegateCommand CreateSubFolderInSelectedFolderCommand { get; private set; }

        #endregion Commands

        public BindableTask<ObservableCollection<FolderViewModel>> FolderPaths
        {
            get
            {
                return this.folderPaths;
            }

            private set
            {
                // Raises PropertyChanged so the view switches to the new construction task.
                this.SetProperty(ref this.folderPaths, value);
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// For each document in turn, resolves a connection ID from its DocumentClass and uses that
        /// connection's Repository name as the top-level node. Documents without connection info go
        /// under one UnidentifiedDocuments node, read-only unless editing unidentified documents is
        /// allowed. The path parts, followed by the document name, are then walked down the tree.
        /// For example, Name "Report" with Path "A\B" in repository "R" gives R &gt; A &gt; B &gt;
        /// Report.
        /// </summary>
        private async Task<ObservableCollection<FolderViewModel>> ConstructFolderPathsAsync(ReadOnlyCollection<Document> documents)
        {
            ObservableCollectionEx<FolderViewModel> viewModels = new ObservableCollectionEx<FolderViewModel>();
            try
            {
                if (documents != null && documents.Any())
                {
                    foreach (Document document in documents)
                    {
                        // Awaited one document at a time, so the connection lookups run
                        // sequentially.
                        string connectionID = await this.SharedInfo.GetConnectionIDAsync(document.DocumentClass);
                        ConnectionInfo conn = this.connectionManager.GetConnectionInfo(connectionID);
                        string repoName = conn?.Repository ?? Resources.Properties_NoRepository;

                        Queue<string> folders = new Queue<string>(document.Path.GetPathParts());
                        folders.Enqueue(document.Name);
                        // Repository nodes are matched by name only, so documents whose
                        // connections report the same Repository share one node.
                        FolderViewModel repoVM = viewModels.FirstOrDefault(r => r.Name == repoName);
                        if (repoVM == null)
                        {
                            if (conn != null)
                            {
                                repoVM = new FolderViewModel(
                                        name: repoName,
                                        type: FolderViewModel.FolderType.Repository,
                                        parent: null,
                                        onNotifyCallback: this.OnFolderUpdated,
                                        validationService: this.validationService,
                                        isReadOnly: false,
                                        documentID: null);
                            }
                            else
                            {
                                repoVM = new FolderViewModel(
                                        name: repoName,
                                        type: FolderViewModel.FolderType.UnidentifiedDocuments,
                                        parent: null,
                                        onNotifyCallback: this.OnFolderUpdated,
                                        validationService: this.validationService,
                                        isReadOnly: this.SharedInfo == null || !this.SharedInfo.AllowEditingUnidentifiedDocuments,
                                        documentID: null);
                            }

                            viewModels.Add(repoVM);
                        }

                        // Top-level nodes are re-sorted after each document, ordered by FolderType
                        // value and then by name.
                        viewModels.Sort(this.SortByTypeAndName);
                        this.CreateFoldersRecursively(repoVM, folders, document.ID);
                    }

                    // Replayed after all documents are placed, so folders that documents already
                    // created are reused by the find-or-create walk. Repositories no longer in the
                    // tree are skipped. Paths are split on backslashes with empty parts dropped,
                    // and documentID is null, so every part becomes a Folder.
                    foreach (string repoName in this.emptyFolders.Keys)
                    {
                        if (this.emptyFolders[repoName].Count > 0)
                        {
                            FolderViewModel repoVM = viewModels.FirstOrDefault(vm => vm.Name == repoName);
                            if (repoVM != null)
                            {
                                foreach (string path in this.emptyFolders[repoName])
                                {
                                    Queue<string> folders = new Queue<string>(path.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries));
                                    this.CreateFoldersRecursively(repoVM, folders, null);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // After the exception is handled, construction falls through, and whatever nodes
                // were built are still flattened and returned.
                ex.HandleApplicationException();
            }

            // Assigned only when construction finishes, on whatever thread runs the task. Until
            // then, the previous list, or null, stays in place for the commands and drag-and-drop.
            this.flattenedTree = new List<FolderViewModel>();
            foreach (FolderViewModel folder in viewModels)
            {
                this.FlattenTreeNode(folder, this.flattenedTree);
            }

            return viewModels;
        }

        /// <summary>
        /// Recursive helper for ConstructFolderPaths()
        /// </summary>
        private void CreateFoldersRecursively(FolderViewModel parent, Queue<string> remainingParts, string documentID)
        {
            // Consumes remainingParts from the front, one tree level per call. With documentID
            // set, the last part becomes a Document node; without it, every part becomes a Folder.
            // New nodes inherit IsReadOnly from their parent.
            if (remainingParts.Count == 0)
            {
                return;
            }

            // Find or create child node matching the first remaining path part
            string folderName = remainingParts.Dequeue();
            // Only Folder children match. Because of that, a second document with the same name in
            // the same folder gets its own Document node rather than reusing the first.
            FolderViewModel child = parent.Subfolders.FirstOrDefault(subfolder => subfolder.Name == folderName &&
                    subfolder.Type == FolderViewModel.FolderType.Folder);

            if (child == null)
            {
                // If no child matched the first remaining path part, create a child
                if (remainingParts.Count == 0 && documentID != null)
                {
                    // The only remaining path part is the name of the document
                    child = new FolderViewModel(
                            name: folderName,
                            type: FolderViewModel.FolderType.Document,
                            parent: parent,
                            onNotifyCallback: this.OnFolderUpdated,
                            validationService: this.validationService,
                            isReadOnly: parent.IsReadOnly,
                            documentID: documentID);
                }
                else
                {
                    // There are more remaining path parts, so this child is a folder
                    child = new FolderViewModel(
                            name: folderName,
                            type: FolderViewModel.FolderType.Folder,
                            parent: parent,
                            onNotifyCallback: this.OnFolderUpdated,
                            validationService: this.validationService,
                            isReadOnly: parent.IsReadOnly,
                            documentID: null);
                }

                // The new child is inserted and then the siblings are re-sorted, so Subfolders
                // stays ordered by type and name.
                parent.Subfolders.Add(child);
                parent.Subfolders.Sort(this.SortByTypeAndName);
            }

            if (remainingParts.Count > 0)
            {
                // Solve the rest of the path recursively.
                this.CreateFoldersRecursively(child, remainingParts, documentID);
            }
        }

        /// <summary>
        /// Every node is created with this method as its notify callback, and the code dispatches
        /// on the kind of change. BeginRename ends any storage-path edit, so only one editor is
        /// open at a time. Renaming a Folder rewrites the paths of every document beneath it, and
        /// renaming a Document updates that document's Name and publishes the change.
        /// </summary>
        private void OnFolderUpdated(FolderViewModel folderThatChanged, FolderViewModel.FolderChange change, object data)
        {
            if (change == FolderViewModel.FolderChange.BeginRename)
            {
                if (this.IsEditingStoragePath)
                {
                    this.DiscardNewStoragePath();
                }
            }
            else if (change == FolderViewModel.FolderChange.Renamed)
            {
                if (folderThatChanged.Type == FolderViewModel.FolderType.Folder)
                {
                    this.UpdateDocumentPaths(folderThatChanged);
                }
                else if (folderThatChanged.Type == FolderViewModel.FolderType.Document)
                {
                    // Matches the node to its document by ID. If no document matches, nothing is
                    // written.
                    Document document = this.Documents.FirstOrDefault(doc => doc.ID == folderThatChanged.DocumentID);
                    if (document != null)
                    {
                        document.Name = folderThatChanged.Name;
                        this.eventAggregator.GetEvent<DocumentUpdatedEvent>().Publish(new DocumentUpdatedEventArgs(document, DocumentChanges.Name, this, true));
                    }
                }
            }
            else if (change == FolderViewModel.FolderChange.SubfolderCreated)
            {
                // The tree shape changed, so the flattened list is rebuilt to keep the drop
                // indices aligned with the visible nodes.
                this.RefreshFlattenedTree();
            }
            else if (change == FolderViewModel.FolderChange.SubfolderDeleted)
            {
                this.RefreshFlattenedTree();
                // For this change, data carries the deleted node. Its path and its descendants'
                // paths are dropped from emptyFolders so a later rebuild does not restore them,
                // and focus moves to its parent.
                FolderViewModel folder = (FolderViewModel)data;
                this.RemovePathsFromEmptyFoldersCollection(folder);
                folder.Parent.PutFocusInEditBox = true;
            }
            else if (change == FolderViewModel.FolderChange.Selection)
            {
                // Re-queries the forwarded commands, which act on whichever node is now selected.
                this.RenameSelectedFolderCommand.RaiseCanExecuteChanged();
                this.DeleteSelectedFolderCommand.RaiseCanExecuteChanged();
                this.CreateSubFolderInSelectedFolderCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Orders nodes by their FolderType enum value, then by name using culture-aware
        /// string.CompareTo. The same instance compares equal, and null sorts after any node. For
        /// example, two Folder nodes "b" and "a" give a positive result, so "a" comes first.
        /// </summary>
        private int SortByTypeAndName(FolderViewModel first, FolderViewModel second)
        {
            if (first == second)
            {
                return 0;
            }

            if (first == null)
            {
                return 1;
            }

            if (second == null)
            {
                return -1;
            }

            if (first.Type == second.Type)
            {
                // sort by name
                return first.Name.CompareTo(second.Name);
            }

            // sort by type
            return first.Type.CompareTo(second.Type);
        }

        private void HandleDocumentUpdated(DocumentUpdatedEventArgs e)
        {
            try
            {
                // A path change rebuilds the whole tree, except while this class is writing paths
                // itself. A name change instead renames, in place, the Document node whose
                // DocumentID matches, which needs a successfully completed tree. A rename that
                // this class publishes comes back here and sets the node to the name it already
                // has.
                if (this.Documents != null && e.Changes.HasFlag(DocumentChanges.Path))
                {
                    // if StoragePath changes a lot of times, we are not going to rebuild the tree every time, we decided to do the rebuild after finish setting the StoragePath
                    if (!this.suspendFolderTreeConstruction)
                    {
                        this.RefreshFolderTree();
                    }
                }
                else if (this.Documents != null && this.FolderPaths != null && this.FolderPaths.IsSuccessfullyCompleted && e.Changes.HasFlag(DocumentChanges.Name))
                {
                    // rename folder name when document gets renamed
                    Stack<FolderViewModel> foldersToCheck = new Stack<FolderViewModel>();
                    // Uses an explicit stack rather than recursion to visit every node; the
                    // visiting order does not matter here.
                    foreach (FolderViewModel folder in this.FolderPaths.Result)
                    {
                        foldersToCheck.Push(folder);
                    }

                    while (foldersToCheck.Count > 0)
                    {
                        FolderViewModel folder = foldersToCheck.Pop();

                        if (folder.Type == FolderViewModel.FolderType.Document && folder.DocumentID == e.Document.ID)
                        {
                            folder.Name = e.Document.Name;
                        }

                        foreach (FolderViewModel subfolder in folder.Subfolders)
                        {
                            foldersToCheck.Push(subfolder);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        private void ChangeStoragePath()
        {
            // Cancels any node rename in progress before the path editor opens.
            if (this.flattenedTree != null && this.flattenedTree.Count > 0)
            {
                foreach (FolderViewModel folder in this.flattenedTree)
                {
                    if (folder.IsEditing)
                    {
                        folder.DiscardNewNameCommand.Execute();
                    }
                }
            }

            // The editor starts empty when the documents have different paths, so the
            // multiple-paths text is never offered as a path.
            this.NewStoragePath = this.StoragePath != Resources.Properties_MultiplePaths ? this.StoragePath : string.Empty;
            this.IsEditingStoragePath = true;
            this.PutFocusInEditStoragePathBox = true;
        }

        private void AcceptNewStoragePath()
        {
            // The edit flags are cleared before the path is assigned. The StoragePath setter then
            // writes the path to every document and rebuilds the tree.
            this.IsEditingStoragePath = false;
            this.PutFocusInEditStoragePathBox = false;
            this.StoragePath = this.NewStoragePath;
        }

        private bool IsNewStoragePathValid()
        {
            // Validates NewStoragePath while editing and the current StoragePath otherwise. When
            // paths cannot be changed, it returns true and leaves DocumentPathErrors untouched.
            string path = this.IsEditingStoragePath ? this.NewStoragePath : this.StoragePath;
            List<IValidationError> messages = new List<IValidationError>();

            if (this.CanAllDocumentsPathsBeChanged)
            {
                IEnumerable<IValidationError> validationErrors = this.validationService.ValidateDocumentPath(path);
                if (validationErrors != null && validationErrors.Any())
                {
                    messages.AddRange(validationErrors);
                }

                this.DocumentPathErrors = messages;

                this.OnPropertyChanged(() => this.DocumentPathErrors);
                this.OnPropertyChanged(() => this.DocumentPathHasErrors);
            }

            return messages.Count == 0;
        }

        private void DiscardNewStoragePath()
        {
            this.IsEditingStoragePath = false;
            this.PutFocusInEditStoragePathBox = false;
        }

        private bool CanRenameSelectedFolder()
        {
            // flattenedTree is null until the first tree construction finishes, and these checks
            // then report that no folder is selected.
            FolderViewModel selectedFolder = this.flattenedTree?.FirstOrDefault(node => node.IsSelected);

            // Only the first selected node in preorder is considered. Renaming is enabled only if
            // that node's own RenameCommand allows it.
            return selectedFolder != null && selectedFolder.RenameCommand.CanExecute();
        }

        private void RenameSelectedFolder()
        {
            FolderViewModel selectedFolder = this.flattenedTree?.FirstOrDefault(node => node.IsSelected);
            // CanExecute is checked again here, so invoking the command while the node's own
            // command is disabled does nothing.
            if (selectedFolder != null && selectedFolder.RenameCommand.CanExecute())
            {
                selectedFolder.RenameCommand.Execute();
            }
        }

        private bool CanDeleteSelectedFolder()
        {
            FolderViewModel selectedFolder = this.flattenedTree?.FirstOrDefault(node => node.IsSelected);

            return selectedFolder != null && selectedFolder.DeleteCommand.CanExecute();
        }

        private void DeleteSelectedFolder()
        {
            // Forwards to the first selected node's DeleteCommand. Its SubfolderDeleted
            // notification then reaches OnFolderUpdated.
            FolderViewModel selectedFolder = this.flattenedTree?.FirstOrDefault(node => node.IsSelected);
            if (selectedFolder != null && selectedFolder.DeleteCommand.CanExecute())
            {
                selectedFolder.DeleteCommand.Execute();
            }
        }

        private bool CanCreateSubFolderInSelectedFolderCommand()
        {
            FolderViewModel selectedFolder = this.flattenedTree?.FirstOrDefault(node => node.IsSelected);

            return selectedFolder != null && selectedFolder.CreateSubFolderCommand.CanExecute();
        }

        private void CreateSubFolderInSelectedFolder()
        {
            // Forwards to the first selected node's CreateSubFolderCommand. Its SubfolderCreated
            // notification makes the flattened tree refresh.
            FolderViewModel selectedFolder = this.flattenedTree?.FirstOrDefault(node => node.IsSelected);
            if (selectedFolder != null && selectedFolder.CreateSubFolderCommand.CanExecute())
            {
                selectedFolder.CreateSubFolderCommand.Execute();
            }
        }

        private Task<ObservableCollection<FolderViewModel>> CreateFolderPathsTask()
        {
            // Returns an unstarted task, and Documents is read only when the task is started. It
            // blocks on ConstructFolderPathsAsync inside that task. Any exception that escapes is
            // shown to the user and handled, and the task result becomes null.
            return new Task<ObservableCollection<FolderViewModel>>(() =>
            {
                try
                {
                    return ConstructFolderPathsAsync(this.Documents).Result;
                }
                catch (Exception ex)
                {
                    new Exception(Resources.Error_FailedToGetFolderPaths, ex).DisplayUIException("StorageLocationsFailed", null, NotificationSeverity.Error);
                    ex.HandleMetadataException();
                }

                return null;
            });
        }

        private void OnConnnectionIDStatusChanged(SharedMetadataConnectionInfo.ConnectionIDStatusChangedEventData data)
        {
            // Loading binds a pending, unstarted task, so the view shows the tree as not ready.
            // The next status of any other kind starts that task if it has not started yet, so the
            // Loading-then-other sequence builds the tree once.
            if (data.NewStatus == ConnectionIDStatus.Loading)
            {
                Task<ObservableCollection<FolderViewModel>> foldersTask = this.CreateFolderPathsTask();

                this.FolderPaths = new BindableTask<ObservableCollection<FolderViewModel>>(foldersTask);
            }
            else if (this.FolderPaths != null && this.FolderPaths.Status == TaskStatus.Created)
            {
                this.FolderPaths.StartTask();
            }

            // The documents may have changed, so an open path edit is dropped and the remembered
            // empty folders are forgotten before the new tree is built.
            if (this.IsEditingStoragePath)
            {
                this.DiscardNewStoragePath();
            }

            this.emptyFolders.Clear();

            // Every document-dependent property and command is re-announced so the view re-reads
            // them for the new documents.
            this.OnPropertyChanged(() => this.StoragePath);
            this.OnPropertyChanged(() => this.IsExactlyOneDocument);
            this.OnPropertyChanged(() => this.IsEditingStoragePath);
            this.OnPropertyChanged("CanEditStoragePath");
            this.OnPropertyChanged(() => this.CanAllDocumentsPathsBeChanged);
            this.AcceptNewStoragePathCommand.RaiseCanExecuteChanged();
            this.ChangeStoragePathCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Any shared-info property change can affect AllowEditingUnidentifiedDocuments, so the
        /// edit permission is re-announced without checking propertyName.
        /// </summary>
        public void OnSharedInfoPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged("CanEditStoragePath");
            this.OnPropertyChanged(() => this.CanAllDocumentsPathsBeChanged);
            this.ChangeStoragePathCommand.RaiseCanExecuteChanged();
        }
        #endregion Methods

        #region IDroppable
        bool IDroppable.CanDrop(IDataObject data, int dropIndex)
        {
            // A drop index of -1 means no position; any other index N targets flattenedTree[N -
            // 1]. Index 0 is refused because it would place the folder at repository level.
            if (dropIndex != -1 && this.flattenedTree != null && data != null && data.GetDataPresent(typeof(IDraggable)))
            {
                // Assumes the IDraggable payload is a FolderViewModel.
                FolderViewModel draggedObject = (FolderViewModel)data.GetData(typeof(IDraggable));

                if (dropIndex == 0)
                {
                    // can't drop the folder to repository level, must be put it inside the repository
                    return false;
                }

                FolderViewModel dropTarget = this.flattenedTree[dropIndex - 1];
                // A folder can go only into a Folder, Repository or UnidentifiedDocuments node.
                if (dropTarget.Type == FolderViewModel.FolderType.Document)
                {
                    // can't drop in Document node. can only drop to Folder or Respoitory node
                    return false;
                }

                // can't drop in place on the same parent, can't drop in place
                if (draggedObject == dropTarget || draggedObject.Parent == dropTarget)
                {
                    return false;
                }

                // can't drag across repositories
                if (draggedObject.Repository != dropTarget.Repository)
                {
                    return false;
                }

                // can't drop in any of it's child folders
                for (FolderViewModel folder = dropTarget.Parent; folder != null; folder = folder.Parent)
                {
                    if (folder == draggedObject)
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        void IDroppable.Drop(IDataObject data, int dropIndex)
        {
            // Does not re-run CanDrop. It moves the node by removing it from its old parent,
            // adding it under the target and then setting Parent.
            if (this.flattenedTree != null && dropIndex > 0)
            {
                FolderViewModel draggedObject = (FolderViewModel)data.GetData(typeof(IDraggable));
                FolderViewModel dragTarget = this.flattenedTree[dropIndex - 1];
                draggedObject.Parent.Subfolders.Remove(draggedObject);
                dragTarget.Subfolders.Add(draggedObject);
                draggedObject.Parent = dragTarget;

                // Document paths under the moved node are written first. The rebuild then
                // snapshots empty folders from the current node objects, so moved empty folders
                // keep their new place.
                this.UpdateDocumentPaths(draggedObject);
                this.RefreshFolderTree();
            }
        }
        #endregion

        /// <summary>
        /// Update the underlying data store with the new path for all children of a given folder
        /// </summary>
        private void UpdateDocumentPaths(FolderViewModel folder)
        {
            // Suspension keeps each published Path event from starting a rebuild. No rebuild
            // happens here: Drop rebuilds afterwards, while a folder rename keeps the existing
            // nodes.
            this.suspendFolderTreeConstruction = true;

            this.UpdateDocumentPathsInternal(folder);

            this.suspendFolderTreeConstruction = false;

            // The common path may have changed, so StoragePath is re-announced.
            this.OnPropertyChanged(() => this.StoragePath);
        }

        /// <summary>
        /// Recursive helper for UpdateDocumentPaths()
        /// </summary>
        private void UpdateDocumentPathsInternal(FolderViewModel folder)
        {
            // Only Document nodes write anything. Each one copies the node's Path into the
            // document with the matching ID and publishes a Path change, and documents that no
            // longer exist are skipped.
            if (folder.Type == FolderViewModel.FolderType.Document)
            {
                Document document = this.Documents.FirstOrDefault(doc => doc.ID == folder.DocumentID);
                if (document != null)
                {
                    document.Path = folder.Path;
                    this.eventAggregator.GetEvent<DocumentUpdatedEvent>().Publish(new DocumentUpdatedEventArgs(document, DocumentChanges.Path, this, true));
                }
            }
            else
            {
                foreach (FolderViewModel child in folder.Subfolders)
                {
                    this.UpdateDocumentPathsInternal(child);
                }
            }
        }

        /// <summary>
        /// Update the list of paths whose folders must be shown, even if they have no documents
        /// Every time the folder tree gets updated because a document changed, read this list and make sure to add those folders too
        /// </summary>
        private void UpdateEmptyFoldersCollection()
        {
            // Rebuilt from flattenedTree in preorder. Each Repository or UnidentifiedDocuments
            // node starts a new list under its name, and the Folder nodes after it are filed
            // there. A folder counts as empty when it has no direct Document child, so in R > A >
            // B > doc, A is recorded and B is not. If the tree did not complete successfully, the
            // map is left empty.
            this.emptyFolders.Clear();
            if (this.FolderPaths != null && this.FolderPaths.IsSuccessfullyCompleted)
            {
                string repoName = null;
                foreach (FolderViewModel subfolder in this.flattenedTree)
                {
                    if (subfolder.Type == FolderViewModel.FolderType.Repository || subfolder.Type == FolderViewModel.FolderType.UnidentifiedDocuments)
                    {
                        repoName = subfolder.Name;
                        this.emptyFolders[repoName] = new List<string>();
                    }
                    else if (subfolder.Type == FolderViewModel.FolderType.Folder)
                    {
                        bool hasDocument = subfolder.Subfolders.Any(i => i.Type == FolderViewModel.FolderType.Document);
                        if (!hasDocument)
                        {
                            this.emptyFolders[repoName].Add(subfolder.GetFullPath());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Remove a folder from the list of empty folders
        /// Used when a folder gets deleted
        /// </summary>
        private void RemovePathsFromEmptyFoldersCollection(FolderViewModel folder)
        {
            // Removes the folder's own full path and then recurses into its subfolders. If the
            // repository has no entry, nothing is removed.
            string repoName = folder.Repository.Name;
            if (this.emptyFolders.ContainsKey(repoName))
            {
                this.emptyFolders[repoName].Remove(folder.GetFullPath());

                foreach (var i in folder.Subfolders)
                {
                    this.RemovePathsFromEmptyFoldersCollection(i);
                }
            }
        }

        private void RefreshFolderTree()
        {
            // Empty folders are captured from the current tree before it is replaced. Construction
            // then runs on the thread pool and the new task is bound at once, with Documents read
            // when it runs.
            this.UpdateEmptyFoldersCollection();
            Task<ObservableCollection<FolderViewModel>> newTask = Task.Run(() => this.ConstructFolderPathsAsync(this.Documents));
            this.FolderPaths = new BindableTask<ObservableCollection<FolderViewModel>>(newTask);
        }

        private void RefreshFlattenedTree()
        {
            // Does nothing unless the current tree completed successfully. Otherwise flattenedTree
            // keeps its previous contents.
            if (this.FolderPaths != null && this.FolderPaths.IsSuccessfullyCompleted)
            {
                this.flattenedTree = new List<FolderViewModel>();
                foreach (FolderViewModel folder in this.FolderPaths.Result)
                {
                    this.FlattenTreeNode(folder, this.flattenedTree);
                }
            }
        }

        private void FlattenTreeNode(FolderViewModel node, List<FolderViewModel> flattenedTree)
        {
            // Preorder, with each node before its subfolders in Subfolders order. For example, R >
            // A > B and R > C flatten to R, A, B, C, so a drop index of 2 targets A.
            flattenedTree.Add(node);
            foreach (FolderViewModel subfolder in node.Subfolders)
            {
                this.FlattenTreeNode(subfolder, flattenedTree);
            }
        }
    }
}
