using Microsoft.Practices.Prism.PubSubEvents;

namespace Obnevio.QuickFields.Events
{
    /// <summary>A message for the main window's notification area (or, without one, clearing an ID's).</summary>
    public class ShowMessageEvent : PubSubEvent<ShowMessageEventArgs> { }
}
