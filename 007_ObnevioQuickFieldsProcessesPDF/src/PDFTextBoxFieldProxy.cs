/*
 * Holds a text box field as a process proxy: its text and whether it is multiline, taken from
 * PDFTextBoxField data or from XML, and published as one string token. Token resolution rewrites
 * the stored text in place. The XML form stores the text element first and the multiline flag
 * second.
 */
using System;
using Obnevio.BatchProcessor.ComponentModel;
using System.Xml;
using Obnevio.Serialization;
using Interop.BPINTERFACES10Lib;
using Obnevio.BatchProcessor;

namespace Obnevio.QuickFields.Processes.PDF
{
    public sealed class PDFTextBoxFieldProxy : PDFFieldProxy
    {
        /// <summary>
        /// isMultiline is copied and serialized, but it plays no part in AreFieldValuesEqual or in
        /// the token.
        /// </summary>
        private bool isMultiline = false;
        private string fieldValue = string.Empty;

        public PDFTextBoxFieldProxy()
            : base()
        { }

        public PDFTextBoxFieldProxy(string fieldName, string caption, int page, int tabOrder)
            : base(fieldName, caption, page, tabOrder)
        {}

        public override PDFFieldType Type
        {
            get { return PDFFieldType.TextBox; }
        }

        public bool IsMultiline
        {
            get { return isMultiline; }
            set { isMultiline = value; }
        }

        public string FieldValue
        {
            get { return fieldValue; }
            set { fieldValue = value; }
        }

        protected override void CloneFieldData(PDFFieldProxy pdfField)
        {
            if (pdfField is PDFTextBoxFieldProxy)
            {
                // Only another text box proxy is copied. Both members are a string and a bool, so
                // plain assignment gives an independent copy.
                this.fieldValue = ((PDFTextBoxFieldProxy)pdfField).fieldValue;
                this.isMultiline = ((PDFTextBoxFieldProxy)pdfField).isMultiline;
            }
        }

        /// <summary>
        /// Compares the values of the <see cref="T:System.Object" /> with the value of the specified <see cref="PDFFieldProxy" />.
        /// </summary>
        /// <param name="other">Specifies an instance of <see cref="T:System.Object"/>.</param>
        /// <returns>true, if the values of the objects are equal; false, otherwise.</returns>
        protected override bool AreFieldValuesEqual(PDFFieldProxy other)
        {
            PDFTextBoxFieldProxy textBoxField = other as PDFTextBoxFieldProxy;

            // Equality looks only at the text, using ordinal string comparison. Two proxies that
            // differ only in isMultiline therefore compare equal.
            return textBoxField != null && this.fieldValue == textBoxField.fieldValue;
        }

        protected override void ReadFieldDataCore(object fieldData)
        {
            PDFTextBoxField.PDFTextBoxFieldData data = fieldData as PDFTextBoxField.PDFTextBoxFieldData;

            if(data != null)
            {
                string selValue = data.Text;

                // Empty text from the PDF keeps the text already held, while isMultiline is always
                // taken from the data.
                if (selValue != string.Empty)
                    this.fieldValue = selValue;

                this.isMultiline = data.IsMultiLine;
            }
        }

        protected override void AddTokensCore(ProcessProxy parent)
        {
            parent.AddToken(new Token(this.TokenName, TokenType.String, parent, parent.Name, true));
        }

        protected override void ResolveTokensCore(IBPContext context, IPDFFieldProcess process)
        {
            // The text is replaced by what ResolveToken returns for it. After this call the stored
            // value is the resolved one, and that is what a later SetTokensCore publishes.
            this.fieldValue = process.ResolveToken(context, this.fieldValue);
        }

        protected override void SetTokensCore(IBPTokenManager tokenManager, IPDFFieldProcess process, bool pdfIsMatched)
        {
            // When the PDF did not match, the token is still created, holding an empty string.
            process.CreateToken(tokenManager, this.TokenName, (pdfIsMatched) ? this.fieldValue : string.Empty);
        }

        /// <summary>
        /// Gets an object that contains information about the specific type of Obnevio.QuickFields.Processes.PDF.PDFField.
        /// </summary>
        public override object FieldData
        {
            get { return this.fieldValue; }
        }

        protected override void ReadFieldDataAndValueXml(XmlReader reader)
        {
            if (string.Equals(reader.Name, XmlElementData, StringComparison.OrdinalIgnoreCase))
            {
                reader.Read();

                // Elements are read by position, text first and then the flag, matching the write
                // order in WriteFieldDataAndValueXml. If the order changed,
                // ReadElementContentAsBoolean would be reading text.
                this.fieldValue = reader.ReadElementContentAsString();

                this.isMultiline = reader.ReadElementContentAsBoolean();

                reader.ReadEndElement();
            }
        }

        protected override void WriteFieldDataAndValueXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementData);

            XmlUtility.WriteElementStringPreservingWhitespace(writer, "FieldValue", this.fieldValue);
            XmlUtility.WriteElementString(writer, "IsMultiLine", this.isMultiline);

            writer.WriteEndElement();
        }
    }
}
