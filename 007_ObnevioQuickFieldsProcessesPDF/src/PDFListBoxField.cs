using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using Obnevio.Serialization;
using iTextSharp.text.pdf;
using iTextSharp.text;
using System.Xml.Serialization;

namespace Obnevio.QuickFields.Processes.PDF
{
	/// <summary>
	/// Class that represents a PDF list box field.
	/// </summary>
	public class PDFListBoxField : PDFField
	{
		#region Fields

		private bool multiselect;

		#endregion Fields

		#region Constructor

		/// <summary>
		/// Initializes an instance of the PDFListBoxField class.
		/// </summary>
		/// <param name="fieldName">Name of the field.</param>
		/// <param name="fieldPositions">Positions of the field.</param>
		/// <param name="item">PDF item.</param>
		public PDFListBoxField(string fieldName, float[] fieldPositions, AcroFields.Item item)
			: base(fieldName, fieldPositions, item)
		{
			this.Type = PDFFieldType.ListBox;

			// Get the multiselect attribute
			PdfNumber ff = (PdfNumber)PdfReader.GetPdfObject(item.GetMerged(0).Get(PdfName.Ff));
			// The flags value may be absent from the merged dictionary; a missing entry leaves the
			// field single-select.
			if (ff != null && (ff.IntValue & PdfFormField.FF_MULTISELECT) == PdfFormField.FF_MULTISELECT)
			{
				multiselect = true;
			}
		}

		#endregion Constructor

		#region Methods: Protected internal

		/// <summary>
		/// Core implementation of updating field data values.
		/// </summary>
		protected override bool FillFieldValueCore(AcroFields acroFields)
		{
			PDFListBoxFieldData newData = new PDFListBoxFieldData();
			// The flag is read once in the constructor and copied into every new data object, so
			// FillData never re-reads it from the PDF.
			newData.FillData(acroFields, this.Name, multiselect);
			// A fresh data object replaces the old one rather than mutating it, so earlier
			// references keep their previous values.
			this.FieldData = newData;
			return true;
		}
		#endregion Methods: Protected internal

		#region Class PDFListBoxFieldData

		/// <summary>
		/// Class that represents list box data in a PDF field.
		/// </summary>
		public class PDFListBoxFieldData : ICloneable, ILfSerializable
		{
			#region Constants

			/// <summary>
			/// Element name data.
			/// </summary>
			public const string XmlElementName = "PdfListBoxFieldData";

			#endregion Constants

			#region Fields

			private List<string> displayValues = new List<string>();

			private List<string> exportValues = new List<string>();

			private List<string> selectedValues = new List<string>();

			private bool multiselect;

			#endregion Fields

			#region Properties: Intenral

			/// <summary>
			/// Gets a list of display values.
			/// </summary>
			internal ReadOnlyCollection<string> DisplayValues
			{
				get { return displayValues.AsReadOnly(); }
			}

			/// <summary>
			/// Gets a list of export values.
			/// </summary>
			internal ReadOnlyCollection<string> ExportValues
			{
				get { return exportValues.AsReadOnly(); }
			}

			/// <summary>
			/// Gets a list of selected values.
			/// </summary>
			internal ReadOnlyCollection<string> SelectedValues
			{
				get { return selectedValues.AsReadOnly(); }
			}

			/// <summary>
			/// Gets whether or not list box use multi select.
			/// </summary>
			internal bool IsMultiSelect
			{
				get { return multiselect; }
			}

			#endregion Properties: Intenral

			#region Constructors
			/// <summary>
			/// Initializes an instance of the PDFListBoxFieldData class.
			/// </summary>
			internal PDFListBoxFieldData() { }

			#endregion Constructors

			#region Methods: Internal

			/// <summary>
			/// Fills the list item data.
			/// </summary>
			/// <param name="acroFields">PDF AcroFields.</param>
			/// <param name="fieldName">Field name.</param>
			/// <param name="multiselect">Whether or not list box has multiselect.</param>
			internal void FillData(AcroFields acroFields, string fieldName, bool multiselect)
			{
				// Display and export lists are filled separately; code that maps one to the other
				// by index relies on both coming from the same field.
				this.displayValues = new List<string>(acroFields.GetListOptionDisplay(fieldName));
				this.exportValues = new List<string>(acroFields.GetListOptionExport(fieldName));
				this.selectedValues = new List<string>(acroFields.GetListSelection(fieldName));
				this.multiselect = multiselect;
			}
			#endregion Methods: Internal

			#region ICloneable Members

			/// <summary>
			/// Clone the field data.
			/// </summary>
			public PDFListBoxFieldData Clone()
			{
				PDFListBoxFieldData copy = new PDFListBoxFieldData();
				// The lists are copied so a clone can be changed without affecting the original.
				copy.displayValues = new List<string>(displayValues);
				copy.exportValues = new List<string>(exportValues);
				copy.selectedValues = new List<string>(selectedValues);
				copy.multiselect = IsMultiSelect;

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
				// Elements with any other name are skipped without advancing the reader, so the
				// caller must handle them.
				if (string.Equals(reader.Name, XmlElementName, StringComparison.OrdinalIgnoreCase))
				{
					// Steps past the start element; the children are then read strictly in the
					// order WriteXml emits them.
					reader.Read();
					this.displayValues = ObjectSerializer.Instance.Deserialize<List<string>>(reader, "DisplayValues");
					this.exportValues = ObjectSerializer.Instance.Deserialize<List<string>>(reader, "ExportValues");
					this.selectedValues = ObjectSerializer.Instance.Deserialize<List<string>>(reader, "SelectedValues");
					// Reads the MultiSelect element by position, not by name, so it must stay last
					// after the three lists.
					this.multiselect = reader.ReadElementContentAsBoolean();
					reader.ReadEndElement();
				}
			}

			public void WriteXml(XmlWriter writer, IServiceProvider provider)
			{
				// Element order here must match ReadXml exactly: display, export, selected, then
				// MultiSelect.
				writer.WriteStartElement(XmlElementName);
				ObjectSerializer.Instance.Serialize(displayValues, writer, "DisplayValues");
				ObjectSerializer.Instance.Serialize(exportValues, writer, "ExportValues");
				ObjectSerializer.Instance.Serialize(selectedValues, writer, "SelectedValues");
				XmlUtility.WriteElementString(writer, "MultiSelect", multiselect);
				writer.WriteEndElement();
			}

			#endregion ISerializable Members
		}

		#endregion Class PDFListBoxFieldData
	}
}
