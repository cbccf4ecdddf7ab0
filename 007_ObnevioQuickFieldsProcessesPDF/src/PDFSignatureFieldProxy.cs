/*
 * Carries a signature field's details into the process layer. PDFSignatureValue holds the sign
 * date, signer, reason and the valid and modified flags, and has its own XML form.
 * PDFSignatureFieldProxy holds one such value, which is built from PDFSignatureField data, cloned
 * from another proxy or read from XML. The proxy publishes that value as five tokens whose names
 * combine its token name with a per-property resource name. A proxy without a value writes an
 * empty data element and empty tokens.
 */
using System;
using Obnevio.BatchProcessor.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Xml;
using Interop.BPINTERFACES10Lib;
using Obnevio.BatchProcessor;
using Obnevio.Serialization;

namespace Obnevio.QuickFields.Processes.PDF
{
    /// <summary>
    /// Signature Value
    /// </summary>
    public sealed class PDFSignatureValue : ICloneable
    {
        public const string XmlElementName = "Signature";

        /// <summary>
        /// A value created with the parameterless constructor keeps DateTime.MinValue until ReadXml
        /// or the setter supplies a date.
        /// </summary>
        private DateTime signDate = DateTime.MinValue;
        private string signReason = string.Empty;
        private string signer = string.Empty;
        private bool isValid;
        private bool isModified;

        #region Constructors

        public PDFSignatureValue()
        {}

