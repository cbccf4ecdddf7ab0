using Obnevio.QuickFields.DocumentModule.Events;
using Obnevio.QuickFields.Models;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Obnevio.QuickFields.DocumentModule.ViewModels
{
    /// <summary>
    /// Represents a tag that can be assigned to a document.
    /// </summary>
    public class TagViewModel : BindableBase
    {
        /// <summary>
        /// Every change made through this tag, whether a comment edit, an assignment or a deletion,
        /// is published on this aggregator as a TagChangedEvent.
        /// </summary>
        private readonly IEventAggregator eventAggregator;
        private readonly TagDefinition definition;

        private bool isAssignedToAllDocuments;
        /// <summary>
        /// A null value means the selected documents have different comments. This is not the same
        /// as an empty string, which is a single shared comment that happens to be blank.
        /// </summary>
        private string comment;
        private bool isEditingComment;
        private bool putFocusInEditBox;
        private string editedComment;

        /// <summary>
        /// Creates an instance of TagViewModel.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="definition">The tag that this will represent. Cannot be null.</param>
        /// <param name="comment">Assign a comment to tag. Set to null if different documents have different comments.</param>
        /// <param name="isAssignedToAllDocuments">Whether this tag is assigned to all documents.</param>
        public TagViewModel(IEventAggregator eventAggregator, TagDefinition definition, string comment,
            bool isAssignedToAllDocuments)
        {
            this.definition = definition;
            this.comment = comment;
            this.eventAggregator = eventAggregator;
            this.isAssignedToAllDocuments = isAssignedToAllDocuments;

            this.DeleteCommand = new DelegateCommand(DeleteTag);
            this.AssignToAllDocumentsCommand = new DelegateCommand(AssignToAll);
            this.EditCommentCommand = new DelegateCommand(EditComment);
            this.AcceptCommentChanges = new DelegateCommand(AcceptChanges);
            this.DiscardCommentChanges = new DelegateCommand(DiscardChanges);
        }

        /// <summary>
        /// The system name of this tag
        /// </summary>
        public string Name
        {
            get { return definition.Name; }
        }

        /// <summary>
        /// The description of this tag
        /// </summary>
        public string Description
        {
            // A blank or whitespace-only description is exposed as null, so bindings can treat it
            // the same as no description at all.
            get { return string.IsNullOrWhiteSpace(definition.Description) ? null : definition.Description; }
        }

        /// <summary>
        /// Whether this tag is a security tag
        /// </summary>
        public bool IsSecurityTag
        {
            get { return definition.IsSecurityTag; }
        }

        /// <summary>
        /// Gets or sets whether this tag is assigned to all documents.
        /// </summary>
        public bool IsAssignedToAllDocuments
        {
            get { return isAssignedToAllDocuments; }
            // This setter raises only the property change notification. It publishes no
            // TagChangedEvent, unlike AssignToAll.
            set { this.SetProperty(ref isAssignedToAllDocuments, value); }
        }

        /// <summary>
        /// Gets or sets the comment assigned to this tag.
        /// </summary>
        public string Comment
        {
            get { return comment; }
            set
            {
                // The new comment is stored before TagChangedEvent is published. That way
                // listeners which read Comment from the tag already see the new value.
                this.SetProperty(ref comment, value);
                eventAggregator.GetEvent<TagChangedEvent>()
                               .Publish(new TagChangedEventArgs(this, TagChangedEventArgs.TagChangedAction.CommentChanged, value));
                // ShowComment and ShowCommentConflict are computed from comment, so they must be
                // raised by hand whenever it changes.
                OnPropertyChanged("ShowComment");
                OnPropertyChanged("ShowCommentConflict");
            }
        }

        /// <summary>
        /// Gets or sets the comment being edited. This only applies when a user is in view mode on the tag panel
        /// and then clicks on edit comment. Once the user is finished editing the tag, the Comment property will
        /// be set to this value if the user clicks "Ok", or it will be ignored if the user clicks "Cancel".
        /// </summary>
        public string EditedComment
        {
            get { return editedComment; }
            set
            {
                this.SetProperty(ref editedComment, value);
                OnPropertyChanged("ShowEditedCommentConflict");
            }
        }

        /// <summary>
        /// Gets or sets whether this tag is in comment edit mode (used by the TagsPanel).
        /// </summary>
        public bool IsEditingComment
        {
            get { return isEditingComment; }
            set
            {
                // All three Show properties depend on the editing flag, so toggling edit mode has
                // to refresh each of them.
                this.SetProperty(ref isEditingComment, value);
                OnPropertyChanged("ShowComment");
                OnPropertyChanged("ShowCommentConflict");
                OnPropertyChanged("ShowEditedCommentConflict");
            }
        }

        /// <summary>
        /// Gets or sets whether to give keyboard focus to the edit box. This is used when the edit mode is
        /// toggled, since the view needs to switch panels at that time. There is no good way currently in WPF
        /// to manually put keyboard focus on an item in the view from the view model (there is for controls,
        /// but when blocks of text or images switch, this is the only way to put cursor focus within a text box).
        /// </summary>
        public bool PutFocusInEditBox
        {
            get { return putFocusInEditBox; }
            set { this.SetProperty(ref putFocusInEditBox, value); }
        }

        /// <summary>
        /// Gets whether the comment should be read-only (only show when the comment is in edit mode).
        /// </summary>
        public bool ShowComment
        {
            // The comment is hidden while it is being edited. It is also hidden when it is null or
            // whitespace, so the conflict state and a blank comment both show no text.
            get { return !string.IsNullOrWhiteSpace(comment) && !IsEditingComment; }
        }

        /// <summary>
        /// Gets whether the comment conflict should be shown (only when not in edit mode and multiple documents are selected).
        /// </summary>
        public bool ShowCommentConflict
        {
            // This is the mixed-comment case, where documents disagree and comment is null. It
            // does not apply to an empty or blank comment.
            get { return comment == null && !IsEditingComment; }
        }

        /// <summary>
        /// Gets whether the edited comment conflict should be shown (only when in edit mode, in view mode without comment is not in edit mode so not handled).
        /// </summary>
        public bool ShowEditedCommentConflict
        {
            // EditComment copies Comment into EditedComment, so a mixed comment keeps showing as a
            // conflict during editing until the user types something.
            get { return editedComment == null && IsEditingComment; }
        }

        /// <summary>
        /// Set a tag's comment to be edited.
        /// </summary>
        public DelegateCommand EditCommentCommand { get; private set; }

        /// <summary>
        /// Accept changes to the tag's comment.
        /// </summary>
        public DelegateCommand AcceptCommentChanges { get; private set; }

        /// <summary>
        /// Discard changes to the tag's comment.
        /// </summary>
        public DelegateCommand DiscardCommentChanges { get; private set; }

        /// <summary>
        /// Handle receiving the delete command event.
        /// </summary>
        public DelegateCommand DeleteCommand { get; private set; }

        /// <summary>
        /// Assign this tag to all selected documents.
        /// </summary>
        public DelegateCommand AssignToAllDocumentsCommand { get; private set; }

        private void DeleteTag()
        {
            eventAggregator.GetEvent<TagChangedEvent>()
                           .Publish(new TagChangedEventArgs(this, TagChangedEventArgs.TagChangedAction.Deleted, Comment));
        }

        private void AssignToAll()
        {
            // The Assigned event carries the current comment, which may be null if the documents'
            // comments differ. The event is published before IsAssignedToAllDocuments is set.
            eventAggregator.GetEvent<TagChangedEvent>()
                           .Publish(new TagChangedEventArgs(this, TagChangedEventArgs.TagChangedAction.Assigned, Comment));
            IsAssignedToAllDocuments = true;
        }

        private void EditComment()
        {
            // The edit flag and the focus request are raised before EditedComment is seeded from
            // Comment.
            IsEditingComment = true;
            PutFocusInEditBox = true;
            EditedComment = Comment;
        }

        private void AcceptChanges()
        {
            IsEditingComment = false;
            // A null EditedComment means the user never replaced the mixed value. In that case the
            // per-document comments are kept, and no CommentChanged event is published.
            if (EditedComment != null)
            {
                Comment = EditedComment;
            }
        }

        private void DiscardChanges()
        {
            // EditedComment is left as it was. The next EditComment overwrites it from Comment
            // anyway.
            IsEditingComment = false;
        }
    }
}
