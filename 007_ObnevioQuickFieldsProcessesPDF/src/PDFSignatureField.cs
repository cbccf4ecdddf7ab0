using System;
using Obnevio.Serialization;
using iTextSharp.text.pdf;
using iTextSharp.text;
using System.Xml;
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.X509;

namespace Obnevio.QuickFields.Processes.PDF
{
	/// <summary>
	/// Class representing a PDF signature field.
	/// </summary>
	[Serializable]
	public class PDFSignatureField : PDFField
	{
		#region Fields

		/// <summary>
		/// Shared by all signature fields and filled lazily on first use, so the root store is read
		/// only once per process.
		/// </summary>
		private static System.Collections.Generic.List<Org.BouncyCastle.X509.X509Certificate> AllCertificates;

		#endregion

		#region Properties: Private Static

		private static System.Collections.Generic.List<Org.BouncyCastle.X509.X509Certificate> Certificates
		{
			get
			{
				// The check and the fill are not locked, so concurrent first calls may each read
				// the store.
				if (AllCertificates == null)
				{
					ReadAllCertificates();
				}

				return AllCertificates;
			}
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes an instance of the PDFSignatureField class.
		/// </summary>
		/// <param name="fieldName">Signature field name.</param>
		/// <param name="fieldPositions">Field positions.</param>
		/// <param name="item">PDF item.</param>
		public PDFSignatureField(string fieldName, float[] fieldPositions, AcroFields.Item item)
			: base(fieldName, fieldPositions, item)
		{
			this.Type = PDFFieldType.Signature;
		}
		#endregion Constructor

		#region Methods: Protected Internal

		/// <summary>
		/// Core implementation of updating signature field data values.
		/// </summary>
		protected override bool FillFieldValueCore(AcroFields acroFields)
		{
			PDFSignatureFieldData newData = new PDFSignatureFieldData();
			newData.FillData(acroFields, this.Name);
			this.FieldData = newData;
			return true;
		}

		#endregion Methods: Protected Internal

		#region Methods: Private Static

		/// <summary>
		/// Load all certificates from the root store to the ArrayList AllCertificates.
		/// </summary>
		private static void ReadAllCertificates()
		{
			// Only the local machine root store is read; the current user's roots do not count as
			// trusted for verification.
			X509Store store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
			store.Open(OpenFlags.ReadOnly);
			X509Certificate2Collection certificates = store.Certificates;

			Org.BouncyCastle.X509.X509CertificateParser Parser = new Org.BouncyCastle.X509.X509CertificateParser();
			AllCertificates = new System.Collections.Generic.List<Org.BouncyCastle.X509.X509Certificate>();
			foreach (X509Certificate2 certificate in certificates)
			{
				// The raw certificate bytes are converted to BouncyCastle certificates because the
				// iTextSharp verification works with that type.
				Org.BouncyCastle.X509.X509Certificate bouncyCert = Parser.ReadCertificate(certificate.GetRawCertData());
				AllCertificates.Add(bouncyCert);
			}
		}

		#endregion Methods: Private Static

		#region Class PDFSignatureFieldData

		public class PDFSignatureFieldData : ICloneable, ILfSerializable
		{
			#region ConstantS

			/// <summary>
			/// Element name for data.
			/// </summary>
			public const string XmlElementName = "PdfSignatureFieldData";

			#endregion Constants

			#region Fields

			private DateTime signDate;

			private string signReason = string.Empty;

			private string signer = string.Empty;

			private bool isValid;

			private bool isModified;

			#endregion Fields

			#region Properties: Internal

			internal DateTime SignDate
			{
				get { return signDate; }
			}

			internal string SignReason
			{
				get { return signReason; }
			}

			internal string Signer
			{
				get { return signer; }
			}

			internal bool IsValid
			{
				get { return isValid; }
			}

			internal bool IsModified
			{
				get { return isModified; }
			}

			#endregion Properties: Internal

			#region Constructors

			/// <summary>
			/// Initializes an instance of the PDFSignatureFieldData class.
			/// </summary>
			internal PDFSignatureFieldData() { }

			#endregion

			#region Methods: Internal

			/// <summary>
			/// Fills the signature item data.
			/// </summary>
			/// <param name="acroFields">PDF AcroFields.</param>
			/// <param name="fieldName">Field name.</param>
			internal void FillData(AcroFields acroFields, string fieldName)
			{
				PdfPkcs7 pkcs7 = acroFields.VerifySignature(fieldName);

				// With no signature, only the valid flag is set; the date, reason, signer and
				// modified flag keep their defaults.
				if (pkcs7 == null) //no signature on this field
				{
					this.isValid = false;
					return;
				}

				// The UTC sign time is the moment at which the certificate chain is checked for
				// validity.
				DateTime signerTime = pkcs7.SignDate.ToUniversalTime(); //signature timestamp
				this.signDate = pkcs7.SignDate.ToLocalTime();
				this.signReason = pkcs7.Reason;
				this.signer = pkcs7.SignName;

				// The document counts as modified when the signature does not cover the whole file
				// or the digest check fails.
				this.isModified = !acroFields.SignatureCoversWholeDocument(fieldName) || !pkcs7.Verify(); //document has changed

				var certs = pkcs7.Certificates;

				pkcs7.Verify();

				// A null error list means every certificate in the chain checked out against the
				// trusted roots at the sign time.
				object[] errors = PdfPkcs7.VerifyCertificates(certs, PDFSignatureField.Certificates, null, signerTime);
				this.isValid = (errors == null);
			}

			#endregion Methods: Internal

			#region ICloneable Members

			/// <summary>
			/// Clone the field data.
			/// </summary>
			public PDFSignatureFieldData Clone()
			{
				// A memberwise copy is enough because every field is a value type or an immutable
				// string.
				return (PDFSignatureFieldData)this.MemberwiseClone();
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
				if (string.Equals(reader.Name, XmlElementName, StringComparison.OrdinalIgnoreCase))
				{
					reader.Read();
					// Signer and reason follow by position, so they must be written in the same
					// order.
					this.signDate = ObjectSerializer.Instance.Deserialize<DateTime>(reader, "SignDate");
					this.signer = reader.ReadElementContentAsString();
					this.signReason = reader.ReadElementContentAsString();
					this.isValid = reader.ReadElementContentAsBoolean();
					this.isModified = reader.ReadElementContentAsBoolean();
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
				// Element order must match ReadXml: date, signer, reason, IsValid, IsModified.
				writer.WriteStartElement(XmlElementName);
				ObjectSerializer.Instance.Serialize(signDate, writer, "SignDate");
				writer.WriteElementString("Signer", signer);
				writer.WriteElementString("SignReason", signReason);
				XmlUtility.WriteElementString(writer, "IsValid", isValid);
				XmlUtility.WriteElementString(writer, "IsModified", isModified);
				writer.WriteEndElement();
			}

			#endregion ISerializable Members
		}

		#endregion Class PDFSignatureFieldData
	}
}
