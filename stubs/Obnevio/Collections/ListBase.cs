// Stands in for the maker's general library: Obnevio.Collections.ListBase<T>, a list base class to derive from.
using System.Collections.ObjectModel;

namespace Obnevio.Collections
{
    public class ListBase<T> : Collection<T>
    {
    }
}
