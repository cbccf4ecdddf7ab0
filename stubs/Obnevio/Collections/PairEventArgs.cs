// Stands in for the maker's general library: Obnevio.Collections.PairEventArgs, event data of two values.
using System;

namespace Obnevio.Collections
{
    public class PairEventArgs<TFirst, TSecond> : EventArgs
    {
        public PairEventArgs(TFirst first, TSecond second)
        {
            First = first;
            Second = second;
        }

        public TFirst First { get; private set; }

        public TSecond Second { get; private set; }
    }
}
