/*
 * Builds a list of every field of a connection, each marked chosen or not, and keeps it in Fields
 * once loading ends. The load starts in the constructor. When choosing a document's fields, it
 * first gathers the fields of each named template; these become fixed and always chosen. It then
 * marks the named fields as chosen too. FieldChoice keeps a fixed field included whatever the view
 * sets, and IncludedFields reads the chosen definitions from Fields on each access.
 */
using System;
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
    /// Lets the user choose fields of a repository: every field of the connection is listed, the
    /// named fields are chosen at first. When choosing a document's fields, the fields of its
    /// templates stay chosen (they belong to the document). Once confirmed, IncludedFields holds
    /// the definitions of the chosen fields.
    /// </summary>
    public class ChooseFieldsViewModel : BindableBase, IConfirmation
    {
        private string title;
        private object content;
        private bool confirmed;

        public ChooseFieldsViewModel(IFieldsService fieldsService, string connectionID, IEnumerable<string> selectedFieldNames, IEnumerable<string> templates, bool isChoosingDocumentFields)
        {
            // Must be set before LoadFieldsAsync starts, because that method reads it before its
            // first await.
            IsChoosingDocumentFields = isChoosingDocumentFields;
            Fields = new ObservableCollection<FieldChoice>();
            // The name lists are copied before loading starts, with null treated as an empty list.
            FieldsLoaded = new BindableTask<IList<FieldChoice>>(LoadFieldsAsync(fieldsService, connectionID, selectedFieldNames?.ToList() ?? new List<string>(), templates?.ToList() ?? new List<string>()));
            FieldsLoaded.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(BindableTask<object>.IsSuccessfullyCompleted))
                {
                    SetFields(FieldsLoaded.Result);
                }
            };
            // A task that is already complete raises no notices, so its result is used at once.
            if (FieldsLoaded.IsSuccessfullyCompleted)
            {
                SetFields(FieldsLoaded.Result);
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

        public bool IsChoosingDocumentFields { get; private set; }

        public BindableTask<IList<FieldChoice>> FieldsLoaded { get; private set; }

        public ObservableCollection<FieldChoice> Fields { get; private set; }

        /// <summary>
        /// The chosen fields (null until the fields are loaded).
        /// </summary>
        public IEnumerable<FieldDefinition> IncludedFields =>
            FieldsLoaded.IsSuccessfullyCompleted ? Fields.Where(f => f.IsIncluded).Select(f => f.Definition).ToList() : null;

        private void SetFields(IEnumerable<FieldChoice> fields)
        {
            Fields.Clear();
            foreach (FieldChoice field in fields)
            {
                Fields.Add(field);
            }
            // IncludedFields depends on Fields and on the load state, so its notice is raised here
            // after the refill.
            OnPropertyChanged(nameof(IncludedFields));
        }

        private async Task<IList<FieldChoice>> LoadFieldsAsync(IFieldsService fieldsService, string connectionID, List<string> selectedFieldNames, List<string> templates)
        {
            var fixedFields = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (IsChoosingDocumentFields)
            {
                // Templates are read one after another and null or empty names are skipped. Names
                // in the fixed set compare ignoring case.
                foreach (string template in templates.Where(t => !string.IsNullOrEmpty(t)))
                {
                    fixedFields.UnionWith(await fieldsService.GetTemplateFieldsAsync(connectionID, template));
                }
            }
            var selected = new HashSet<string>(selectedFieldNames, StringComparer.OrdinalIgnoreCase);
            // Example when choosing document fields: chosen names {"Date"}, template fields
            // {"Amount"} and connection fields amount, Date and Vendor. The result is amount
            // chosen and fixed, Date chosen, and Vendor not chosen, listed in that order by name
            // ignoring case.
            return (await fieldsService.GetAllFieldsAsync(connectionID))
                .OrderBy(d => d.Name, StringComparer.CurrentCultureIgnoreCase)
                .Select(d => new FieldChoice(d, selected.Contains(d.Name) || fixedFields.Contains(d.Name), fixedFields.Contains(d.Name)))
                .ToList();
        }

        /// <summary>
        /// One field of the list: chosen or not; a fixed field cannot be left out.
        /// </summary>
        public class FieldChoice : BindableBase
        {
            private bool isIncluded;

            public FieldChoice(FieldDefinition definition, bool isIncluded, bool isFixed)
            {
                Definition = definition;
                // Sets the backing field directly, so construction raises no notice.
                this.isIncluded = isIncluded;
                IsFixed = isFixed;
            }

            public FieldDefinition Definition { get; private set; }

            public string Name => Definition.Name;

            public bool IsFixed { get; private set; }

            public bool IsIncluded
            {
                get { return isIncluded; }
                // Setting false on a fixed field stores true again.
                set { SetProperty(ref isIncluded, IsFixed || value); }
            }
        }
    }
}
