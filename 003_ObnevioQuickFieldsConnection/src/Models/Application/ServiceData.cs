using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
	/// <summary>
	/// Contains service data from an external data source.
	/// </summary>
    [DataContract(Namespace = "")]
	public class ServiceData
	{
        /// <summary>
        /// Name of data source.
        /// </summary>
        [DataMember]
		public string Name { get; set; }

        /// <summary>
        /// Contains data from external data source.
        /// </summary>
        [DataMember]
        public object Value { get; set; }
	}
}