        /// <summary>
        /// The parameter order is date, signer, reason, valid, modified, and ReadFieldDataCore
        /// passes its arguments in exactly this order.
        /// </summary>
        public PDFSignatureValue(DateTime signDate, string signer, string signReason, bool isValid, bool isModified)
        {
            this.signDate = signDate;
            this.signer = signer;
            this.signReason = signReason;
            this.isValid = isValid;
            this.isModified = isModified;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the time that signing the document occurred.
        /// </summary>
        public DateTime SignDate
        {
            get { return signDate; }
            set { signDate = value; }
        }

        /// <summary>
        /// Gets the reason for signing.
        /// </summary>
        public string SignReason
        {
            get { return signReason; }
            set { signReason = value; }
        }

        /// <summary>
        /// Gets the identity of the fields signer.
        /// </summary>
        public string Signer
        {
            get { return signer; }
            set { signer = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the existing signature is valid.
        /// </summary>
        public bool IsValid
        {
            get { return isValid; }
            set { isValid = value; }
        }

        /// <summary>
        /// Specifies whether the document has been modified after was signed by specified field.
        /// </summary>
        public bool IsModified
        {
            get { return isModified; }
            set { isModified = value; }
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        public PDFSignatureValue Clone()
        {
            // The copy duplicates all five members. These are a DateTime, strings and bools, so
            // the two instances share no mutable state.
            return (PDFSignatureValue)this.MemberwiseClone();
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

        #region Xml Serialization

        /// <summary>
        /// Reads xml.
        /// </summary>
        /// <param name="reader"></param>
        public void ReadXml(XmlReader reader)
        {
            // If the reader is positioned on anything other than a Signature element, nothing is
            // read.
            if (string.Equals(reader.Name, XmlElementName, StringComparison.OrdinalIgnoreCase))
            {
                reader.Read();

                // Child elements are read by position, not by name: date, signer, reason, IsValid,
                // and then an optional IsModified. The date goes through XmlUtility's UTC reader.
                this.signDate = XmlUtility.ReadElementContentAsUTCDateTime(reader);
                this.signer = reader.ReadElementContentAsString();
                this.signReason = reader.ReadElementContentAsString();
                this.isValid = reader.ReadElementContentAsBoolean();
                // IsModified is read only when it is the next element, so XML without it still
                // loads and isModified stays false.
                if (reader.Name == "IsModified")
                {
                    this.isModified = reader.ReadElementContentAsBoolean();
                }
                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // This element order must match the positional reads in ReadXml. The names Date and
            // Reason are not checked when reading.
            XmlUtility.WriteElementString(writer, "Date", this.signDate);
            writer.WriteElementString("Signer", this.signer);
            writer.WriteElementString("Reason", this.signReason);
            XmlUtility.WriteElementString(writer, "IsValid", this.isValid);
            XmlUtility.WriteElementString(writer, "IsModified", this.isModified);
            writer.WriteEndElement();
        }

        #endregion
    }

    /// <summary>
    /// Represents a Signatuer Field that has been imported from Obnevio.QuickFields.Processes.PDF.ReadPDFProcess.
    /// </summary>
    /// <devdoc>This object is created by <see cref="PDFFieldCollection"/></devdoc>
    public sealed class PDFSignatureFieldProxy : PDFFieldProxy
    {
        /// <summary>
        /// Null means no signature data has been read. SetTokensCore and WriteFieldDataAndValueXml
        /// both test for this.
        /// </summary>
        private PDFSignatureValue fieldValue = null;

        public PDFSignatureFieldProxy()
            : base()
        { }

        public PDFSignatureFieldProxy(string fieldName, string caption, int page, int tabOrder)
            : base(fieldName, caption, page, tabOrder)
        { }

        /// <summary>
        /// Gets the type of the Obnevio.QuickFields.Processes.PDF.PDFField.
        /// </summary>
        public override PDFFieldType Type
        {
            get { return PDFFieldType.Signature; }
        }

        [XmlIgnore]
        public PDFSignatureValue FieldValue
        {
            get { return fieldValue; }
            set { fieldValue = value; }
        }

        /// <summary>
        /// Clone the Field Data from the specified Obnevio.QuickFields.Processes.PDF.PDFFieldProxy.
        /// </summary>
        /// <param name="pdfField"></param>
        protected override void CloneFieldData(PDFFieldProxy pdfField)
        {
            if(pdfField is PDFSignatureFieldProxy)
            {
                PDFSignatureFieldProxy signatureField = (PDFSignatureFieldProxy)pdfField;

                // The source value is cloned, not shared, so later property changes on one proxy's
                // PDFSignatureValue do not reach the other. A null source leaves this proxy's
                // value null as well.
                this.fieldValue = signatureField.fieldValue == null ? null : signatureField.fieldValue.Clone();
            }
        }

        protected override void ReadFieldDataCore(object fieldData)
        {
            PDFSignatureField.PDFSignatureFieldData data = fieldData as PDFSignatureField.PDFSignatureFieldData;

            // Data of another type, or null, leaves the current value untouched.
            if (data != null)
                this.fieldValue = new PDFSignatureValue(data.SignDate, data.Signer, data.SignReason, data.IsValid, data.IsModified);
        }

        protected override void AddTokensCore(ProcessProxy parent)
        {
            // Five tokens are registered, one per signature property, typed DateTime, String,
            // String, Boolean and Boolean. SetTokensCore creates values under the same five
            // formatted names.
            parent.AddToken(new Token(string.Format(Resources.SignatureTokenNameFmt, this.TokenName, Resources.PDFSignature_SignDate), TokenType.DateTime, parent, parent.Name, true));
            parent.AddToken(new Token(string.Format(Resources.SignatureTokenNameFmt, this.TokenName, Resources.PDFSignature_SignReason), TokenType.String, parent, parent.Name, true));
            parent.AddToken(new Token(string.Format(Resources.SignatureTokenNameFmt, this.TokenName, Resources.PDFSignature_Signer), TokenType.String, parent, parent.Name, true));
            parent.AddToken(new Token(string.Format(Resources.SignatureTokenNameFmt, this.TokenName, Resources.PDFSignature_IsValid), TokenType.Boolean, parent, parent.Name, true));
            parent.AddToken(new Token(string.Format(Resources.SignatureTokenNameFmt, this.TokenName, Resources.PDFSignature_IsModified), TokenType.Boolean, parent, parent.Name, true));
        }

        /// <summary>
        /// Unlike the text box and radio proxies, the stored signature value is left as it was
        /// read, because no ResolveToken call is made.
        /// </summary>
        protected override void ResolveTokensCore(IBPContext context, IPDFFieldProcess process)
        {
            // nothing to do
        }

        protected override void SetTokensCore(IBPTokenManager tokenManager, IPDFFieldProcess process, bool pdfIsMatched)
        {
            // The matched branch runs only when a signature value has been read.
            if (pdfIsMatched && this.fieldValue != null)
            {
                process.CreateToken(tokenManager, string.Format(Resources.SignatureTokenNameFmt, this.TokenName, Resources.PDFSignature_SignDate), this.fieldValue.SignDate);
                process.CreateToken(tokenManager, string.Format(Resources.SignatureTokenNameFmt, this.TokenName, Resources.PDFSignature_SignReason), this.fieldValue.SignReason);
                process.CreateToken(tokenManager, string.Format(Resources.SignatureTokenNameFmt, this.TokenName, Resources.PDFSignature_Signer), this.fieldValue.Signer);
                process.CreateToken(tokenManager, string.Format(Resources.SignatureTokenNameFmt, this.TokenName, Resources.PDFSignature_IsValid), this.fieldValue.IsValid);
                process.CreateToken(tokenManager, string.Format(Resources.SignatureTokenNameFmt, this.TokenName, Resources.PDFSignature_IsModified), this.fieldValue.IsModified);
            }
            else
            {
                // When there is no match or no value, the date, reason and signer tokens get empty
                // strings and both flags get false, so all five tokens exist in every case.
                process.CreateToken(tokenManager, string.Format(Resources.SignatureTokenNameFmt, this.TokenName, Resources.PDFSignature_SignDate), string.Empty);
                process.CreateToken(tokenManager, string.Format(Resources.SignatureTokenNameFmt, this.TokenName, Resources.PDFSignature_SignReason), string.Empty);
                process.CreateToken(tokenManager, string.Format(Resources.SignatureTokenNameFmt, this.TokenName, Resources.PDFSignature_Signer), string.Empty);
                process.CreateToken(tokenManager, string.Format(Resources.SignatureTokenNameFmt, this.TokenName, Resources.PDFSignature_IsValid), false);
                process.CreateToken(tokenManager, string.Format(Resources.SignatureTokenNameFmt, this.TokenName, Resources.PDFSignature_IsModified), false);
            }
        }

        /// <summary>
        /// Gets an object that contains information about the specific type of Obnevio.QuickFields.Processes.PDF.PDFField.
        /// </summary>
        public override object FieldData
        {
            // Returns the PDFSignatureValue instance itself, or null when none has been read.
            get { return this.fieldValue; }
        }

        protected override void ReadFieldDataAndValueXml(XmlReader reader)
        {
            if (string.Equals(reader.Name, XmlElementData, StringComparison.OrdinalIgnoreCase))
            {
                // IsEmptyElement must be captured before Read, because Read moves past the start
                // tag. An empty data element, as written for a null value, leaves fieldValue
                // unchanged.
                bool isEmptyElement = reader.IsEmptyElement;
                reader.Read();

                if (!isEmptyElement)
                {
                    this.fieldValue = new PDFSignatureValue();

                    // PDFSignatureValue.ReadXml consumes its own Signature element, and the
                    // ReadEndElement that follows closes the enclosing data element.
                    fieldValue.ReadXml(reader);

                    reader.ReadEndElement();
                }
            }
        }

        protected override void WriteFieldDataAndValueXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementData);

            // A null value produces an empty data element, which ReadFieldDataAndValueXml detects
            // through IsEmptyElement.
            if (this.fieldValue != null)
                this.fieldValue.WriteXml(writer, provider);

            writer.WriteEndElement();
        }
    }

}
