using Microsoft.Practices.Prism.PubSubEvents;

namespace Obnevio.QuickFields.Events
{
    /// <summary>The Quick Fields server address changed; the payload is the new address.</summary>
    public class QuickFieldsServerChangedEvent : PubSubEvent<string> { }
}
