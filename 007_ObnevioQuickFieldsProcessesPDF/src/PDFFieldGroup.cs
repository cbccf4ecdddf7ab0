using System;
using System.Collections.Generic;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.QuickFields.Processes.PDF
{
	/// <summary>
	/// Container class for storing PDF fields and matching regex.
	/// </summary>
	[Serializable, PrimitiveSerializable, MemberwiseSerializable]
	public class PDFFieldGroup : ICloneable, IEquatable<PDFFieldGroup>
	{
		#region Constants
		public const string XmlElementGroup = "PDFFieldGroup";
		#endregion Constants

		#region Constructors

		/// <summary>
		/// Initializes an instance of the PDFFieldGroup class.
		/// </summary>
		public PDFFieldGroup() { }

		/// <summary>
		/// Initializes an instance of the PDFFieldGroup class.
		/// </summary>
		/// <param name="name">Display name.</param>
		/// <param name="value">Value.</param>
		/// <param name="regex">Regex.</param>
		/// <param name="page">Page.</param>
		public PDFFieldGroup(string name, string value, string regex, int page)
		{
			Name = name;
			Value = value;
			Regex = regex;
			Page = page;
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Gets or sets the display name.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		public string Value { get; set; }

		/// <summary>
		/// Gets or sets the regex.
		/// </summary>
		public string Regex { get; set; }

		public List<string> Values { get; set; }

		public int Page { get; set; }

		public bool IsGlobal
		{
			// A page of -1 marks a group that applies to all pages.
			get { return Page == -1; }
		}

		public List<PDFFieldProxy> Results { get; set; }

		#endregion

		#region Methods
		public void ReadXml(XmlReader reader)
		{
			// Children are read by position, so their order must match WriteXml: Name, Value,
			// Regex, Page, Values.
			reader.ReadStartElement(XmlElementGroup); //<PDFFieldGroup>
			Name = reader.ReadElementString(); // read <Name>
			Value = reader.ReadElementString(); // read <Value>
			Regex = reader.ReadElementString(); // read <Regex>
			Page = reader.ReadElementContentAsInt(); // read <Page>
			// An empty Values element leaves Values as it was instead of resetting it to an empty
			// list.
			if (reader.IsEmptyElement) // <Values> </> same as <Values/>
				reader.Read();
			else
			{
				Values = new List<string>();
				reader.ReadStartElement("Values");
				// Loops until the reader lands on the closing Values tag; each pass consumes one
				// Value element.
				while (reader.Name != "Values") // reads <Values> <Value> ... </> </> second </> is closing </Values>
				{
					Values.Add(reader.ReadElementString());
				}
				reader.ReadEndElement();
			}
			reader.ReadEndElement(); // read </PDFFieldGroup>
		}

		public void WriteXml(XmlWriter writer, IServiceProvider provider)
		{
			writer.WriteStartElement(XmlElementGroup);// <PDFFieldGroup>
			writer.WriteElementString("Name", Name);// <Name> Name </Name>
			writer.WriteElementString("Value", Value);//<Value> Value </Value>
			writer.WriteElementString("Regex", Regex);// <Regex> Regex </Regex>
			XmlUtility.WriteElementString(writer, "Page", Page);// <Page> Page </Page>
			writer.WriteStartElement("Values");//<Values>
			// A null list is written as an empty Values element, which reads back without creating
			// a list.
			if (Values != null)
			{
				foreach (string value in Values)
				{
					writer.WriteElementString("Value", value);//<Value> Value </Value>
				}
			}
			writer.WriteEndElement();// </Values>
			writer.WriteEndElement();// </PDFFieldGroup>
		}
		#endregion Methods

		#region ICloneable Members

		/// <summary>
		/// Clone the field mapping data.
		/// </summary>
		public PDFFieldGroup Clone()
		{
			// A shallow copy; the Values and Results lists are shared with the original.
			return (PDFFieldGroup)this.MemberwiseClone();
		}

		object ICloneable.Clone()
		{
			return this.Clone();
		}

		#endregion ICloneable Members

		#region IEquatable
		public bool Equals(PDFFieldGroup other)
		{
			// Values and Results are left out, so two groups with different lists can still
			// compare equal.
			return this.Name == other.Name && this.Value == other.Value && this.Regex == other.Regex && this.Page == other.Page;
		}

		public override int GetHashCode()
		{
			int hcName = Name == null ? 0 : Name.GetHashCode();
			int hcRegex = Regex == null ? 0 : Regex.GetHashCode();
			// Value is left out of the hash; this stays consistent with Equals because equal
			// groups still hash alike.
			return hcName ^ hcRegex ^ Page;
		}

		#endregion
	}
}
