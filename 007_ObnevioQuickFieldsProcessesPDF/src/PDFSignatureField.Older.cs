using System;
using Obnevio.BatchProcessor.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using iTextSharp.text.pdf.security;
using System.Xml;
using System.Security.Cryptography;
using System.Xml.Serialization;
using BPINTERFACES81Lib;
using Obnevio.BatchProcessor;
using Obnevio.Serialization;
using Obnevio.Base;

namespace Obnevio.QuickFields.Processes.PDF
{
    /// <summary>
    /// Represents a Signature Form Field inside a Portable Document Format (PDF) object.
    /// </summary>
    [Serializable]
    public sealed class PDFSignatureField : PDFField
    {
        /// <summary>
        /// Signature Field Data
        /// </summary>
        internal sealed class PDFSignatureFieldData : ICloneable, ILfSerializable
        {
            private DateTime _signedAt;

            [XmlElement(DataType="date", ElementName="Date")]
            internal DateTime SignDate
            {
                get { return _signedAt; }
            }

            internal string SignReason
            {
                get { return _signReason; }
            }

            internal string Signer
            {
                get { return _name; }
            }

            internal bool IsValid
            {
                get { return _isValid; }
            }

            internal bool IsModified
            {
                get { return _isModified; }
            }

            private string _signReason = string.Empty;
            private string _name = string.Empty;
            private bool _isValid = false;
            private bool _isModified = false;

            internal PDFSignatureFieldData()
            {
            }

            internal void FillData(iTextSharp.text.pdf.security.PdfPKCS7 pkcs7)
            {
                _signedAt = pkcs7.SignDate;

                _signReason = pkcs7.Reason == null ? string.Empty : pkcs7.Reason;

                // Valid only when the signature covers the whole document and the cryptographic
                // check passes; a partial-coverage signature is reported invalid even if it
                // verifies.
                _isValid = pkcs7.SignatureCovers &&
                           pkcs7.Verify();

                _isModified = pkcs7.IsModifiedAfterSign();

                X509Certificate signer = pkcs7.SigningCertificate;

                // Subject is a comma-separated distinguished name such as "CN=Jane, O=Org"; the
                // loop below keeps the first part containing "CN=", so the result is "
                // CN=Jane"-style text with its prefix, or the full subject if no CN part exists.
                _name = signer.Subject;

                // get first meaningful Name value
                string[] split = _name.Split(',');

                if (split.Length > 0)
                {
                    foreach (string subject in split)
                    {
                        if (subject.ToUpperInvariant().Contains("CN="))
                        {
                            _name = subject;
                            break;
                        }
                    }
                }
            }

            #region ICloneable Members

            /// <summary>
            /// Creates a new object that is a copy of the current instance.
            /// </summary>
            /// <returns>A new object that is a copy of this instance.</returns>
            public PDFSignatureFieldData Clone()
            {
                // A shallow copy is enough because every field is a value type, a DateTime or an
                // immutable string.
                return (PDFSignatureFieldData)this.MemberwiseClone();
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

            public const string XmlElementName = "PdfSignatureFieldData";

            public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
            {
                if (string.Equals(reader.Name, XmlElementName, StringComparison.OrdinalIgnoreCase))
                {
                    reader.Read();

                    // Elements are read by position in the order WriteXml writes them: Date,
                    // Signer, Reason, IsValid, then the optional IsModified.
                    _signedAt = XmlUtility.ReadElementContentAsUTCDateTime(reader);
                    _name = reader.ReadElementContentAsString();
                    _signReason = reader.ReadElementContentAsString();
                    _isValid = reader.ReadElementContentAsBoolean();
                    // IsModified may be absent from XML written without it; it then keeps its
                    // default of false.
                    if (reader.Name == "IsModified")
                    {
                        _isModified = reader.ReadElementContentAsBoolean();
                    }
                    reader.ReadEndElement();
                }
            }

            public void WriteXml(XmlWriter writer, IServiceProvider provider)
            {
                writer.WriteStartElement(XmlElementName);

                XmlUtility.WriteElementString(writer, "Date", _signedAt);
                writer.WriteElementString("Signer", _name);
                writer.WriteElementString("Reason", _signReason);
                XmlUtility.WriteElementString(writer, "IsValid", _isValid);
                XmlUtility.WriteElementString(writer, "IsModified", _isModified);

                writer.WriteEndElement();
            }

            #endregion
        }

        private readonly string _signatureFieldName;

        public PDFSignatureField(string fieldName, float[] fieldPositions, iTextSharp.text.pdf.AcroFields.Item item)
            : base(fieldName, fieldPositions, item)
        {
            base.Type = PDFFieldType.Signature;
            _signatureFieldName = fieldName;
        }

        /// <summary>
        /// Fills the specified Obnevio.QuickFields.Processes.PDF.PDFField with the specified iTextSharp.text.pdf.AcroFields field.
        /// </summary>
        /// <param name="acroFields">Object that represents a collection of Portable Document Format (PDF) filled fields</param>
        /// <returns>If succeed, return true. Otherwise, return false.</returns>
        protected override bool FillFieldValueCore(iTextSharp.text.pdf.AcroFields acroFields)
        {
            PDFSignatureFieldData data = new PDFSignatureFieldData();

            // Reads the signature of the field this object stands for; an unsigned field
            // yields false.
            if (!acroFields.GetSignatureNames().Contains(_signatureFieldName))
            {
                return false;
            }

            PdfPKCS7 pkcs7 = acroFields.VerifySignature(_signatureFieldName);

            data.FillData(pkcs7);
            base.FieldData = data;

            return true;
        }
    }
}
