using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio.QuickFields.Configuration;

namespace Obnevio.QuickFields.Events
{
    /// <summary>A field with a zoom area lost the focus.</summary>
    public class ZoomFieldLostFocusEvent : PubSubEvent<ZoomField> { }
}
