using System;
using System.Collections.Generic;
using System.Xml;
using Obnevio.Serialization;
using iTextSharp.text.pdf;
using System.Collections.ObjectModel;

namespace Obnevio.QuickFields.Processes.PDF
{
	/// <summary>
	/// Class representing a PDF radio buttons field.
	/// </summary>
	[Serializable]
	public class PDFRadioButtonsField : PDFField
	{
		#region Constructors

		/// <summary>
		/// Initializes an instance of the PDFRadioButtonsField class.
		/// </summary>
		/// <param name="fieldName">Radio buttons field name.</param>
		/// <param name="fieldPositions">Field positions.</param>
		/// <param name="item">PDF item.</param>
		public PDFRadioButtonsField(string fieldName, float[] fieldPositions, AcroFields.Item item)
			: base(fieldName, fieldPositions, item)
		{
			// Unlike list boxes and text boxes, no flags are read here; the type alone identifies
			// the field.
			this.Type = PDFFieldType.RadioButton;
		}

		#endregion Constructors

		#region Methods: Protected internal

		/// <summary>
		/// Core implementation of updating radio buttons field data values.
		/// </summary>
		protected override bool FillFieldValueCore(AcroFields acroFields)
		{
			PDFRadioButtonsFieldData radioButtonsFieldData = new PDFRadioButtonsFieldData();
			radioButtonsFieldData.FillData(acroFields, this.Name);
			this.FieldData = radioButtonsFieldData;
			return true;
		}
		#endregion Methods: Protected internal

		#region Class PDFRadioButtonsFieldData

		public class PDFRadioButtonsFieldData : ICloneable, ILfSerializable
		{
			#region Constants

			/// <summary>
			/// Element name data.
			/// </summary>
			public const string XmlElementName = "PdfRadioButtonsFieldData";

			#endregion Constants

			#region Fields

			private List<string> optionValues = new List<string>();

			private string selectedValue = string.Empty;

			#endregion

			#region Properties: Internal

			internal ReadOnlyCollection<string> OptionValues
			{
				get { return optionValues.AsReadOnly(); }
			}

			internal string SelectedValue
			{
				get { return selectedValue; }
			}

			#endregion

			#region Constructors

			/// <summary>
			/// Initializes an instance of the PDFRadioButtonsFieldData class.
			/// </summary>
			internal PDFRadioButtonsFieldData() { }

			#endregion

			#region Methods: Internal

			/// <summary>
			/// Fills the radio buttons item data.
			/// </summary>
			/// <param name="acroFields">PDF AcroFields.</param>
			/// <param name="fieldName">Field name.</param>
			internal void FillData(AcroFields acroFields, string fieldName)
			{
				// The options come from the appearance states of the widgets rather than from an
				// option list.
				this.optionValues = new List<string>(acroFields.GetAppearanceStates(fieldName));
				// The selected value is the field's current value, which is one of the appearance
				// state names when a button is on.
				this.selectedValue = acroFields.GetField(fieldName);
			}
			#endregion Methods: Internal

			#region ICloneable Members

			/// <summary>
			/// Clone the field data.
			/// </summary>
			public PDFRadioButtonsFieldData Clone()
			{
				PDFRadioButtonsFieldData copy = new PDFRadioButtonsFieldData();
				copy.optionValues = new List<string>(optionValues);
				copy.selectedValue = selectedValue;
				return copy;
			}

			object ICloneable.Clone()
			{
				return this.Clone();
			}

			#endregion ICloneable Members

			#region ISerializable Members

			public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
			{
				// Only an element with this name is consumed; any other element leaves the reader
				// where it was.
				if (string.Equals(reader.Name, XmlElementName, StringComparison.OrdinalIgnoreCase))
				{
					reader.Read();
					this.optionValues = ObjectSerializer.Instance.Deserialize<List<string>>(reader, "OptionValues");
					// The selected value is read by position right after the option list, so the
					// writer's order must not change.
					this.selectedValue = reader.ReadElementContentAsString();
					reader.ReadEndElement();
				}
			}

			public void WriteXml(XmlWriter writer, IServiceProvider provider)
			{
				writer.WriteStartElement(XmlElementName);
				ObjectSerializer.Instance.Serialize(optionValues, writer, "OptionValues");
				// Write order must match ReadXml: option values first, then the selected value.
				writer.WriteElementString("SelectedValue", selectedValue);
				writer.WriteEndElement();
			}

			#endregion ISerializable Members
		}

		#endregion ClassPDFRadioButtonsFieldData
	}
}
