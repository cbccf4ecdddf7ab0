/*
 * Empty abstract base; XmlInclude lets XmlSerializer recognize PayloadFileInput behind a
 * PayloadInput reference.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application.Runtime
{
    [XmlInclude(typeof(PayloadFileInput))]
    [DataContract(Namespace = "")]
    public abstract class PayloadInput
    { }
}
