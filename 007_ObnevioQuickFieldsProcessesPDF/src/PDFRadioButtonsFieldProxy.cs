/*
 * Holds a radio-button field as a process proxy: the option values and the chosen value taken from
 * the reading side's field data, published as one string token. Data comes in through
 * ReadFieldDataCore or ReadFieldDataAndValueXml, can be copied through CloneFieldData, and goes
 * out through SetTokensCore or WriteFieldDataAndValueXml. The XML reader depends on the writer's
 * element order, with the option list first and the value second.
 */
using System;
using Obnevio.BatchProcessor.ComponentModel;
using System.Xml;
using System.Collections.ObjectModel;
using Interop.BPINTERFACES10Lib;
using Obnevio.BatchProcessor;
using Obnevio.Serialization;

namespace Obnevio.QuickFields.Processes.PDF
{
    /// <summary>
    /// Represents a PDFRadioButtons Field that has been imported from Obnevio.QuickFields.Processes.PDF.ReadPDFProcess.
    /// </summary>
    /// <devdoc>This object is created by <see cref="PDFFieldCollection"/> object.</devdoc>
    public sealed class PDFRadioButtonsFieldProxy : PDFFieldProxy
    {
        /// <summary>
        /// Starts empty. It is the value exported through the token, and ResolveTokensCore may
        /// replace it with a resolved string.
        /// </summary>
        private string fieldValue = string.Empty;
        private Collection<string> optionValues = new Collection<string>();

        public PDFRadioButtonsFieldProxy()
            : base()
        { }

        public PDFRadioButtonsFieldProxy(string fieldName, string caption, int page, int tabOrder)
            :base(fieldName, caption, page, tabOrder)
        { }


        /// <summary>
        /// Gets the type of the Obnevio.QuickFields.Processes.PDF.PDFField.
        /// </summary>
        public override PDFFieldType Type
        {
            get { return PDFFieldType.RadioButton; }
        }
        public string FieldValue
        {
            get { return fieldValue; }
            set { fieldValue = value; }
        }
        public Collection<string> OptionValues
        {
            get { return optionValues; }
            set { optionValues = value; }
        }

        /// <summary>
        /// Clone the Field Data from the specified Obnevio.QuickFields.Processes.PDF.PDFFieldProxy.
        /// </summary>
        /// <param name="pdfField"></param>
        protected override void CloneFieldData(PDFFieldProxy pdfField)
        {
            // A source of any other proxy type is ignored, so this instance's data stays
            // unchanged.
            if(pdfField is PDFRadioButtonsFieldProxy)
            {
                PDFRadioButtonsFieldProxy radioButtonsField = (PDFRadioButtonsFieldProxy)pdfField;

                this.optionValues = new Collection<string>(radioButtonsField.optionValues);
                this.fieldValue = radioButtonsField.fieldValue;
            }
        }

        /// <summary>
        /// Compares the values of the <see cref="T:System.Object" /> with the value of the specified <see cref="PDFFieldProxy" />.
        /// </summary>
        /// <param name="other">Specifies an instance of <see cref="T:System.Object"/>.</param>
        /// <returns>true, if the values of the objects are equal; false, otherwise.</returns>
        protected override bool AreFieldValuesEqual(PDFFieldProxy other)
        {
            PDFRadioButtonsFieldProxy otherRadioButton = other as PDFRadioButtonsFieldProxy;

            // The value and the option counts are checked first, so the element loop only runs
            // over lists of equal length. The checks are ordinal and order-sensitive, so options
            // "A","B" and "B","A" count as different.
            if ( otherRadioButton == null
                 || this.fieldValue != otherRadioButton.fieldValue
                 || this.optionValues.Count != otherRadioButton.optionValues.Count )
                return false;

            for( int i=0; i<this.optionValues.Count; i++)
            {
                if ( this.optionValues[i] !=  otherRadioButton.optionValues[i])
                    return false;
            }

            return true;
        }

        protected override void ReadFieldDataCore(object fieldData)
        {
            PDFRadioButtonsField.PDFRadioButtonsFieldData data = fieldData as PDFRadioButtonsField.PDFRadioButtonsFieldData;
            if (data != null)
            {
                this.optionValues = new Collection<string>(data.OptionValues);
                // An empty selected value from the PDF keeps whatever fieldValue held before. Only
                // a non-empty selection overwrites it.
                if (data.SelectedValue != string.Empty)
                    this.fieldValue = data.SelectedValue;
            }
        }

        protected override void AddTokensCore(ProcessProxy parent)
        {
            parent.AddToken(new Token(this.TokenName, TokenType.String, parent, parent.Name, true));
        }

        protected override void ResolveTokensCore(IBPContext context, IPDFFieldProcess process)
        {
            // The stored value is replaced by the result of process.ResolveToken applied to it, so
            // a later SetTokensCore publishes the resolved string.
            this.fieldValue = process.ResolveToken(context, this.fieldValue);
        }

        protected override void SetTokensCore(IBPTokenManager tokenManager, IPDFFieldProcess process, bool pdfIsMatched)
        {
            // When the PDF did not match, the token is still created, with an empty string, so it
            // exists in both cases.
            process.CreateToken(tokenManager, this.TokenName, (pdfIsMatched)? this.fieldValue:string.Empty);
        }

        /// <summary>
        /// Gets an object that contains information about the specific type of Obnevio.QuickFields.Processes.PDF.PDFField.
        /// </summary>
        public override object FieldData
        {
            // Only the chosen value is exposed here. The option list is not included.
            get { return this.fieldValue; }
        }

        protected override void ReadFieldDataAndValueXml(XmlReader reader)
        {
            if (string.Equals(reader.Name, XmlElementData, StringComparison.OrdinalIgnoreCase))
            {
                reader.Read();

                // Reading expects the option list element first and then the value element,
                // mirroring WriteFieldDataAndValueXml. If the elements came in another order, the
                // wrong members would be filled.
                this.optionValues = ObjectSerializer.Instance.Deserialize<Collection<string>>(reader, "optionValues");

                this.fieldValue = reader.ReadElementContentAsString();

                reader.ReadEndElement();
            }
        }

        protected override void WriteFieldDataAndValueXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementData);

            ObjectSerializer.Instance.Serialize<Collection<string>>(this.optionValues, writer, "optionValues");

            writer.WriteElementString("fieldValue", this.fieldValue);

            writer.WriteEndElement();
        }
    }
}
