/*
 * Declares a Prism pub/sub event whose subscribers receive one string payload.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.LFCE
{
    internal class SetConnectionEvent : PubSubEvent<string>
    {
    }
}
