using System.Collections.Generic;
using System;
using System.Xml;
using System.Text;
using Obnevio.Serialization;

namespace Obnevio.QuickFields.Processes.PDF
{
	public class PDFProperties
	{
		#region Fields
		private PDFFieldProxyCollection pdfFields = new PDFFieldProxyCollection();

		private List<PDFFieldGroup> groups = new List<PDFFieldGroup>();

		private SecureString password;
		#endregion Fields

		#region Properties
		public PDFFieldProxyCollection PDFFields
		{
			get { return pdfFields; }
			set { pdfFields = value; }
		}

		public List<PDFFieldGroup> PDFGroups
		{
			get { return groups; }
			set { groups = value; }
		}

		public SecureString Password
		{
			get { return password; }
			set { password = value;}
		}

		public bool HasPassword
		{
			// Any non-null password counts, even an empty one.
			get { return password != null; }
			
		}

		/// <summary>
		/// The PDF password as an ASCII byte array.
		/// </summary>
		public byte[] PasswordBytes { get { if (this.HasPassword) return Encoding.ASCII.GetBytes(password.Decrypt()); return null; } }
		#endregion Properties

		#region Methods
		/// <summary>
		/// Reads the PDF element from serialized data.
		/// </summary>
		/// <param name="reader">Reader used to deserialize data.</param>
		public void ReadXml(XmlReader reader)
		{
			if (reader.Name == "PDFProperties")
			{
				reader.ReadStartElement();
				if (reader.Name == "HasPassword")
				{ 
					// The boolean flag is read first so the password is only created and read when
					// one was written.
					if (XmlUtility.ReadElementContentAsBoolean(reader, false)) //constructor must match data.  If has password, must instantiate to non-null
					{
						password = new SecureString();
						password.ReadXml(reader);
					}
					else
					{
						password = null; 
					}
				}
				//read fields
				pdfFields.ReadXml(reader);
				// Groups read here are appended to the existing list; only an empty element
				// replaces it with a new list.
				if (reader.Name == "PDFFieldGroups")
				{
					if (reader.IsEmptyElement)
					{
						reader.Read();
						groups = new List<PDFFieldGroup>();
					}
					else
					{
						reader.ReadStartElement("PDFFieldGroups");
						while (reader.Name == "PDFFieldGroup")
						{
							PDFFieldGroup group = new PDFFieldGroup();
							group.ReadXml(reader);
							groups.Add(group);
						}
						reader.ReadEndElement();
					}
				}
				reader.ReadEndElement();
			}
		}

		/// <summary>
		/// Writes the PDF element as serialized data.
		/// </summary>
		/// <param name="writer">Writer used to serialize data.</param>
		public void WriteXml(XmlWriter writer, IServiceProvider provider)
		{
			writer.WriteStartElement("PDFProperties");
				// The HasPassword flag is written before the password so ReadXml knows whether to
				// read one.
				XmlUtility.WriteElementString(writer, "HasPassword", HasPassword);
				if (HasPassword)
				{
					password.WriteXml(writer); // Has password must create a data of type that Read will not overwrite
				}

				// Fields are written before groups because ReadXml reads them in that order.
				pdfFields.WriteXml(writer, provider);
				writer.WriteStartElement("PDFFieldGroups");
				foreach (PDFFieldGroup group in groups)
				{
					group.WriteXml(writer, provider);
				}
				writer.WriteEndElement();
			writer.WriteEndElement();
		}
		#endregion Methods
	}
}
