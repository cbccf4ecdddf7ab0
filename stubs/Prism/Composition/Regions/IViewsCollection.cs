// Stand-in for Prism 5: Microsoft.Practices.Prism.Regions.IViewsCollection, a region's (active) views, observable.
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Microsoft.Practices.Prism.Regions
{
    public interface IViewsCollection : IEnumerable<object>, INotifyCollectionChanged
    {
        bool Contains(object value);
    }
}
