// Stands in for the maker's general library: Obnevio.CancelEventArgs<T>, cancellable event data with one value.
using System.ComponentModel;

namespace Obnevio
{
    public class CancelEventArgs<T> : CancelEventArgs
    {
        public CancelEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; set; }
    }

    public delegate void CancelEventHandler<T>(object sender, CancelEventArgs<T> e);
}
