using System;
using iTextSharp.text.pdf;

namespace Obnevio.QuickFields.Processes.PDF
{
	/// <summary>
	/// Class that represents a PDF push button field.
	/// </summary>
	[Serializable]
	public class PDFPushButtonField : PDFField
	{
		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="fieldName">The push button field name.</param>
		/// <param name="fieldPositions">The field position.</param>
		/// <param name="item">PDF item.</param>
		public PDFPushButtonField(string fieldName, float[] fieldPositions, AcroFields.Item item)
			: base(fieldName, fieldPositions, item)
		{
			this.Type = PDFFieldType.PushButton;
		}

		#endregion Constructor

		#region Methods: Protected

		/// <summary>
		/// Push buttons carry no value, so there is nothing to fill and the call always reports
		/// success.
		/// </summary>
		protected override bool FillFieldValueCore(AcroFields acroFields)
		{
			return true;
		}

		#endregion
	}
}
