using Microsoft.Practices.Prism.PubSubEvents;

namespace Obnevio.QuickFields.Events
{
    /// <summary>Every document of a store run was stored or failed.</summary>
    public class StoringCompletedEvent : PubSubEvent<object> { }
}
