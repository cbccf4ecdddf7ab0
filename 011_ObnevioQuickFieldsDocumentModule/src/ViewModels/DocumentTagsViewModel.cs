using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Commands;
using Obnevio.QuickFields.DocumentModule.Events;
using Obnevio.QuickFields.Enums;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.ViewModels;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Configuration;

namespace Obnevio.QuickFields.DocumentModule.ViewModels
{
    /// <summary>
    /// The ViewModel that allows the user to view and edit tags of identified documents
    /// </summary>
    public class DocumentTagsViewModel : BindableBase
    {
        private readonly ITagsService tagsService;
        private readonly IEventAggregator eventAggregator;
        private IEnumerable<TagDefinition> availableTags;
        private BindableTask<IEnumerable<TagDefinition>> allTags;
        private BindableTask<ObservableCollection<TagViewModel>> tags;
        private TagDefinition tagToAdd;

        public DocumentTagsViewModel(
            ITagsService tagsService,
            IBriviZoManager connManager,
            IConfigurationService configService,
            IEventAggregator eventAggregator)
        {
            this.tagsService = tagsService;
            this.eventAggregator = eventAggregator;

            availableTags = new List<TagDefinition>();

            this.eventAggregator.GetEvent<TagChangedEvent>()
                .Subscribe(HandleTagChangedEvent);

            this.eventAggregator.GetEvent<SharedMetadataConnectionInfo.ConnectionIDStatusChangedEvent>()
                .Subscribe(OnConnnectionIDStatusChanged);

            AddTagCommand = new DelegateCommand(AddTag, CanAddTag);
        }

        /// <summary>
        /// Gets or sets the Shared Metadata Connection Info object.
        /// </summary>
        public SharedMetadataConnectionInfo? SharedInfo { get; set; }

        /// <summary>
        /// Gets the list of selected documents to enable tagging on.
        /// </summary>
        public ReadOnlyCollection<Obnevio.QuickFields.Models.Document>? Documents
        {
            get => SharedInfo?.Documents;
        }

        /// <summary>
        /// Gets whether the conneciton ID status for the selected documents is a single
        /// connection.
        /// </summary>
        public bool HasConnection
        {
            get => SharedInfo != null && SharedInfo.ConnectionIDStatus == ConnectionIDStatus.SingleConnection;
        }

        /// <summary>
        /// Gets the list of tags that are available but not already assigned to the document.
        /// </summary>
        public IEnumerable<TagDefinition> AvailableTags
        {
            get => availableTags;

            private set
            {
                // AvailableTags is recomputed here, so HasAvailableTags reads the new list;
                // raising its change keeps the ComboBox's enabled state in step with the list.
                SetProperty(ref availableTags, value);
                OnPropertyChanged(nameof(HasAvailableTags));
            }
        }

        /// <summary>
        /// Gets whether there are any available tags that can be assigned to the document.
        /// </summary>
        public bool HasAvailableTags
        {
            get => availableTags != null && availableTags.Any();
        }

        /// <summary>
        /// Gets the list of tags on the document, along with whether they are assigned
        /// to all of the documents.
        /// </summary>
        public BindableTask<ObservableCollection<TagViewModel>>? Tags
        {
            get => tags;

            private set
            {
                // The handler is moved from the old task to the new one; otherwise a replaced load
                // that completes late would still call UpdateAvailableTags against the current
                // lists.
                if (tags != null)
                {
                    tags.PropertyChanged -= Tags_PropertyChanged;
                }

                SetProperty(ref tags, value);

                if (tags != null)
                {
                    tags.PropertyChanged += Tags_PropertyChanged;
                }

                // Until both Tags and AllTags have completed successfully, this leaves
                // AvailableTags as an empty list rather than a partial one.
                UpdateAvailableTags();
            }
        }

        /// <summary>
        /// Gets a list of defined tags in the ELF.
        /// </summary>
        public BindableTask<IEnumerable<TagDefinition>>? AllTags
        {
            get => allTags;

            private set
            {
                if (allTags != null)
                {
                    allTags.PropertyChanged -= AllTags_PropertyChanged;
                }

                SetProperty(ref allTags, value);

                if (allTags != null)
                {
                    allTags.PropertyChanged += AllTags_PropertyChanged;
                }

                UpdateAvailableTags();
            }
        }

