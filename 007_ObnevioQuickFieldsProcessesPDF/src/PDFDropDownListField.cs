using System;
using System.Collections.Generic;
using Obnevio.Serialization;
using System.Xml;
using System.Collections.ObjectModel;

namespace Obnevio.QuickFields.Processes.PDF
{
    /// <summary>
    /// Represents a DropDownList Form Field inside a Portable Document Format (PDF) object.
    /// </summary>
    public class PDFDropDownListField : PDFField
    {
        #region Filled Data Structure

        /// <summary>
        /// DropDownList Field Data
        /// </summary>
        public class PDFDropDownListFieldData : ICloneable, ILfSerializable
        {
            #region Properties

            /// <summary>
            /// Gets an array of strings that contains the display values in the state of Obnevio.QuickFields.Processes.PDF.PDFChoiceFieldValue.
            /// </summary>
            internal ReadOnlyCollection<string> DisplayValues
            {
                // Returns a read-only view over the live list, not a copy.
                get { return displayValues.AsReadOnly(); }
            }

            /// <summary>
            /// Gets an array of strings that contains the export values in the state of Obnevio.QuickFields.Processes.PDF.PDFChoiceFieldValue.
            /// </summary>
            internal ReadOnlyCollection<string> ExportValues
            {
                get { return exportValues.AsReadOnly(); }
            }

            /// <summary>
            /// Gets the selected value
            /// </summary>
            internal string SelectedValue
            {
                get { return selectedValue; }
            }

            internal bool IsEditable
            {
                get { return isEditable; }
            }

            #endregion

            #region Member Variables

            private List<string> displayValues = new List<string>();
            private List<string> exportValues = new List<string>();
            private string selectedValue = string.Empty;
            private bool isEditable = false;

            #endregion

            #region Constructor

            internal PDFDropDownListFieldData()
            { }

            #endregion

            internal bool FillData(iTextSharp.text.pdf.AcroFields acroFields, string fieldName, bool isEditable)
            {
                string[] dValues = acroFields.GetListOptionDisplay(fieldName);
                // A non-editable list without display options is rejected so the factory drops the
                // field; an editable one is kept even without options.
                if (dValues == null && !isEditable)
                    return false;

                string[] eValues = acroFields.GetListOptionExport(fieldName);
                if (eValues == null && !isEditable)
                    return false;

                // Options and the selection are taken only when both arrays exist; otherwise the
                // lists stay empty and the selection stays empty.
                if (dValues != null && eValues != null)
                {
                    displayValues = new List<string>(dValues);
                    exportValues = new List<string>(eValues);
                    selectedValue = acroFields.GetField(fieldName);
                }

                this.isEditable = isEditable;
                
                return true;
            }

            #region ICloneable Members

            /// <summary>
            /// Creates a new object that is a copy of the current instance.
            /// </summary>
            /// <returns>A new object that is a copy of this instance.</returns>
            public PDFDropDownListFieldData Clone()
            {
                // Copies both lists so the clone and the original never share a mutable list.
                return new PDFDropDownListFieldData()
                {
                    displayValues = new List<string>(this.displayValues),
                    exportValues = new List<string>(this.exportValues),
                    selectedValue = this.selectedValue,
                    isEditable = this.isEditable
                };
            }

            /// <summary>
            /// Creates a new object that is a copy of the current instance.
            /// </summary>
            /// <returns>A new object that is a copy of this instance.</returns>
            object System.ICloneable.Clone()
            {
                return Clone();
            }

            #endregion

            #region ILfSerializable Members

            public const string XmlElementName = "PdfDropDownListFieldData";

            public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
            {
                if (string.Equals(reader.Name, XmlElementName, StringComparison.OrdinalIgnoreCase))
                {
                    reader.Read();

                    // Reads by position: DisplayValues, ExportValues, IsEditable, SelectedValue,
                    // the order WriteXml writes. The element order differs from the property
                    // order, so keep both methods in step.
                    this.displayValues = ObjectSerializer.Instance.Deserialize<List<string>>(reader, "DisplayValues");
                    this.exportValues = ObjectSerializer.Instance.Deserialize<List<string>>(reader, "ExportValues");
                    this.isEditable = reader.ReadElementContentAsBoolean();
                    this.selectedValue = reader.ReadElementContentAsString();

                    reader.ReadEndElement();
                }
            }

            public void WriteXml(XmlWriter writer, IServiceProvider provider)
            {
                writer.WriteStartElement(XmlElementName);

                ObjectSerializer.Instance.Serialize<List<string>>(this.displayValues, writer, "DisplayValues");
                ObjectSerializer.Instance.Serialize<List<string>>(this.exportValues, writer, "ExportValues");
                XmlUtility.WriteElementString(writer, "IsEditable", this.isEditable);
                writer.WriteElementString("SelectedValue", this.selectedValue);

                writer.WriteEndElement();
            }

            #endregion
        }

        #endregion

        #region Member Variables

        private bool isEditable = false;

        #endregion

        #region Constructors & Deconstructor

        public PDFDropDownListField(string fieldName, float[] fieldPositions, iTextSharp.text.pdf.AcroFields.Item item)
            : base(fieldName, fieldPositions, item)
        {
            base.Type = PDFFieldType.DropDownList;
            
            // Reads the field flags of the first widget; a missing flag entry leaves the list
            // non-editable.
            iTextSharp.text.pdf.PdfNumber obj = (iTextSharp.text.pdf.PdfNumber)iTextSharp.text.pdf.PdfReader.GetPdfObject(item.GetValue(0).Get(iTextSharp.text.pdf.PdfName.Ff));

            // obj.IntValue & iTextSharp.text.pdf.PdfFormField.FF_EDIT == iTextSharp.text.pdf.PdfFormField.FF_EDIT
            if (obj != null && (obj.IntValue & 262144) == 262144)
                isEditable = true;
        }

        #endregion

        /// <summary>
        /// Fills the specified Obnevio.QuickFields.Processes.PDF.PDFField with the specified iTextSharp.text.pdf.AcroFields field.
        /// </summary>
        /// <param name="acroFields">Object that represents a collection of Portable Document Format (PDF) filled fields</param>
        /// <returns>If succeed, return true. Otherwise, return false.</returns>
        protected override bool FillFieldValueCore(iTextSharp.text.pdf.AcroFields acroFields)
        {
            PDFDropDownListFieldData fieldData = new PDFDropDownListFieldData();

            if (!fieldData.FillData(acroFields, base.Name, isEditable))
                return false;

            base.FieldData = fieldData;

            return true;
        }
    }
}
