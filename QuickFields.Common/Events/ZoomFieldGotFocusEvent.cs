using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio.QuickFields.Configuration;

namespace Obnevio.QuickFields.Events
{
    /// <summary>A field with a zoom area got the focus: the viewer zooms to the area.</summary>
    public class ZoomFieldGotFocusEvent : PubSubEvent<ZoomField> { }
}
