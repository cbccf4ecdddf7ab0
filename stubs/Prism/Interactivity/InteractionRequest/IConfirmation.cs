// Stand-in for Prism 5: Microsoft.Practices.Prism.Interactivity.InteractionRequest.IConfirmation, a notification the
// user confirms or not.
namespace Microsoft.Practices.Prism.Interactivity.InteractionRequest
{
    public interface IConfirmation : INotification
    {
        bool Confirmed { get; set; }
    }
}
