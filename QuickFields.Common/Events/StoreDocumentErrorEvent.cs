/*
 * Prism event raised when storing a document fails, carrying the document and the error.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace Obnevio.QuickFields.Events
{
    public class StoreDocumentErrorEvent : PubSubEvent<StoreDocumentErrorArgs> { }
}
