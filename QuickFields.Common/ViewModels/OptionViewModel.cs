/*
 * Holds one option's current value alongside the value it had when the options dialog opened, so
 * ValueHasChanged can tell whether it was edited. InitializeValue sets both; later edits through
 * Value change only the current one.
 */
using Microsoft.Practices.Prism.Mvvm;

namespace Obnevio.QuickFields.ViewModels
{
    /// <summary>
    /// An option of type T (a check box for bool) with its display text.
    /// </summary>
    public class OptionViewModel<T> : BindableBase, IOptionViewModel
    {
        private T value;
        private T initialValue;
        private bool isFiltered;

        public OptionViewModel(string category, string name, string displayText)
        {
            OptionCategory = category;
            OptionName = name;
            DisplayText = displayText;
        }

        public string OptionCategory { get; private set; }

        public string OptionName { get; private set; }

        public string DisplayText { get; private set; }

        public virtual string SearchText
        {
            get { return DisplayText; }
        }

        public T Value
        {
            get { return value; }
            set { SetProperty(ref this.value, value); }
        }

        object IOptionViewModel.Value
        {
            get { return Value; }
            // Null maps to default(T); any other object must already be a T, or the cast throws
            // InvalidCastException.
            set { Value = value == null ? default(T) : (T)value; }
        }

        public bool ValueHasChanged
        {
            // Static Equals uses the type's own Equals, so for int an edit from 3 to 5 and back to
            // 3 counts as unchanged.
            get { return !Equals(value, initialValue); }
        }

        public bool IsFiltered
        {
            get { return isFiltered; }
            set { SetProperty(ref isFiltered, value); }
        }

        public void InitializeValue(object optionValue)
        {
            initialValue = optionValue == null ? default(T) : (T)optionValue;
            Value = initialValue;
        }
    }
}
