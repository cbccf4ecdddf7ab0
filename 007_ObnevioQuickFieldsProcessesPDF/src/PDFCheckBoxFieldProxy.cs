/*
 * Holds one checkbox field's state for a PDF-field process and moves it between PDF field data,
 * saved XML and batch tokens. The value lives in one object field that can hold a bool (after
 * reading PDF data, or XML text that parses as a bool) or any other string from XML, next to the
 * checked and unchecked export strings. The base class decides when the token hooks run, and this
 * class supplies a Boolean token whose value is set only when the PDF matched.
 */
namespace Obnevio.QuickFields.Processes.PDF
{
    using System;
    using Obnevio.BatchProcessor.ComponentModel;
    using Obnevio.Serialization;
    using Interop.BPINTERFACES10Lib;

    /// <summary>
    /// A PDF checkbox field proxy.
    /// </summary>
    [Serializable]
    public sealed class PDFCheckBoxFieldProxy : PDFFieldProxy
    {
        /// <summary>
        /// Holds either a bool or a string, so readers that need the real type use InternalValue
        /// rather than FieldValue.
        /// </summary>
        private object fieldValue = PDFUtility.CheckboxUncheckedValue;
        private string checkedValue;
        private string uncheckedValue;

        public PDFCheckBoxFieldProxy()
        {
        }

        public PDFCheckBoxFieldProxy(string fieldName, string caption, int page, int tabOrder)
            : base(fieldName, caption, page, tabOrder)
        {
        }

        public string FieldValue
        {
            get
            {
                // A bool held here comes back through ToString as "True" or "False".
                return this.fieldValue.ToString();
            }

            set
            {
                this.fieldValue = value;
            }
        }

        /// <summary>
        /// Hands back the raw object so callers can tell a bool state from text kept from XML.
        /// </summary>
        internal object InternalValue
        {
            get
            {
                return this.fieldValue;
            }

            set
            {
                this.fieldValue = value;
            }
        }

        public string CheckedValue
        {
            get
            {
                return this.checkedValue;
            }

            set
            {
                this.checkedValue = value;
            }
        }

        public string UncheckedValue
        {
            get
            {
                return this.uncheckedValue;
            }

            set
            {
                this.uncheckedValue = value;
            }
        }

        public override PDFFieldType Type
        {
            get
            {
                return PDFFieldType.CheckBox;
            }
        }

        protected override void CloneFieldData(PDFFieldProxy pdfField)
        {
            if (pdfField is PDFCheckBoxFieldProxy field)
            {
                this.fieldValue = field.fieldValue;
                this.checkedValue = field.checkedValue;
                this.uncheckedValue = field.uncheckedValue;
            }
        }

        protected override bool AreFieldValuesEqual(PDFFieldProxy other)
        {
            // object.Equals compares the boxed values, so true equals true, but a bool true and
            // the string "True" are not equal.
            return other is PDFCheckBoxFieldProxy checkBoxFieldProxy && object.Equals(this.fieldValue, checkBoxFieldProxy.fieldValue);
        }

        protected override void ReadFieldDataCore(object fieldData)
        {
            if (fieldData is PDFCheckBoxField.PDFCheckBoxFieldData castFieldData)
            {
                // Every state other than Checked maps to false, so after a PDF read the value is
                // always a bool.
                this.fieldValue = castFieldData.State == PDFCheckBoxField.PDFCheckBoxFieldValueType.Checked;
                this.checkedValue = castFieldData.CheckedValue;
                this.uncheckedValue = castFieldData.UncheckedValue;
            }
        }

        protected override void AddTokensCore(ProcessProxy parent)
        {
            parent.AddToken(new Token(this.TokenName, TokenType.Boolean, parent, parent.Name, true));
        }

        /// <summary>
        /// Checkbox values hold no token text, so there is nothing to resolve.
        /// </summary>
        protected override void ResolveTokensCore(IBPContext context, IPDFFieldProcess process)
        {
        }

        protected override void SetTokensCore(IBPTokenManager tokenManager, IPDFFieldProcess process, bool pdfIsMatched)
        {
            // An unmatched PDF gives an empty string, and a matched one passes the raw bool or
            // string through.
            process.CreateToken(tokenManager, this.TokenName, pdfIsMatched ? this.fieldValue : string.Empty);
        }

        public override object FieldData => this.fieldValue;

        #region XML functions

        protected override void ReadFieldDataAndValueXml(System.Xml.XmlReader reader)
        {
            if (string.Equals(reader.Name, PDFFieldProxy.XmlElementData, StringComparison.OrdinalIgnoreCase))
            {
                // Steps from the Data start tag onto its first child, FieldValue.
                reader.Read();
                var value = reader.ReadElementContentAsString();
                // bool.TryParse ignores case, so "true" and "TRUE" both become a bool, and any
                // other text is kept as a string.
                if (bool.TryParse(value, out bool isChecked))
                {
                    this.fieldValue = isChecked;
                }
                else
                {
                    this.fieldValue = value;
                }

                // Children are read by position, so CheckedValue must directly follow FieldValue.
                this.checkedValue = reader.ReadElementContentAsString();
                // UncheckedValue is optional, and XML without it leaves the field's current
                // unchecked string untouched.
                if (reader.Name == "UncheckedValue")
                {
                    this.uncheckedValue = reader.ReadElementContentAsString();
                }
                reader.ReadEndElement();
            }
        }

        protected override void WriteFieldDataAndValueXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(PDFFieldProxy.XmlElementData);
            // Writes in the same order the reader expects: FieldValue, CheckedValue, then
            // UncheckedValue.
            XmlUtility.WriteElementString(writer, "FieldValue", this.fieldValue);
            writer.WriteElementString("CheckedValue", this.checkedValue);
            writer.WriteElementString("UncheckedValue", this.uncheckedValue);
            writer.WriteEndElement();
        }

        #endregion
    }
}
