/*
 * Holds the document list's filter state as bindable properties and tells listeners whenever it
 * changes. Each setter goes through SetFilter, which acts only when the value really differs: it
 * raises PropertyChanged for the property and for NoFiltersApplied, then raises FilterChanged.
 * ResetAllFilters writes the fields directly and sends one blanket notification and one
 * FilterChanged, so a reset causes one filter pass.
 */
using System;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;

namespace Obnevio.QuickFields.DocumentModule.ViewModels
{
    /// <summary>
    /// The document list's filter: errors only, identified and unidentified documents, name and
    /// document class text, and a page count range (typed text; a range bound applies while its
    /// check box is set). Every change raises FilterChanged.
    /// </summary>
    public class DocumentFilterViewModel : BindableBase
    {
        private bool showOnlyErrors;
        /// <summary>
        /// Both identification states start shown, so a new filter hides nothing; ResetAllFilters
        /// must set the same values so that a reset matches a fresh filter.
        /// </summary>
        private bool showIdentifiedDocuments = true;
        private bool showUnidentifiedDocuments = true;
        private string nameText;
        private string documentClassText;
        private bool enforceMinPageCount;
        /// <summary>
        /// Raw text with no parsing or range check here, so it may hold something that is not a
        /// number.
        /// </summary>
        private string minPageCount;
        private bool enforceMaxPageCount;
        private string maxPageCount;

        public DocumentFilterViewModel()
        {
            ResetAllFiltersCommand = new DelegateCommand(ResetAllFilters);
        }

        public event EventHandler FilterChanged;

        public DelegateCommand ResetAllFiltersCommand { get; private set; }

        public bool ShowOnlyErrors
        {
            get { return showOnlyErrors; }
            set { SetFilter(ref showOnlyErrors, value, nameof(ShowOnlyErrors)); }
        }

        public bool ShowIdentifiedDocuments
        {
            get { return showIdentifiedDocuments; }
            set { SetFilter(ref showIdentifiedDocuments, value, nameof(ShowIdentifiedDocuments)); }
        }

        public bool ShowUnidentifiedDocuments
        {
            get { return showUnidentifiedDocuments; }
            set { SetFilter(ref showUnidentifiedDocuments, value, nameof(ShowUnidentifiedDocuments)); }
        }

        public string NameText
        {
            get { return nameText; }
            set { SetFilter(ref nameText, value, nameof(NameText)); }
        }

        public bool HasNameText => !string.IsNullOrEmpty(NameText);

        public string DocumentClassText
        {
            get { return documentClassText; }
            set { SetFilter(ref documentClassText, value, nameof(DocumentClassText)); }
        }

        public bool HasDocumentClassText => !string.IsNullOrEmpty(DocumentClassText);

        public bool EnforceMinPageCount
        {
            get { return enforceMinPageCount; }
            set { SetFilter(ref enforceMinPageCount, value, nameof(EnforceMinPageCount)); }
        }

        public string MinPageCount
        {
            get { return minPageCount; }
            set { SetFilter(ref minPageCount, value, nameof(MinPageCount)); }
        }

        public bool EnforceMaxPageCount
        {
            get { return enforceMaxPageCount; }
            set { SetFilter(ref enforceMaxPageCount, value, nameof(EnforceMaxPageCount)); }
        }

        public string MaxPageCount
        {
            get { return maxPageCount; }
            set { SetFilter(ref maxPageCount, value, nameof(MaxPageCount)); }
        }

        /// <summary>
        /// The page count text is not checked here: with EnforceMinPageCount false, MinPageCount
        /// "3" and every other filter at its default, this is still true.
        /// </summary>
        public bool NoFiltersApplied =>
            !ShowOnlyErrors && ShowIdentifiedDocuments && ShowUnidentifiedDocuments && !HasNameText && !HasDocumentClassText
            && !EnforceMinPageCount && !EnforceMaxPageCount;

        private void ResetAllFilters()
        {
            showOnlyErrors = false;
            showIdentifiedDocuments = true;
            showUnidentifiedDocuments = true;
            nameText = null;
            documentClassText = null;
            enforceMinPageCount = false;
            minPageCount = null;
            enforceMaxPageCount = false;
            maxPageCount = null;
            // An empty property name tells bindings that every property changed. This is needed
            // because the fields were written without SetFilter, and it also refreshes
            // NoFiltersApplied, HasNameText and HasDocumentClassText.
            OnPropertyChanged(string.Empty);
            // Raised once for the whole reset, even when every filter already had its default
            // value.
            FilterChanged?.Invoke(this, EventArgs.Empty);
        }

        private void SetFilter<T>(ref T field, T value, string propertyName)
        {
            // SetProperty returns false for an equal value, so setting ShowOnlyErrors from false
            // to false raises no notification and no FilterChanged.
            if (SetProperty(ref field, value, propertyName))
            {
                // NoFiltersApplied is computed, so it needs its own notification whenever one of
                // its inputs changes.
                OnPropertyChanged(nameof(NoFiltersApplied));
                FilterChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
