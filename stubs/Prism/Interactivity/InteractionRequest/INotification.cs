// Stand-in for Prism 5: Microsoft.Practices.Prism.Interactivity.InteractionRequest.INotification, what an interaction
// request shows: a title and content.
namespace Microsoft.Practices.Prism.Interactivity.InteractionRequest
{
    public interface INotification
    {
        string Title { get; set; }

        object Content { get; set; }
    }
}
