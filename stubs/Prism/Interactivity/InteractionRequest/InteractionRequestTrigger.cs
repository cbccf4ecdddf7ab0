// Stand-in for Prism 5: Microsoft.Practices.Prism.Interactivity.InteractionRequest.InteractionRequestTrigger, the XAML
// trigger that fires on an interaction request's Raised event (SourceObject="{Binding SomeRequest}").
using System.Windows.Interactivity;

namespace Microsoft.Practices.Prism.Interactivity.InteractionRequest
{
    public class InteractionRequestTrigger : EventTrigger
    {
        protected override string GetEventName()
        {
            return "Raised";
        }
    }
}
