// Stand-in for Prism 5: Microsoft.Practices.Prism.Interactivity.InteractionRequest.Confirmation.
namespace Microsoft.Practices.Prism.Interactivity.InteractionRequest
{
    public class Confirmation : Notification, IConfirmation
    {
        public bool Confirmed { get; set; }
    }
}
