// Stands in for the maker's general library: event arguments through which a handler answers a
// request (Value), marking it Handled; UserData is what the request is about.
using System;

namespace Obnevio
{
    public class RequestEventArgs<TValue> : EventArgs
    {
        public TValue Value { get; set; }

        public bool Handled { get; set; }
    }

    public class RequestEventArgs<TValue, TUserData> : RequestEventArgs<TValue>
    {
        public RequestEventArgs(TUserData userData)
        {
            UserData = userData;
        }

        public TUserData UserData { get; private set; }
    }
}
