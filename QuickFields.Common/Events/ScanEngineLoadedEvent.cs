using Microsoft.Practices.Prism.PubSubEvents;

namespace Obnevio.QuickFields.Events
{
    /// <summary>The scanning service loaded the capture engine of the open configuration.</summary>
    public class ScanEngineLoadedEvent : PubSubEvent<object> { }
}
