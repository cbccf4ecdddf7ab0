// Stands in for the repository's COM interop library LFSO110Lib: ILFCollection, a 1-based collection.
using System.Collections;

namespace LFSO110Lib
{
    public interface ILFCollection : IEnumerable
    {
        int Count { get; }

        object this[int index] { get; }
    }
}
