/*
 * Holds the message log's filter state as bindable properties and signals listeners on each
 * change. Setters go through SetFilter, which acts only when the value differs: it then also
 * notifies NoFiltersApplied and raises FilterChanged. ResetAllFilters writes the fields directly
 * and raises a single blanket notification and a single FilterChanged.
 */
using System;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;

namespace Obnevio.QuickFields.DocumentModule.ViewModels
{
    /// <summary>
    /// The message log's filter: which severities to show and a search text. Every change raises
    /// FilterChanged.
    /// </summary>
    public class MessageLogFilterViewModel : BindableBase
    {
        /// <summary>
        /// All severities start shown; ResetAllFilters restores these same values, so the two
        /// places must change together.
        /// </summary>
        private bool showErrors = true;
        private bool showWarnings = true;
        private bool showInfos = true;
        private string searchText;

        public MessageLogFilterViewModel()
        {
            ResetAllFiltersCommand = new DelegateCommand(ResetAllFilters);
        }

        public event EventHandler FilterChanged;

        public DelegateCommand ResetAllFiltersCommand { get; private set; }

        public bool ShowErrors
        {
            get { return showErrors; }
            set { SetFilter(ref showErrors, value, nameof(ShowErrors)); }
        }

        public bool ShowWarnings
        {
            get { return showWarnings; }
            set { SetFilter(ref showWarnings, value, nameof(ShowWarnings)); }
        }

        public bool ShowInfos
        {
            get { return showInfos; }
            set { SetFilter(ref showInfos, value, nameof(ShowInfos)); }
        }

        public string SearchText
        {
            get { return searchText; }
            set { SetFilter(ref searchText, value, nameof(SearchText)); }
        }

        /// <summary>
        /// True only at the defaults. A SearchText of a single space is neither null nor empty, so
        /// it counts as an applied filter.
        /// </summary>
        public bool NoFiltersApplied => ShowErrors && ShowWarnings && ShowInfos && string.IsNullOrEmpty(SearchText);

        private void ResetAllFilters()
        {
            showErrors = true;
            showWarnings = true;
            showInfos = true;
            searchText = null;
            // An empty property name refreshes every binding, including NoFiltersApplied.
            OnPropertyChanged(string.Empty);
            FilterChanged?.Invoke(this, EventArgs.Empty);
        }

        private void SetFilter<T>(ref T field, T value, string propertyName)
        {
            if (SetProperty(ref field, value, propertyName))
            {
                OnPropertyChanged(nameof(NoFiltersApplied));
                FilterChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
