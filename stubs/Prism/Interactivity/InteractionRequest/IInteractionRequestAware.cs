// Stand-in for Prism 5: Microsoft.Practices.Prism.Interactivity.InteractionRequest.IInteractionRequestAware, pop-up
// content (or its view model) that is handed the notification and a way to close the pop-up.
using System;

namespace Microsoft.Practices.Prism.Interactivity.InteractionRequest
{
    public interface IInteractionRequestAware
    {
        INotification Notification { get; set; }

        Action FinishInteraction { get; set; }
    }
}
