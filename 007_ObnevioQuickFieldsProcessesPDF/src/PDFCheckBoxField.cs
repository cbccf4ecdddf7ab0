using System;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.QuickFields.Processes.PDF
{
    /// <summary>
    /// Represents a CheckBox Form Field inside a Portable Document Format (PDF) object.
    /// </summary>
    public class PDFCheckBoxField : PDFField
    {
        /// <summary>
        /// CheckBox Field Value Type
        /// </summary>
        public enum PDFCheckBoxFieldValueType
        {
            /// <summary>
            /// Neutral is the default, kept when the widget has no appearance state name.
            /// </summary>
            [SRDisplayName("PDFCheckBoxFieldValue_Neutral")]
            Neutral = 0,
            [SRDisplayName("PDFCheckBoxFieldValue_Unchecked")]
            Unchecked = 1,
            [SRDisplayName("PDFCheckBoxFieldValue_Checked")]
            Checked = 2
        }

        #region Filled Data Structure

        /// <summary>
        /// CheckBox Field Data
        /// </summary>    
        public class PDFCheckBoxFieldData : ICloneable, ILfSerializable
        {
            #region Properties

            internal PDFCheckBoxFieldValueType State 
            {
                get { return state; }
            }

            internal string CheckedValue
            {
                get { return checkedValue; }
            }

            internal string UncheckedValue
            {
                get { return uncheckedValue; }
            }

            #endregion

            #region Member Variables

            private PDFCheckBoxFieldValueType state = PDFCheckBoxFieldValueType.Neutral;
            /// <summary>
            /// Stays null only when FillData was never called; both FillData branches assign it.
            /// </summary>
            private string checkedValue = null;
            private string uncheckedValue = string.Empty;

            #endregion    

            internal PDFCheckBoxFieldData()
            {
            }

            internal void FillData(iTextSharp.text.pdf.AcroFields acroFields, string fieldName)
            {
                // Uses only the first widget of the field to read the current state.
                iTextSharp.text.pdf.PdfDictionary dict = (iTextSharp.text.pdf.PdfDictionary)acroFields.GetFieldItem(fieldName).Values[0];
                iTextSharp.text.pdf.PdfObject obj = dict.Get(iTextSharp.text.pdf.PdfName.As);

                if (obj != null && obj.IsName())
                {
                    // Any appearance state other than "/Off" counts as checked, whatever its name.
                    this.state = string.Equals(obj.ToString(), "/Off") ? 
                                   PDFCheckBoxFieldValueType.Unchecked : PDFCheckBoxFieldValueType.Checked;
                }

                // get the checked value from the xfa
                if( acroFields.Xfa.XfaPresent )
                {
                    // With XFA present, the first appearance state other than Off is taken as the
                    // checked value and the other one, when present, as the unchecked value; an
                    // empty array makes states[0] throw.
                    string[] states = acroFields.GetAppearanceStates(fieldName);
                    int onIndex = (states.Length > 1 && string.Equals(states[0], "Off")) ? 1 : 0;
                    checkedValue = states[onIndex];
                    if (states.Length > 1)
                        uncheckedValue = states[1 - onIndex];
                }
                else
                {
                    checkedValue = GetCheckedValue(dict);
                }
            }

            /// <summary>
            /// Get checked value
            /// </summary>
            /// <param name="dict"></param>
            /// <returns></returns>
            private string GetCheckedValue(iTextSharp.text.pdf.PdfDictionary dict)
            {
                dict = dict.GetAsDict(iTextSharp.text.pdf.PdfName.Ap);

                if (dict != null)
                {
                    dict = dict.GetAsDict(iTextSharp.text.pdf.PdfName.N);

                    // Returns the first normal-appearance key other than Off, without the leading
                    // slash of the PDF name.
                    foreach (iTextSharp.text.pdf.PdfName key in dict.Keys)
                    {
                        if (!key.Equals(iTextSharp.text.pdf.PdfName.OFF))
                            return key.ToString().Substring(1, key.Length - 1);
                    }
                }

                // Used when the widget has no appearance dictionary.
                return "Yes";
            }

            #region ICloneable Members

            /// <summary>
            /// Creates a new object that is a copy of the current instance.
            /// </summary>
            /// <returns>A new object that is a copy of this instance.</returns>
            public PDFCheckBoxFieldData Clone()
            {
                return (PDFCheckBoxFieldData)this.MemberwiseClone();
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
            
            public const string XmlElementName = "PdfCheckBoxFieldData";
            
            public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
            {
                if (string.Equals(reader.Name, XmlElementName, StringComparison.OrdinalIgnoreCase))
                {
                    reader.Read();

                    // Only the state is saved and restored; the checked and unchecked values come
                    // back as their defaults after a read.
                    this.state = XmlUtility.ReadElementContentAsEnum<PDFCheckBoxFieldValueType>(reader);

                    reader.ReadEndElement();
                }
            }

            public void WriteXml(XmlWriter writer, IServiceProvider provider)
            {
                writer.WriteStartElement(XmlElementName);

                XmlUtility.WriteElementString(writer, "State", this.state);

                writer.WriteEndElement();
            }

            #endregion
        }

        #endregion

        #region Constructor & Deconstructor

        public PDFCheckBoxField(string fieldName, float[] fieldPositions, iTextSharp.text.pdf.AcroFields.Item item)
            : base(fieldName, fieldPositions, item)
        {
            base.Type = PDFFieldType.CheckBox;
        }

        #endregion

        /// <summary>
        /// Fills the specified Obnevio.QuickFields.Processes.PDF.PDFField with the specified iTextSharp.text.pdf.AcroFields field.
        /// </summary>
        /// <param name="acroFields">Object that represents a collection of Portable Document Format (PDF) filled fields</param>
        /// <returns>If succeed, return true. Otherwise, return false.</returns>
        protected override bool FillFieldValueCore(iTextSharp.text.pdf.AcroFields acroFields)
        {
            PDFCheckBoxFieldData fieldData = new PDFCheckBoxFieldData();

            fieldData.FillData(acroFields, base.Name);

            base.FieldData = fieldData;

            return true;
        }
    }
}
