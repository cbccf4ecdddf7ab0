/*
 * Abstract base for the source of a job's processes; XmlInclude registers both of its subclasses
 * with XmlSerializer.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application.Runtime
{
    [XmlInclude(typeof(PayloadProcesses))]
    [XmlInclude(typeof(PayloadQFSource))]
    [DataContract(Namespace = "")]
    public abstract class PayloadProcessSource
    { }
}
