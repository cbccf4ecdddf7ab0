/*
 * Wraps one tag definition for a checklist row: the name and ID are read straight from the wrapped
 * tag, and IsIncluded is the bindable chosen state.
 */
using Microsoft.Practices.Prism.Mvvm;
using Obnevio.QuickFields.Models;

namespace Obnevio.QuickFields.ViewModels
{
    /// <summary>
    /// A tag in the tag chooser and whether it is chosen.
    /// </summary>
    public class ChooseTagsTagViewModel : BindableBase
    {
        private bool isIncluded;

        public ChooseTagsTagViewModel(TagDefinition tag)
        {
            Tag = tag;
        }

        public TagDefinition Tag { get; private set; }

        public string TagName
        {
            get { return Tag.Name; }
        }

        public int ID
        {
            get { return Tag.ID; }
        }

        public bool IsIncluded
        {
            get { return isIncluded; }
            // SetProperty notifies bindings only when the chosen state actually changes.
            set { SetProperty(ref isIncluded, value); }
        }
    }
}
