// Stand-in for Prism 5: Microsoft.Practices.Prism.Interactivity.InteractionRequest.InteractionRequestedEventArgs,
// the notification and the callback to run when the interaction ends.
using System;

namespace Microsoft.Practices.Prism.Interactivity.InteractionRequest
{
    public class InteractionRequestedEventArgs : EventArgs
    {
        public InteractionRequestedEventArgs(INotification context, Action callback)
        {
            this.Context = context;
            this.Callback = callback;
        }

        public INotification Context { get; private set; }

        public Action Callback { get; private set; }
    }
}
