/*
 * Prism event announcing a switch between the single-document view and the list.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace Obnevio.QuickFields.Events
{
    public class DocumentViewChangedEvent : PubSubEvent<DocumentViewChangedEventArgs> { }
}
