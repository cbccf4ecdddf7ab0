/*
 * Models one node of a tree of repositories, folders, documents and an unidentified-documents
 * root, and drives inline renaming, subfolder creation and deletion. A node does not update the
 * surrounding model itself; it reports each event through the callback passed to its constructor,
 * which children inherit, with a FolderChange kind and a payload. Renaming runs in order: Rename
 * copies Name into NewName and enters edit mode, each edit is validated through the validation
 * service, and AcceptNewName or DiscardNewName leaves edit mode. Command availability depends on
 * Type, IsEditing, IsReadOnly and subfolder contents, so setters and the collection handler
 * re-raise CanExecuteChanged.
 */
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.ViewModels;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Obnevio.QuickFields.DocumentModule.ViewModels
{
    public class FolderViewModel : BindableBase, IDraggable
    {
        public enum FolderType
        {
            Repository,

            Document,

            Folder,

            UnidentifiedDocuments
        }
        
        /// <summary>
        /// Renamed carries the old name, SubfolderCreated the new child and SubfolderDeleted the
        /// removed child, sent with the former parent as node; BeginRename and Selection pass null.
        /// </summary>
        public enum FolderChange
        {
            BeginRename,

            Renamed,

            SubfolderCreated,

            SubfolderDeleted,

            Selection
        }

        private string name;

        private bool isExpanded = true;

        private bool isSelected;

        private bool isEditing;

        private string newName;

        private IEnumerable<IValidationError> nameValidationErrors;

        private bool putFocusInEditBox;

        private Action<FolderViewModel, FolderChange, object> onNotifyCallback;

        private IDocumentValidationService validationService;

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                string text = value;
                // Blank or whitespace input is stored as the resource text instead.
                if (string.IsNullOrWhiteSpace(text))
                {
                    text = Resources.Document_BlankName;
                }
                base.SetProperty<string>(ref this.name, text, "Name");
            }
        }

        /// <summary>
        /// Covers only the ancestors, never this node. Parent names are prepended up to, but
        /// excluding, the first Repository or UnidentifiedDocuments ancestor, then prefixed with a
        /// backslash. Repository &gt; A &gt; B &gt; this gives "\A\B"; a node directly under a
        /// root, or without a parent, gives "\".
        /// </summary>
        public string Path
        {
            get
            {
                string text = string.Empty;
                for (FolderViewModel parent = this.Parent; parent != null; parent = parent.Parent)
                {
                    if (parent.Type == FolderViewModel.FolderType.Repository || parent.Type == FolderViewModel.FolderType.UnidentifiedDocuments)
                    {
                        break;
                    }
                    if (string.IsNullOrEmpty(text))
                    {
                        text = parent.Name;
                    }
                    else
                    {
                        text = parent.Name + "\\" + text;
                    }
                }
                return "\\" + text;
            }
        }

        public ObservableCollectionEx<FolderViewModel> Subfolders { get; private set; }

        public FolderViewModel.FolderType Type { get; private set; }

        public FolderViewModel Parent { get; set; }

        /// <summary>
        /// Returns this node if it is itself a root; a chain with no Repository or
        /// UnidentifiedDocuments node reaches a null Parent and throws.
        /// </summary>
        public FolderViewModel Repository
        {
            get
            {
                FolderViewModel result = this;
                while (result.Type != FolderViewModel.FolderType.Repository && result.Type != FolderViewModel.FolderType.UnidentifiedDocuments)
                {
                    result = result.Parent;
                }
                return result;
            }
        }

        public string DocumentID { get; private set; }

        public bool IsExpanded
        {
            get
            {
                return this.isExpanded;
            }
            set
            {
                base.SetProperty<bool>(ref this.isExpanded, value, "IsExpanded");
            }
        }

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                base.SetProperty<bool>(ref this.isSelected, value, "IsSelected");
                // Runs on every assignment, even one that leaves the value unchanged;
                // onNotifyCallback must be non-null.
                this.onNotifyCallback(this, FolderViewModel.FolderChange.Selection, null);
            }
        }

        public bool IsEditing
        {
            get
            {
                return this.isEditing;
            }
            set
            {
                base.SetProperty<bool>(ref this.isEditing, value, "IsEditing");
                // All three rename commands test IsEditing in their predicates, so bound controls
                // must be told when it changes.
                this.RenameCommand.RaiseCanExecuteChanged();
                this.AcceptNewNameCommand.RaiseCanExecuteChanged();
                this.DiscardNewNameCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsReadOnly { get; private set; }

        public string NewName
        {
            get
            {
                return this.newName;
            }
            set
            {
                base.SetProperty<string>(ref this.newName, value, "NewName");
                // Validating on each edit keeps NameValidationErrors current for AcceptNewName.
                this.ValidateNewName();
            }
        }

        public IEnumerable<IValidationError> NameValidationErrors
        {
            get
            {
                return this.nameValidationErrors;
            }
            set
            {
                base.SetProperty<IEnumerable<IValidationError>>(ref this.nameValidationErrors, value, "NameValidationErrors");
            }
        }

        public bool PutFocusInEditBox
        {
            get
            {
                return this.putFocusInEditBox;
            }
            set
            {
                base.SetProperty<bool>(ref this.putFocusInEditBox, value, "PutFocusInEditBox");
            }
        }

        public bool CanRename
        {
            get
            {
                return this.Type == FolderViewModel.FolderType.Folder || this.Type == FolderViewModel.FolderType.Document;
            }
        }

        public bool CanCreateSubFolder
        {
            get
            {
                return this.Type != FolderViewModel.FolderType.Document;
            }
        }

        public bool AllowDelete
        {
            get
            {
                return this.Type == FolderViewModel.FolderType.Folder;
            }
        }

        public string RenameCommandText
        {
            get
            {
                if (this.Type != FolderViewModel.FolderType.Folder)
                {
                    return Resources.Properties_RenameDocument;
                }
                return Resources.Properties_RenameFolder;
            }
        }

        public DelegateCommand RenameCommand { get; private set; }

        public DelegateCommand AcceptNewNameCommand { get; private set; }

        public DelegateCommand DiscardNewNameCommand { get; private set; }

        public DelegateCommand CreateSubFolderCommand { get; private set; }

        public DelegateCommand DeleteCommand { get; private set; }

        public FolderViewModel(string name, FolderViewModel.FolderType type, FolderViewModel parent, Action<FolderViewModel, FolderChange, object> onNotifyCallback, IDocumentValidationService validationService, bool isReadOnly = false, string documentID = null)
        {
            this.validationService = validationService;
            this.Name = name;
            this.Type = type;
            this.Parent = parent;
            this.onNotifyCallback = onNotifyCallback;
            this.IsReadOnly = isReadOnly;
            this.DocumentID = documentID;
            this.Subfolders = new ObservableCollectionEx<FolderViewModel>();
            this.Subfolders.CollectionChanged += new NotifyCollectionChangedEventHandler(this.Subfolders_CollectionChanged);
            // Discarding needs only edit mode, so a read-only node put into editing through
            // CreateSubFolder, which calls Rename directly, can still leave it even though
            // accepting is disabled.
            this.RenameCommand = new DelegateCommand(new Action(this.Rename), () => this.CanRename && !this.IsEditing && !this.IsReadOnly);
            this.AcceptNewNameCommand = new DelegateCommand(new Action(this.AcceptNewName), () => this.IsEditing && !this.IsReadOnly);
            this.DiscardNewNameCommand = new DelegateCommand(new Action(this.DiscardNewName), () => this.IsEditing);
            this.CreateSubFolderCommand = new DelegateCommand(new Action(this.CreateSubFolder), () => this.CanCreateSubFolder && !this.IsReadOnly);
            this.DeleteCommand = new DelegateCommand(new Action(this.Delete), new Func<bool>(this.CanDelete));
        }

        /// <summary>
        /// Only Folder nodes get a full path; other types return an empty string. Path "\A" and
        /// Name "B" give "\A\B".
        /// </summary>
        public string GetFullPath()
        {
            string text = string.Empty;
            if (this.Type == FolderViewModel.FolderType.Folder)
            {
                // Path always starts with "\", so a trailing separator is trimmed before the name
                // is appended; a folder directly under a root gives "\" + name.
                text = ((!string.IsNullOrEmpty(this.Path)) ? (this.Path.TrimEnd('\\') + "\\" + this.Name) : this.Name);
            }
            return text;
        }

        /// <summary>
        /// BeginRename is reported first. Seeding NewName from Name also validates it, and setting
        /// IsSelected raises a Selection callback before edit mode and edit-box focus switch on.
        /// </summary>
        private void Rename()
        {
            this.onNotifyCallback(this, FolderViewModel.FolderChange.BeginRename, null);
            this.NewName = this.Name;
            this.IsSelected = true;
            this.IsEditing = true;
            this.PutFocusInEditBox = true;
        }

        private void AcceptNewName()
        {
            // Any non-null error collection, even an empty one, blocks the accept and keeps edit
            // mode on.
            if (this.NameValidationErrors != null)
            {
                return;
            }
            string name = this.Name;
            this.IsEditing = false;
            this.PutFocusInEditBox = false;
            // Compared after trimming, so "Report " over "Report" changes nothing and raises no
            // Renamed callback.
            string text = this.NewName.Trim();
            if (name != text)
            {
                this.Name = text;
                this.onNotifyCallback(this, FolderViewModel.FolderChange.Renamed, name);
            }
        }

        private void DiscardNewName()
        {
            this.IsEditing = false;
            this.PutFocusInEditBox = false;
            this.NewName = this.Name;
            this.ValidateNewName();
        }

        /// <summary>
        /// Folders are checked as a path part and documents as a document name; root types keep
        /// their previous errors.
        /// </summary>
        private void ValidateNewName()
        {
            string text = this.NewName.Trim();
            if (this.Type == FolderViewModel.FolderType.Folder)
            {
                this.NameValidationErrors = this.validationService.ValidateDocumentPathPart(text);
                return;
            }
            if (this.Type == FolderViewModel.FolderType.Document)
            {
                this.NameValidationErrors = this.validationService.ValidateDocumentName(text);
            }
        }

        private void CreateSubFolder()
        {
            // Adding the child fires the collection handler, which expands this node. Rename then
            // puts the child into edit mode, with its own BeginRename and Selection callbacks,
            // before SubfolderCreated is reported.
            FolderViewModel folderViewModel = new FolderViewModel("New Folder", FolderViewModel.FolderType.Folder, this, this.onNotifyCallback, this.validationService, this.IsReadOnly, null);
            this.Subfolders.Add(folderViewModel);
            folderViewModel.Rename();
            this.onNotifyCallback(this, FolderViewModel.FolderChange.SubfolderCreated, folderViewModel);
        }

        /// <summary>
        /// True when there are no subfolders or every descendant is a Folder, so one document
        /// anywhere below blocks deletion.
        /// </summary>
        private bool OnlyContainsFolders()
        {
            return this.Subfolders.Count == 0 || this.Subfolders.All((FolderViewModel folder) => folder.Type == FolderViewModel.FolderType.Folder && folder.OnlyContainsFolders());
        }

        private bool CanDelete()
        {
            return this.AllowDelete && this.OnlyContainsFolders() && !this.IsReadOnly;
        }

        /// <summary>
        /// Removing first lets the parent's handler refresh its delete command. Parent is cleared
        /// only after the callback, because the callback is handed this.Parent.
        /// </summary>
        private void Delete()
        {
            this.Parent.Subfolders.Remove(this);
            this.onNotifyCallback(this.Parent, FolderViewModel.FolderChange.SubfolderDeleted, this);
            this.Parent = null;
        }

        private void Subfolders_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Delete availability depends on subfolder contents, so every change re-evaluates it;
            // additions also expand the node.
            this.DeleteCommand.RaiseCanExecuteChanged();
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                this.IsExpanded = true;
            }
        }

        void IDraggable.OnDragStarted(IDataObject data)
        {
        }

        void IDraggable.OnDragCompleted(IDataObject data)
        {
        }

        void IDraggable.OnDragCancelled(IDataObject data)
        {
        }
    }
}
