/*
 * Prism event asking a layout's owner for a setting; the subscriber fills in Data and sets
 * Handled.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace Obnevio.QuickFields.Events
{
    public class RequestLayoutInfoEvent : PubSubEvent<RequestLayoutInfoEventArgs> { }
}
