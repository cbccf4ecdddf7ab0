using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using iTextSharp.text.pdf;
using O2S.Components.PDFRender4NET.Exceptions;
using System.Xml.Serialization;
using O2S.Components.PDFRender4NET;
using Org.BouncyCastle.X509;


namespace Obnevio.QuickFields.Processes.PDF
{
	/// <summary>
	/// Provides utility methods and properties for PDF.
	/// </summary>
	public static class PDFUtility
	{
		#region Constants
		/// <summary>
		/// Default render dpi for image.
		/// </summary>
		internal const int DefaultImgDpi = 96;

		/// <summary>
		/// Minimum allowed render dpi for image.
		/// </summary>
		internal const int MinimumImgDpi = 72;
		#endregion Constants

		#region Properties: Public static
		/// <summary>
		/// The PDF regex token name.
		/// </summary>
		public static string PDFMatchTokenName
		{
			get { return Resources.PDFMatchTokenName; }
		}

		#endregion Properties: Public static

		#region Methods: Public Static

		/// <summary>
		/// Checks if an exception is about password.
		/// </summary>
		/// <param name="ex">Exception to check.</param>
		/// <returns>True if exception is password related, false otherwise.</returns>
		public static bool IsPasswordError(Exception ex)
		{
			return ex is InvalidPasswordException || ex is BadPasswordException;
		}


		/// <summary>
		/// Gets the first page image of a PDF file.
		/// </summary>
		/// <param name="pdfFile">PDF file for which first page image is retrieved.</param>
		/// <returns>First page image of the PDF file.</returns>
		public static Bitmap GetFirstPageImage(string pdfFile, byte[] password)
		{
			if (!string.IsNullOrEmpty(pdfFile) && File.Exists(pdfFile))
				try
				{
					// Check if file is dynamic XFA and exit early if so.
					PdfReader reader = new PdfReader(pdfFile, password);
					// Only XFA forms without any AcroForm fields are rejected; hybrid forms still
					// render.
					if (reader.AcroFields.Xfa.XfaPresent)
					{
						//XFA form is present in document
						if (reader.AcroFields.Fields.Count == 0)
						{
							//dynamic XFA (no document fields) is not supported
							throw new Exception(Resources.PDF_DynamicXfaNotSupported);
						}
					}
					// The file is opened a second time with the renderer, which draws the page
					// image.
					using (PDFFile pdfFileInJvm = PDFFile.Open(pdfFile, password))
					{
						if (pdfFileInJvm.PageCount > 0)
						{
							// Page indices start at zero; rendering uses 96 dpi.
							return pdfFileInJvm.GetPageImage(0, DefaultImgDpi);
						}
					}
				}
				catch (IOException ex)
				{
					// Only this exact message is turned into a not-a-PDF error; other IO errors
					// are rethrown.
					if (ex.Message == @"PDF header signature not found.")
						throw new Exception(Resources.PDF_NotPDF);
					else
						throw ex;
				}
			// Returns null when the path is empty, the file is missing or it has no pages.
			return null;
		}

		#region PDF Field Display Values

		public static string GetFieldDisplayValue(PDFFieldProxy pdfField)
		{
			string displayValue = string.Empty;
			switch (pdfField.Type)
			{
				case PDFFieldType.TextBox:
					displayValue = GetFieldDisplayValueCore((PDFTextBoxFieldProxy)pdfField);
					break;
				case PDFFieldType.CheckBox:
					displayValue = GetFieldDisplayValueCore((PDFCheckBoxFieldProxy)pdfField);
					break;
				case PDFFieldType.RadioButton:
					displayValue = GetFieldDisplayValueCore((PDFRadioButtonsFieldProxy)pdfField);
					break;
				case PDFFieldType.DropDownList:
					displayValue = GetFieldDisplayValueCore((PDFDropDownListFieldProxy)pdfField);
					break;
				case PDFFieldType.ListBox:
					displayValue = GetFieldDisplayValueCore((PDFListBoxFieldProxy)pdfField);
					break;
				case PDFFieldType.Signature:
					displayValue = GetFieldDisplayValueCore((PDFSignatureFieldProxy)pdfField);
					break;
				case PDFFieldType.PushButton: //n/a
					break;
				case PDFFieldType.Unknown: //n/a
					break;
			}
			return displayValue;
		}

