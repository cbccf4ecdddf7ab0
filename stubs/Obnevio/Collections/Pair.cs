// Stands in for the maker's general library: Obnevio.Collections.Pair, two values kept together.
using System;

namespace Obnevio.Collections
{
    [Serializable]
    public class Pair<TFirst, TSecond>
    {
        public Pair()
        {
        }

        public Pair(TFirst first, TSecond second)
        {
            First = first;
            Second = second;
        }

        public TFirst First { get; set; }

        public TSecond Second { get; set; }
    }
}