        /// <summary>
        /// Gets or sets the tag that is selected in the ComboBox.
        /// </summary>
        public TagDefinition? TagToAdd
        {
            get => tagToAdd;
            set
            {
                // CanAddTag depends only on TagToAdd, so the command must be re-queried whenever
                // it changes.
                SetProperty(ref tagToAdd, value);
                AddTagCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Gets the command to add a tag to the documents from the ComboBox.
        /// </summary>
        public DelegateCommand AddTagCommand { get; private set; }

        /// <summary>
        /// Gets whether the tag loading task completed and there are multiple connections.
        /// </summary>
        public bool IsLoadedAndHasMultipleConnections
        {
            get => SharedInfo != null && SharedInfo.ConnectionIDStatus == ConnectionIDStatus.MultipleConnections && Tags != null && Tags.IsSuccessfullyCompleted;
        }

        /// <summary>
        /// Gets whether to display a message that the tags could not be found.
        /// </summary>
        public bool ShowUnidentifiedDocumentMessage
        {
            get => HasNoConnections || ConnectionNotFound;
        }

        /// <summary>
        /// Gets the message to show when the document isn't tagged on.
        /// </summary>
        public string UnidentifiedDocumentMessage
        {
            get
            {
                if (ConnectionNotFound)
                {
                    return Resources.Tags_DocumentClassNotFound;
                }
                if (HasNoConnections)
                {
                    return Resources.Tags_DocumentMustBeIdentified;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets whether there are no connections.
        /// </summary>
        public bool HasNoConnections
        {
            get => SharedInfo == null || SharedInfo.ConnectionIDStatus == ConnectionIDStatus.NoConnections;
        }

        /// <summary>
        /// Gets whether the connection wasn't found.
        /// </summary>
        public bool ConnectionNotFound
        {
            get => SharedInfo == null || SharedInfo.ConnectionIDStatus == ConnectionIDStatus.ConnectionNotFound;
        }

        /// <summary>
        /// Loads all the tags available in the repository.
        /// </summary>
        private async Task<IEnumerable<TagDefinition>> LoadAllTagsAsync()
        {
            try
            {
                if (HasConnection)
                {
                    return await tagsService.GetAllTagsAsync(SharedInfo!.ConnectionID);
                }
            }
            catch (Exception ex)
            {
                new Exception(Resources.Error_FailedToGetTags, ex).DisplayUIException("TagsFailed", null, NotificationSeverity.Error);
                ex.HandleMetadataException();
            }
            return new List<TagDefinition>();
        }

        /// <summary>
        /// Loads tags asynchronously.
        /// </summary>
        private async Task<ObservableCollection<TagViewModel>> LoadTagsAsync(string? connectionID, ReadOnlyCollection<Obnevio.QuickFields.Models.Document> documents)
        {
            ObservableCollection<TagViewModel> viewModels = new ObservableCollection<TagViewModel>();
            try
            {
                // A missing connection ID or an empty selection yields an empty collection rather
                // than an error.
                if (!string.IsNullOrEmpty(connectionID) && documents.Any())
                {
                    HashSet<string> tagNames = new HashSet<string>();
                    Dictionary<string, string?> comments = new Dictionary<string, string?>();
                    Dictionary<string, bool> assignedToAll = new Dictionary<string, bool>();
                    foreach (Obnevio.QuickFields.Models.Document doc in documents)
                    {
                        foreach (var tag in doc.Tags)
                        {
                            tagNames.Add(tag.Name);
                            // Every tag seen starts as assigned to all; the pass below clears the
                            // flag as soon as one document lacks the tag.
                            assignedToAll[tag.Name] = true;
                            comments[tag.Name] = string.Empty;
                        }
                    }

                    foreach (string tagName in tagNames)
                    {
                        // The first document's comment is the baseline. If any later document
                        // differs, the comment becomes null to mean "mixed". For example, comments
                        // "a", "a" stay "a", while "a", "b" become null. A document without the
                        // tag counts as an empty comment.
                        bool isFirst = true;
                        foreach (Obnevio.QuickFields.Models.Document doc in documents)
                        {
                            var tag = doc.Tags.GetTag(tagName);
                            assignedToAll[tagName] &= (tag != null);

                            string? comment = string.Empty;
                            if (tag != null)
                            {
                                comment = tag.Comment;
                            }

                            if (isFirst)
                            {
                                comments[tagName] = comment;
                            }
                            else if (comment != comments[tagName])
                            {
                                comments[tagName] = null;
                            }

                            isFirst = false;
                        }
                    }

                    // Tags are only listed when the selection shares one document class; otherwise
                    // the list stays empty even if the documents carry tags.
                    string? documentClass = SharedInfo!.GetCommonDocumentClass(documents, out var allAreMapped);
                    if (!string.IsNullOrEmpty(documentClass))
                    {
                        Dictionary<string, TagDefinition> tagDefinitions = new Dictionary<string, TagDefinition>();
                        foreach (var tagDef in await tagsService.GetTagDefinitionsAsync(connectionID, tagNames))
                        {
                            tagDefinitions[tagDef.Name] = tagDef;
                        }

                        // Class definitions are added after the repository ones, so for the same
                        // name the class definition wins. Class tags that no document carries are
                        // also listed.
                        foreach (var tagDef in await GetDocumentClassTagDefinitions(documentClass))
                        {
                            tagDefinitions[tagDef.Name] = tagDef;
                        }

                        foreach (var tagDef in tagDefinitions.Values)
                        {
                            if (!tagDef.IsHidden)
                            {
                                // A class tag that no document carries has no entry here, so it is
                                // listed with an empty comment and as not assigned to all.
                                viewModels.Add(new TagViewModel(eventAggregator, tagDef, comments.ContainsKey(tagDef.Name) ? comments[tagDef.Name] : string.Empty, assignedToAll.ContainsKey(tagDef.Name) && assignedToAll[tagDef.Name]));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure partway clears the collection, so a partial tag list is never shown.
                viewModels.Clear();
                ex.HandleMetadataException();
            }
            return viewModels;
        }

        /// <summary>
        /// Gets the tag definitions associated with the document class.
        /// </summary>
        private async Task<IEnumerable<TagDefinition>> GetDocumentClassTagDefinitions(string documentClass)
        {
            if (!string.IsNullOrEmpty(documentClass))
            {
                DocumentProperties? docProps = await SharedInfo!.GetDocumentClassPropertiesAsync(documentClass);
                if (docProps != null)
                {
                    return docProps.Tags.Select(t => t.Convert());
                }
            }
            return new List<TagDefinition>();
        }

        /// <summary>
        /// Handles a tag changed event from anywhere in the application
        /// by either removing or adding tokens as needed.
        /// </summary>
        private void HandleTagChangedEvent(TagChangedEventArgs e)
        {
            if (Tags != null && Tags.IsSuccessfullyCompleted && Tags.Result != null)
            {
                try
                {
                    // Tags are stored on documents as tokens named "_Tag.<name>_". The same format
                    // is used in AddTag.
                    string key = $"_Tag.{e.Tag.Name}_";
                    foreach (Obnevio.QuickFields.Models.Document doc in Documents!)
                    {
                        if (e.Action == TagChangedEventArgs.TagChangedAction.Assigned)
                        {
                            // Removing first keeps the token unique, so adding an existing tag or
                            // changing its comment replaces the token instead of duplicating it.
                            doc.RemoveToken(key);
                            doc.AddToken(key, e.TagComment, true);
                        }
                        else if (e.Action == TagChangedEventArgs.TagChangedAction.Deleted)
                        {
                            doc.RemoveToken(key);
                            // This runs once per document, but only the first removal changes the
                            // collection; later calls find nothing to remove.
                            Tags.Result.Remove(e.Tag);
                            UpdateAvailableTags();
                        }
                        else if (e.Action == TagChangedEventArgs.TagChangedAction.CommentChanged)
                        {
                            doc.RemoveToken(key);
                            doc.AddToken(key, e.TagComment, true);
                        }
                        // One update is published per document, whichever action was taken.
                        eventAggregator.GetEvent<DocumentUpdatedEvent>().Publish(new DocumentUpdatedEventArgs(doc, DocumentChanges.Tag, this, true));
                    }
                }
                catch (Exception ex)
                {
                    ex.HandleApplicationException();
                }
            }
        }

        /// <summary>
        /// Checks whether a tag can be assigned to all of the documents.
        /// </summary>
        private bool CanAddTag()
        {
            return TagToAdd != null;
        }

        /// <summary>
        /// Add a new tag to all the documents and add the view model to the list of tags.
        /// </summary>
        private void AddTag()
        {
            try
            {
                if (TagToAdd != null && Tags != null && Tags.IsSuccessfullyCompleted && Tags.Result != null)
                {
                    string key = $"_Tag.{TagToAdd.Name}_";
                    foreach (Obnevio.QuickFields.Models.Document doc in Documents!)
                    {
                        // Every selected document gets the tag with an empty comment, so the new
                        // view model is marked as assigned to all.
                        doc.AddToken(key, string.Empty, true);
                        eventAggregator.GetEvent<DocumentUpdatedEvent>().Publish(new DocumentUpdatedEventArgs(doc, DocumentChanges.Tag, this, true));
                    }
                    // The view model is added before UpdateAvailableTags so the added tag drops
                    // out of the available list.
                    Tags.Result.Add(new TagViewModel(eventAggregator, TagToAdd, string.Empty, true));
                    UpdateAvailableTags();

                    // must call this after UpdateAvailableTags since updating the tag
                    // definitions will reset the selected tag
                    TagToAdd = null;
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// Updates the list of available tags to only show tags that are not already assigned
        /// to the document.
        /// </summary>
        private void UpdateAvailableTags()
        {
            try
            {
                if (AllTags != null && AllTags.IsSuccessfullyCompleted && Tags != null && Tags.IsSuccessfullyCompleted)
                {
                    List<TagDefinition> available = new List<TagDefinition>();
                    foreach (var tag in AllTags.Result)
                    {
                        // Matching is by name only, so a definition whose name is already in Tags
                        // is never offered again.
                        if (!Tags.Result.Any(vm => vm.Name == tag.Name))
                        {
                            available.Add(tag);
                        }
                    }
                    AvailableTags = available;
                }
                else
                {
                    AvailableTags = new List<TagDefinition>();
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// Create a task that loads the tags on the document.
        /// </summary>
        private Task<ObservableCollection<TagViewModel>> CreateLoadTagsTask()
        {
            // The task is created unstarted. It runs only when something calls StartTask; see the
            // status handler.
            return new Task<ObservableCollection<TagViewModel>>(() =>
            {
                try
                {
                    if (HasConnection)
                    {
                        // Blocking on .Result is confined to this task's own thread. Faults
                        // surface as AggregateException in the catch below.
                        return LoadTagsAsync(SharedInfo!.ConnectionID, SharedInfo.Documents).Result;
                    }
                }
                catch (Exception ex)
                {
                    new Exception(Resources.Error_FailedToGetTagDefinitions, ex).DisplayUIException("TagsFailed", null, NotificationSeverity.Error);
                    ex.HandleMetadataException();
                }
                // Returning null, rather than throwing, makes a failed or unconnected load
                // complete with a null Result. HandleTagChangedEvent and AddTag check for that.
                return null;
            });
        }

        /// <summary>
        /// Create a task that loads all the tags from the repository.
        /// </summary>
        private Task<IEnumerable<TagDefinition>> CreateLoadAllTagsTask()
        {
            return new Task<IEnumerable<TagDefinition>>(() =>
            {
                try
                {
                    // LoadAllTagsAsync already catches its own errors and returns an empty list,
                    // so this catch sees only failures outside that handling.
                    return LoadAllTagsAsync().Result;
                }
                catch (Exception ex)
                {
                    new Exception(Resources.Error_FailedToGetTags, ex).DisplayUIException("TagsFailed", null, NotificationSeverity.Error);
                    ex.HandleMetadataException();
                }
                return null;
            });
        }

        /// <summary>
        /// When the connection ID status is a single connection, create new tasks
        /// that will load the tags in the document.
        ///
        /// Otherwise, start any of those tasks that have not been started yet.
        /// Afterwards, refresh the message properties.
        /// </summary>
        private void OnConnnectionIDStatusChanged(SharedMetadataConnectionInfo.ConnectionIDStatusChangedEventData data)
        {
            // A new single connection replaces both tasks, unstarted, and clears the available
            // list, so data from the previous selection is dropped at once.
            if (data.NewStatus == ConnectionIDStatus.Loading)
            {
                var loadTagsTask = CreateLoadTagsTask();
                Tags = new BindableTask<ObservableCollection<TagViewModel>>(loadTagsTask);

                Task<IEnumerable<TagDefinition>> loadAllTagsTask = CreateLoadAllTagsTask();
                AllTags = new BindableTask<IEnumerable<TagDefinition>>(loadAllTagsTask);
                AvailableTags = new List<TagDefinition>();
            }
            else
            {
                // On any other status, tasks created for an earlier single connection are started
                // off the UI thread instead of being rebuilt. A task that is already running or
                // finished is left alone.
                Task.Run(() =>
                {
                    if (Tags != null && Tags.Status == TaskStatus.Created)
                    {
                        Tags.StartTask();
                    }
                    if (AllTags != null && AllTags.Status == TaskStatus.Created)
                    {
                        AllTags.StartTask();
                    }
                });
            }
            // These properties are derived from SharedInfo's status and raise no change of their
            // own, so they are refreshed by hand after every status change.
            OnPropertyChanged(nameof(ShowUnidentifiedDocumentMessage));
            OnPropertyChanged(nameof(UnidentifiedDocumentMessage));
            OnPropertyChanged(nameof(IsLoadedAndHasMultipleConnections));
        }

        /// <summary>
        /// When the Tags.IsCompleted changes, then also update IsLoadedAndHasMultipleConnections
        /// so the message displaying whether the document is tagged or not changes.
        /// </summary>
        private void Tags_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Completion changes whether a load counts as successfully completed. That drives both
            // the multiple-connection message and the available list.
            if (e.PropertyName == nameof(BindableTask<object?>.IsCompleted))
            {
                OnPropertyChanged(nameof(IsLoadedAndHasMultipleConnections));
                UpdateAvailableTags();
            }
        }

        /// <summary>
        /// When the AllTags.IsCompleted changes, then update the list of available tags.
        /// </summary>
        private void AllTags_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(BindableTask<object?>.IsCompleted))
            {
                UpdateAvailableTags();
            }
        }
    }
}
