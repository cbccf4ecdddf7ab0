// Stand-in for Prism 5: Microsoft.Practices.Prism.Regions.ViewsCollection, a read-only observable view of a region's
// list of views.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// Prism filters and sorts a region's item metadata; this stub passes every item and change
    /// through unfiltered and unsorted.
    /// </summary>
    public class ViewsCollection : IViewsCollection
    {
        private readonly ObservableCollection<object> items;

        public ViewsCollection(ObservableCollection<object> items)
        {
            this.items = items;
            this.items.CollectionChanged += (sender, e) =>
            {
                NotifyCollectionChangedEventHandler handler = CollectionChanged;
                if (handler != null)
                {
                    handler(this, e);
                }
            };
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public bool Contains(object value)
        {
            return items.Contains(value);
        }

        public IEnumerator<object> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
