/*
 * Builds the tag chooser's list asynchronously: the constructor starts loading every tag of the
 * connection, drops hidden ones, sorts them by name and marks as chosen those whose names were
 * passed in. The loaded rows are copied into the observable Tags collection once the BindableTask
 * reports success, either straight away or later through its PropertyChanged event. IncludedTags
 * filters Tags by each row's IsIncluded.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Mvvm;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;

namespace Obnevio.QuickFields.ViewModels
{
    /// <summary>
    /// Lets the user choose tags of a repository: every tag of the connection is listed, the named
    /// tags are chosen at first. Once confirmed, IncludedTags holds the chosen ones.
    /// </summary>
    public class ChooseTagsViewModel : BindableBase, IConfirmation
    {
        private string title;
        private object content;
        private bool confirmed;

        public ChooseTagsViewModel(ITagsService tagsService, string connectionID, IEnumerable<string> selectedTagNames)
        {
            Tags = new ObservableCollection<ChooseTagsTagViewModel>();
            // A null name list becomes an empty set, so nothing starts chosen; the set's default
            // string comparer makes the Contains checks exact, case-sensitive matches.
            TagsLoaded = new BindableTask<IList<ChooseTagsTagViewModel>>(LoadTagsAsync(tagsService, connectionID, new HashSet<string>(selectedTagNames ?? new string[0])));
            TagsLoaded.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(BindableTask<object>.IsSuccessfullyCompleted))
                {
                    SetTags(TagsLoaded.Result);
                }
            };
            // Covers a task that finished before the handler was attached, which would raise no
            // later change.
            if (TagsLoaded.IsSuccessfullyCompleted)
            {
                SetTags(TagsLoaded.Result);
            }
        }

        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        public object Content
        {
            get { return content; }
            set { SetProperty(ref content, value); }
        }

        public bool Confirmed
        {
            get { return confirmed; }
            set { SetProperty(ref confirmed, value); }
        }

        public BindableTask<IList<ChooseTagsTagViewModel>> TagsLoaded { get; private set; }

        public ObservableCollection<ChooseTagsTagViewModel> Tags { get; private set; }

        /// <summary>
        /// The chosen tags.
        /// </summary>
        public IEnumerable<ChooseTagsTagViewModel> IncludedTags
        {
            // ToList takes a snapshot, so later check box changes do not alter a list already
            // handed out.
            get { return Tags.Where(t => t.IsIncluded).ToList(); }
        }

        private void SetTags(IEnumerable<ChooseTagsTagViewModel> tags)
        {
            Tags.Clear();
            foreach (ChooseTagsTagViewModel tag in tags)
            {
                Tags.Add(tag);
            }
            OnPropertyChanged(nameof(IncludedTags));
        }

        private static async Task<IList<ChooseTagsTagViewModel>> LoadTagsAsync(ITagsService tagsService, string connectionID, HashSet<string> selected)
        {
            IEnumerable<TagDefinition> tags = await tagsService.GetAllTagsAsync(connectionID);
            // Example: tags B, a hidden C, and A, with "A" named, give the rows A (chosen) and B
            // (not chosen).
            return tags.Where(t => !t.IsHidden).OrderBy(t => t.Name).Select(t => new ChooseTagsTagViewModel(t) { IsIncluded = selected.Contains(t.Name) }).ToList();
        }
    }
}
