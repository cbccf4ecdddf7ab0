// Stand-in for Prism 5: Microsoft.Practices.Prism.Interactivity.InteractionRequest.IInteractionRequest, the event a
// view (InteractionRequestTrigger) listens to.
using System;

namespace Microsoft.Practices.Prism.Interactivity.InteractionRequest
{
    public interface IInteractionRequest
    {
        event EventHandler<InteractionRequestedEventArgs> Raised;
    }
}
