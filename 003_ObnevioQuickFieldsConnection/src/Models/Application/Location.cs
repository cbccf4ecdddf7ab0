using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
	/// <summary>
	/// Container for location results via Extraction.
	/// </summary>
	[DataContract(Namespace = "")]
	public class Location
	{
		/// <summary>
		/// Top coordinate of location found.
		/// </summary>
		[DataMember]
		public Int32 Top { get; set; }

		/// <summary>
		/// Left coordinate of location found.
		/// </summary>
		[DataMember]
		public Int32 Left { get; set; }

		/// <summary>
		/// The height of the found location.
		/// </summary>
		[DataMember]
		public Int32 Height { get; set; }

		/// <summary>
		/// The width of the location within the found location.
		/// </summary>
		[DataMember]
		public Int32 Width { get; set; }
	}
}
