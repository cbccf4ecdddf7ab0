// Stands in for the repository's COM interop library LFSO110Lib: LFCollection, a 1-based collection of objects.
using System;
using System.Collections;
using System.Collections.Generic;

namespace LFSO110Lib
{
    public class LFCollection : ILFCollection
    {
        private readonly List<object> items;

        public LFCollection(IEnumerable<object> items)
        {
            this.items = new List<object>(items);
        }

        public int Count
        {
            get { return items.Count; }
        }

        public object this[int index]
        {
            get
            {
                if (index < 1 || index > items.Count)
                {
                    throw new ArgumentOutOfRangeException(nameof(index));
                }
                return items[index - 1];
            }
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
