using Microsoft.Practices.Prism.PubSubEvents;

namespace Obnevio.QuickFields.Events
{
    /// <summary>Storing documents in the repository started.</summary>
    public class StoringStartedEvent : PubSubEvent<object> { }
}
