/*
 * Describes one hypermedia link with its relation, target and media type, serialized under short
 * member names.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obnevio.QuickFields.Connection
{
	[DataContract(Namespace = "")]
	public class Link
	{
		[NonSerialized]
		private string hypermedialink;

		[DataMember(Name = "rel")]
		[XmlAttribute("rel")]
		public string Relation { get; set; }

		[DataMember(Name = "href")]
		[XmlAttribute("href")]
		public string HypermediaLink
		{
			get
			{
				return hypermedialink;
			}
			set
			{
				hypermedialink = value;
				// Only an absolute URI parses; for example, a path of /a/b with query ?c=1 gives
				// "/a/b?c=1". Relative or null values throw, the exception is swallowed, and the
				// relative link keeps its previous value.
				try
				{
					Uri uri = new Uri(hypermedialink);
					RelativeHypermediaLink = uri.PathAndQuery;
				}
				catch
				{
				}
			}
		}

		[DataMember(Name = "relativeHref")]
		[XmlAttribute("relativeHref")]
		public string RelativeHypermediaLink { get; set; }

		[DataMember(Name = "type")]
		[XmlAttribute("type")]
		public string Type { get; set; }

		public Link()
		{
		}
	}
}
