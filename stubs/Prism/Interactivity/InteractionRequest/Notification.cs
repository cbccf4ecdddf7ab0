// Stand-in for Prism 5: Microsoft.Practices.Prism.Interactivity.InteractionRequest.Notification.
namespace Microsoft.Practices.Prism.Interactivity.InteractionRequest
{
    public class Notification : INotification
    {
        public string Title { get; set; }

        public object Content { get; set; }
    }
}
