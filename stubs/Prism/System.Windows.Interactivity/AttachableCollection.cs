// Stand-in for System.Windows.Interactivity.AttachableCollection<T>: a freezable collection (so bindings in its items
// see the element's DataContext) that attaches each item to the element it is attached to.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    public abstract class AttachableCollection<T> : FreezableCollection<T>, IAttachedObject
        where T : DependencyObject, IAttachedObject
    {
        private readonly List<T> snapshot = new List<T>();
        private DependencyObject associatedObject;

        internal AttachableCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        protected DependencyObject AssociatedObject
        {
            get { return associatedObject; }
        }

        DependencyObject IAttachedObject.AssociatedObject
        {
            get { return associatedObject; }
        }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == associatedObject)
            {
                return;
            }
            if (associatedObject != null)
            {
                throw new InvalidOperationException("The collection is attached to another element already.");
            }
            associatedObject = dependencyObject;
            foreach (T item in this)
            {
                item.Attach(dependencyObject);
            }
        }

        public void Detach()
        {
            foreach (T item in this)
            {
                item.Detach();
            }
            associatedObject = null;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (T item in snapshot)
                {
                    item.Detach();
                }
                snapshot.Clear();
                foreach (T item in this)
                {
                    Added(item);
                }
                return;
            }
            if (e.OldItems != null)
            {
                foreach (T item in e.OldItems)
                {
                    item.Detach();
                    snapshot.Remove(item);
                }
            }
            if (e.NewItems != null)
            {
                // An item that is already in the collection is attached again and recorded twice
                // in the snapshot; the library's collection throws InvalidOperationException when
                // an item is added a second time.
                foreach (T item in e.NewItems)
                {
                    Added(item);
                }
            }
        }

        private void Added(T item)
        {
            snapshot.Add(item);
            if (associatedObject != null)
            {
                item.Attach(associatedObject);
            }
        }
    }
}