		private static string GetFieldDisplayValueCore(PDFCheckBoxFieldProxy pdfField)
		{
			return Resources.NotApplicable;
		}

		private static string GetFieldDisplayValueCore(PDFDropDownListFieldProxy pdfField)
		{
			// The stored value is an export key; it shows its display text when found, otherwise
			// the raw value.
			int index = pdfField.FieldOptionKeys.IndexOf(pdfField.FieldValue);
			if (index != -1)
				return pdfField.FieldOptionValues[index];
			return pdfField.FieldValue;
		}

		private static string GetFieldDisplayValueCore(PDFListBoxFieldProxy pdfField)
		{
			if (pdfField.MultiSelect)
			{
				Collection<string> values = new Collection<string>();
				// Each selected key maps to its display text, or stays as is when it is not a
				// known option.
				foreach (string valueKey in pdfField.FieldValue)
				{
					int index = pdfField.FieldOptionKeys.IndexOf(valueKey);
					if (index == -1)
						values.Add(valueKey);
					else
						values.Add(pdfField.FieldOptionValues[index]);
				}

				string valueStr = string.Empty;
				foreach (string value in values)
				{
					// Each entry adds a "; " separator, so for "A" and "B" the text is "A; B; "
					// and the cut below leaves "A; B".
					valueStr += value + "; ";
				}

				// Strip off last ";" delimiter.
				if (!string.IsNullOrEmpty(valueStr))
					valueStr = valueStr.Substring(0, valueStr.LastIndexOf(@";"));

				return valueStr;
			}
			else
			{
				// For single select, the first selected value is returned as it is, and only when
				// the field has options.
				if (pdfField.FieldOptionValues.Count > 0 && pdfField.FieldValue != null && pdfField.FieldValue.Count > 0)
					return pdfField.FieldValue[0];

				return string.Empty;
			}
		}

		private static string GetFieldDisplayValueCore(PDFRadioButtonsFieldProxy pdfField)
		{
			return pdfField.FieldValue;
		}

		private static string GetFieldDisplayValueCore(PDFSignatureFieldProxy pdfField)
		{
			return Resources.SignatureFieldData;
		}

		private static string GetFieldDisplayValueCore(PDFTextBoxFieldProxy pdfField)
		{
			return pdfField.FieldValue;
		}
		#endregion PDF Field Display Values

		#region Set PDF field values

		/// <summary>
		/// Set the PDF field value with a specific value.
		/// </summary>
		/// <param name="pdfField">PDF field to set.</param>
		/// <param name="fieldValue">Field value to set. Acceptable types: checkbox - string("On" or "Off"), dropdown - string, listbox - string or List[string], textbox - string.</param>
		public static void SetFieldValue(PDFFieldProxy pdfField, object fieldValue)
		{
			switch (pdfField.Type)
			{
				case PDFFieldType.TextBox:
					SetFieldValueCore((PDFTextBoxFieldProxy)pdfField, fieldValue);
					break;
				case PDFFieldType.CheckBox:
					SetFieldValueCore((PDFCheckBoxFieldProxy)pdfField, fieldValue);
					break;
				case PDFFieldType.RadioButton:
					SetFieldValueCore((PDFRadioButtonsFieldProxy)pdfField, fieldValue);
					break;
				case PDFFieldType.DropDownList:
					SetFieldValueCore((PDFDropDownListFieldProxy)pdfField, fieldValue);
					break;
				case PDFFieldType.ListBox:
					SetFieldValueCore((PDFListBoxFieldProxy)pdfField, fieldValue);
					break;
				case PDFFieldType.Signature:
					SetFieldValueCore((PDFSignatureFieldProxy)pdfField);
					break;
				case PDFFieldType.PushButton:
				default:
					break;
			}
		}

