namespace Obnevio.QuickFields.ViewModels
{
    /// <summary>
    /// One option in the options dialog, by its category and name in the options.
    /// </summary>
    public interface IOptionViewModel
    {
        string OptionCategory { get; }

        string OptionName { get; }

        /// <summary>The text the dialog's search looks in.</summary>
        string SearchText { get; }

        object Value { get; set; }

        bool ValueHasChanged { get; }

        bool IsFiltered { get; set; }

        /// <summary>Sets the value the option had when the dialog opened.</summary>
        void InitializeValue(object value);
    }
}
