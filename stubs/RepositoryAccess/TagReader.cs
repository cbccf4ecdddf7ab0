// Stands in for the repository SDK's tag enumeration (Obnevio.RepositoryAccess.TagReader).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Obnevio.RepositoryAccess
{
    public class TagReader : IEnumerable<ITagInfo>, IDisposable
    {
        private readonly List<ITagInfo> tags;

        internal TagReader(List<ITagInfo> tags)
        {
            this.tags = tags;
        }

        public IEnumerator<ITagInfo> GetEnumerator()
        {
            return tags.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
        }
    }
}
