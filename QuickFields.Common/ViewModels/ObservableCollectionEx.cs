using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Obnevio.QuickFields.ViewModels
{
    /// <summary>
    /// An observable collection that can replace all its items with one change notification.
    /// </summary>
    [Serializable]
    public class ObservableCollectionEx<T> : ObservableCollection<T>
    {
        [NonSerialized]
        private bool isSuspended;

        public ObservableCollectionEx()
        {
        }

        public ObservableCollectionEx(IEnumerable<T> items)
            : base(items)
        {
        }

        public void ReplaceItems(IEnumerable<T> items)
        {
            Items.Clear();
            foreach (T item in items)
            {
                Items.Add(item);
            }
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Replaces the item at the index (one replace notification).
        /// </summary>
        public void UpdateItem(int index, T item)
        {
            this[index] = item;
        }

        /// <summary>
        /// Sorts the items in place (a stable sort), with one reset notification.
        /// </summary>
        public void Sort(Comparison<T> comparison)
        {
            List<T> sorted = Items.Select((item, index) => new KeyValuePair<int, T>(index, item))
                .OrderBy(p => p.Value, Comparer<T>.Create(comparison))
                .ThenBy(p => p.Key)
                .Select(p => p.Value)
                .ToList();
            ReplaceItems(sorted);
        }

        /// <summary>
        /// Holds back change notifications until <see cref="ResumeCollectionChangedEvent"/>.
        /// </summary>
        public void SuspendCollectionChangedEvent()
        {
            isSuspended = true;
        }

        /// <param name="reset">Whether to raise one reset notification for the changes made meanwhile.</param>
        public void ResumeCollectionChangedEvent(bool reset)
        {
            isSuspended = false;
            if (reset)
            {
                OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Count"));
                OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Item[]"));
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!isSuspended)
            {
                base.OnCollectionChanged(e);
            }
        }

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!isSuspended)
            {
                base.OnPropertyChanged(e);
            }
        }
    }
}