		private static void SetFieldValueCore(PDFCheckBoxFieldProxy pdfField, object fieldValue)
		{
			// A bool sets the check state directly; a string equal to the checked or unchecked
			// text maps to true or false.
			if (fieldValue is bool)
			{
				pdfField.InternalValue = (bool)fieldValue;
			}
			else if (fieldValue is string)
			{
				string value = (string)fieldValue;
				if (value == Resources.PDFCheckBoxFieldValue_Checked)
					pdfField.InternalValue = true;
				else if (value == Resources.PDFCheckBoxFieldValue_Unchecked)
					pdfField.InternalValue = false;
				else
					pdfField.InternalValue = value;
			}
		}

		private static void SetFieldValueCore(PDFDropDownListFieldProxy pdfField, object fieldValue)
		{
			if (fieldValue is string)
				pdfField.FieldValue = (string)fieldValue;
		}

		private static void SetFieldValueCore(PDFListBoxFieldProxy pdfField, object fieldValue)
		{
			// Values of other types are ignored and leave the field unchanged.
			if (fieldValue is List<string>)
				pdfField.FieldValue = new Collection<string>(fieldValue as List<string>);
			else if (fieldValue is string)
			{
				pdfField.FieldValue = new Collection<string>();
				pdfField.FieldValue.Add((string)fieldValue);
			}
		}

		private static void SetFieldValueCore(PDFRadioButtonsFieldProxy pdfField, object fieldValue)
		{
			if (fieldValue is string)
				pdfField.FieldValue = (string)fieldValue;
		}

		private static void SetFieldValueCore(PDFSignatureFieldProxy pdfField)
		{
		}

		private static void SetFieldValueCore(PDFTextBoxFieldProxy pdfField, object fieldValue)
		{
			if (fieldValue is string)
				pdfField.FieldValue = (string)fieldValue;
		}



		#endregion Set PDF field values

		#region Reflection
		/// <summary>
		/// Reads in a xml proxy based on the serialized xml data.
		/// </summary>
		/// <param name="reader">Reader used to retireve the data.</param>
		/// <returns>PDF field proxy based on the proxy serialized.</returns>
		internal static PDFFieldProxy ReadProxyFromXml(XmlReader reader)
		{
			// A missing or unrecognized Type attribute yields Unknown, and the element is skipped.
			PDFFieldType type = XmlUtility.GetAttributeAsEnum<PDFFieldType>(reader, "Type", PDFFieldType.Unknown);
			bool needToRead = true;
			if (type != PDFFieldType.Unknown)
			{
				EnumDesignerAttribute designer = AttributeHelper.GetEnumValueAttribute<EnumDesignerAttribute>(type);
				if (designer != null)
				{
					// The proxy type is named by the enum value's designer attribute and created
					// through its parameterless constructor.
					Type objectType = TypeGetter.GetType(designer.DesignerTypeName);
					if (objectType != null)
					{
						PDFFieldProxy proxy = Activator.CreateInstance(objectType) as PDFFieldProxy;
						if (proxy != null)
						{
							needToRead = false;
							proxy.ReadXml(reader);
						}
						// When the created object is not a proxy, null is returned without
						// advancing the reader.
						return proxy;
					}
				}
			}
			if (needToRead)
				reader.ReadToNextSibling("Field");
			return null;
		}
		#endregion

		/// <summary>
		/// Matches an optional underscore and a run of digits, capturing the digits; in "Name_12"
		/// it captures "12".
		/// </summary>
		public static string DefaultGroupRegex = @"_?(\d+)";
		public static string CheckboxUncheckedValue = "Off";
		#endregion Private methods: Public Static
	}
}
