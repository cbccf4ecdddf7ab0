using System;
using Obnevio.Serialization;
using iTextSharp.text.pdf;
using System.Xml;

namespace Obnevio.QuickFields.Processes.PDF
{
	/// <summary>
	/// Class that represents a PDF text box field.
	/// </summary>
	[Serializable]
	public class PDFTextBoxField : PDFField
	{
		#region Fields

		private bool multiline;

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes an instance of the PDFTextBoxField class.
		/// </summary>
		/// <param name="fieldName">The text box field name.</param>
		/// <param name="fieldPositions">The field position.</param>
		/// <param name="item">PDF item.</param>
		public PDFTextBoxField(string fieldName, float[] fieldPositions, AcroFields.Item item)
			: base(fieldName, fieldPositions, item)
		{
			this.Type = PDFFieldType.TextBox;

			// Get the multiline attribute
			PdfNumber ff = (PdfNumber)PdfReader.GetPdfObject(item.GetMerged(0).Get(PdfName.Ff));
			// The multiline bit is tested in the field flags; a missing flags entry leaves the
			// field single-line.
			if (ff != null && (ff.IntValue & PdfFormField.FF_MULTILINE) == PdfFormField.FF_MULTILINE)
			{
				multiline = true;
			}
		}

		#endregion Constructor

		#region Methods: Protected

		/// <summary>
		/// Core implementation of updating text box field data values.
		/// </summary>
		protected override bool FillFieldValueCore(AcroFields acroFields)
		{
			PDFTextBoxFieldData newData = new PDFTextBoxFieldData();
			// The multiline flag read in the constructor is passed in, since FillData reads only
			// the text from the PDF.
			newData.FillData(acroFields, this.Name, multiline);
			this.FieldData = newData;
			return true;
		}

		#endregion Methods: Protected

		#region Class PDFTextBoxFieldData

		public class PDFTextBoxFieldData : ICloneable, ILfSerializable
		{
			#region Constants

			/// <summary>
			/// Element name for data.
			/// </summary>
			public const string XmlElementName = "PdfTextBoxFieldData";

			#endregion Constants

			#region Fields

			private string text = string.Empty;

			private bool isMultiLine;

			#endregion Fields

			#region Properties: Intenral

			internal string Text
			{
				get { return text; }
			}

			internal bool IsMultiLine
			{
				get { return isMultiLine; }
			}

			#endregion Properties: Intenral

			#region Constructors

			/// <summary>
			/// Internal, so only the owning field type creates data objects.
			/// </summary>
			internal PDFTextBoxFieldData() { }
			#endregion

			#region Methods: Internal

			/// <summary>
			/// Fills the textbox item data.
			/// </summary>
			/// <param name="acroFields">PDF AcroFields.</param>
			/// <param name="fieldName">Field name.</param>
			/// <param name="isMultiLine">Whether the field has multiple lines.</param>
			internal void FillData(AcroFields acroFields, string fieldName, bool isMultiLine)
			{
				// Stores the value the PDF gives for the field; it may differ from the empty
				// default set in the declaration.
				this.text = acroFields.GetField(fieldName);
				this.isMultiLine = isMultiLine;
			}
			#endregion Methods: Internal

			#region ICloneable Members

			/// <summary>
			/// Clone the field data.
			/// </summary>
			public PDFTextBoxFieldData Clone()
			{
				PDFTextBoxFieldData copy = new PDFTextBoxFieldData();
				copy.text = text;
				copy.isMultiLine = isMultiLine;
				return copy;
			}

			object ICloneable.Clone()
			{
				return this.Clone();
			}

			#endregion ICloneable Members

			#region ISerializable Members

			/// <summary>
			/// Deserializes data from readers.
			/// </summary>
			/// <param name="reader">Reader used to deserialize data.</param>
			/// <param name="version">Version of serialized data.</param>
			/// <param name="provider">Provider for serialized data.</param>
			public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
			{
				// Only an element with this name is consumed; any other name leaves the reader
				// untouched.
				if (string.Equals(reader.Name, XmlElementName, StringComparison.OrdinalIgnoreCase))
				{
					reader.Read();
					// Text and IsMultiLine are read by position, so the writer order has to stay
					// Text then IsMultiLine.
					this.text = reader.ReadElementContentAsString();
					this.isMultiLine = reader.ReadElementContentAsBoolean();
					reader.ReadEndElement();
				}
			}

			/// <summary>
			/// Serializes data to writer.
			/// </summary>
			/// <param name="writer">Writer used to serialize data.</param>
			/// <param name="provider">Provider for serialized data.</param>
			public void WriteXml(XmlWriter writer, IServiceProvider provider)
			{
				writer.WriteStartElement(XmlElementName);
				// Element order must match ReadXml: Text first, then IsMultiLine.
				writer.WriteElementString("Text", text);
				XmlUtility.WriteElementString(writer, "IsMultiLine", isMultiLine);
				writer.WriteEndElement();
			}

			#endregion ISerializable Members
		}

		#endregion Class PDFTextBoxFieldData
	}
}
