using Obnevio.QuickFields.DocumentModule.ViewModels;
using Microsoft.Practices.Prism.PubSubEvents;
using System;

namespace Obnevio.QuickFields.DocumentModule.Events
{
    /// <summary>
    /// This event is triggered when a <see cref="TagViewModel"/> is created or destroyed.
    /// </summary>
    public class TagChangedEvent : PubSubEvent<TagChangedEventArgs>
    {
    }

    /// <summary>
    /// This class represents an action that has been triggered from an <see cref="TagViewModel"/>.
    /// </summary>
    public class TagChangedEventArgs
    {
        /// <summary>
        /// Immutable once built; subscribers switch on Action to decide how to treat Tag and
        /// TagComment.
        /// </summary>
        public TagChangedEventArgs(TagViewModel tag, TagChangedAction action, string tagComment)
        {
            this.Tag = tag;
            this.Action = action;
            this.TagComment = tagComment;
        }

        /// <summary>
        /// The tag being acted upon.
        /// </summary>
        public TagViewModel Tag { get; private set; }

        /// <summary>
        /// Action that was taken to the tag.
        /// </summary>
        public TagChangedAction Action { get; private set; }

        /// <summary>
        /// Comment added to the tag.
        /// </summary>
        public string TagComment { get; private set; }

        /// <summary>
        /// Circumstances triggering the event.
        /// </summary>
        public enum TagChangedAction
        {
            Assigned,
            Deleted,
            /// <summary>
            /// Covers a change to the comment of a tag that stays assigned.
            /// </summary>
            CommentChanged
        }
    }
}
