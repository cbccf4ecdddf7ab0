// Stand-in for Prism 5: Microsoft.Practices.Prism.Interactivity.InteractionRequest.InteractionRequest<T>: a view
// model raises it with a notification; the view that listens shows it and, when the user is done, the callback gets
// the (changed) notification. With no listener nothing is shown and the callback is not called, as in Prism.
using System;

namespace Microsoft.Practices.Prism.Interactivity.InteractionRequest
{
    public class InteractionRequest<T> : IInteractionRequest
        where T : INotification
    {
        public event EventHandler<InteractionRequestedEventArgs> Raised;

        public void Raise(T context)
        {
            this.Raise(context, c => { });
        }

        public void Raise(T context, Action<T> callback)
        {
            EventHandler<InteractionRequestedEventArgs> handler = this.Raised;
            if (handler != null)
            {
                handler(this, new InteractionRequestedEventArgs(context, () => { if (callback != null) callback(context); }));
            }
        }
    }
}
