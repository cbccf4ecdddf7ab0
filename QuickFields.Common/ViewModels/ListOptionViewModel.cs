/*
 * Supplies the choices for an option shown as a combo box: either every value of enum T or a given
 * list, each paired with its display text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.QuickFields.ViewModels
{
    /// <summary>
    /// An option chosen from a list (a combo box): the values of an enum, or the items given.
    /// </summary>
    public class ListOptionViewModel<T> : OptionViewModel<T>
    {
        /// <summary>
        /// Enum.GetValues throws ArgumentException when T is not an enum, so this overload suits
        /// enum options only.
        /// </summary>
        public ListOptionViewModel(string category, string name, string displayText)
            : this(category, name, displayText, Enum.GetValues(typeof(T)).Cast<T>().Select(v => new ListItem(v)))
        {
        }

        public ListOptionViewModel(string category, string name, string displayText, IEnumerable<ListItem> items)
            : base(category, name, displayText)
        {
            // ToList enumerates the sequence once, so a lazy query is not re-run on each binding.
            Items = items.ToList();
        }

        public List<ListItem> Items { get; private set; }

        public class ListItem
        {
            public ListItem(T value)
                : this(Convert.ToString(value), value)
            {
            }

            public ListItem(string displayName, T value)
            {
                DisplayName = displayName;
                Value = value;
            }

            public string DisplayName { get; private set; }

            public T Value { get; private set; }
        }
    }
}
