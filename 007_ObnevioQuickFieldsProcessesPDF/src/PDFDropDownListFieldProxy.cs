/*
 * Holds one drop-down field's export keys, display values, editable flag and selected value, and
 * carries them between PDF field data, saved XML and batch tokens. The selection is a single
 * string that the base class lets through token resolution and token output only while the field
 * is selected. Resolution overwrites the selection with the resolved text, and output gives an
 * empty string when the PDF did not match.
 */
namespace Obnevio.QuickFields.Processes.PDF
{
    using System.Collections.ObjectModel;
    using System.Xml;
    using Interop.BPINTERFACES10Lib;
    using Obnevio.BatchProcessor.ComponentModel;
    using Obnevio.Serialization;

    /// <summary>
    /// A PDF drop-down list field proxy.
    /// </summary>
    public sealed class PDFDropDownListFieldProxy : PDFFieldProxy
    {
        private bool isEditable;
        /// <summary>
        /// Starts empty and stays empty if no PDF data or XML supplies a selection.
        /// </summary>
        private string fieldValue = string.Empty;
        /// <summary>
        /// Filled from the PDF data's export values, with display values in the field below.
        /// </summary>
        private Collection<string> fieldOptionKeys = new Collection<string>();
        private Collection<string> fieldOptionValues = new Collection<string>();

        public PDFDropDownListFieldProxy()
        {
        }

        public PDFDropDownListFieldProxy(string fieldName, string caption, int page, int tabOrder)
            : base(fieldName, caption, page, tabOrder)
        {
        }

        public string FieldValue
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

        public Collection<string> FieldOptionKeys
        {
            get
            {
                return this.fieldOptionKeys;
            }

            set
            {
                this.fieldOptionKeys = value;
            }
        }

        public Collection<string> FieldOptionValues
        {
            get
            {
                return this.fieldOptionValues;
            }

            set
            {
                this.fieldOptionValues = value;
            }
        }

        public bool IsEditable
        {
            get
            {
                return this.isEditable;
            }

            set
            {
                this.isEditable = value;
            }
        }

        public override PDFFieldType Type
        {
            get
            {
                return PDFFieldType.DropDownList;
            }
        }

        protected override void CloneFieldData(PDFFieldProxy pdfField)
        {
            if (pdfField is PDFDropDownListFieldProxy ddl)
            {
                // Builds new Collection objects over the source's lists instead of reusing the
                // source's Collection instances.
                this.fieldOptionKeys = new Collection<string>(ddl.fieldOptionKeys);
                this.fieldOptionValues = new Collection<string>(ddl.fieldOptionValues);
                this.isEditable = ddl.isEditable;
                this.fieldValue = ddl.fieldValue;
            }
        }

        protected override bool AreFieldValuesEqual(PDFFieldProxy other)
        {
            // Only the selected value counts, so two drop-downs that differ in options or
            // editability but share a selection compare equal.
            return other is PDFDropDownListFieldProxy ddl && this.fieldValue == ddl.fieldValue;
        }

        protected override void ReadFieldDataCore(object fieldData)
        {
            if (fieldData is PDFDropDownListField.PDFDropDownListFieldData ddlFieldData)
            {
                this.fieldOptionKeys = new Collection<string>(ddlFieldData.ExportValues);
                this.fieldOptionValues = new Collection<string>(ddlFieldData.DisplayValues);
                this.isEditable = ddlFieldData.IsEditable;

                // An empty selection keeps the stored value, so a value of "B" loaded from XML
                // survives reading PDF data with no selection.
                if (ddlFieldData.SelectedValue != string.Empty)
                {
                    this.fieldValue = ddlFieldData.SelectedValue;
                }
            }
        }

        protected override void AddTokensCore(ProcessProxy parent)
        {
            parent.AddToken(new Token(this.TokenName, TokenType.String, parent, parent.Name, true));
        }

        protected override void ResolveTokensCore(IBPContext context, IPDFFieldProcess process)
        {
            // Replaces the stored text with its resolved form, so the unresolved token text is not
            // kept for a later call.
            this.fieldValue = process.ResolveToken(context, this.fieldValue);
        }

        protected override void SetTokensCore(IBPTokenManager tokenManager, IPDFFieldProcess process, bool pdfIsMatched)
        {
            // Unmatched PDFs produce an empty token value instead of the stored selection.
            process.CreateToken(tokenManager, this.TokenName, pdfIsMatched ? this.fieldValue : string.Empty);
        }

        public override object FieldData => this.fieldValue;

        #region XML functions

        protected override void ReadFieldDataAndValueXml(XmlReader reader)
        {
            if (string.Equals(reader.Name, PDFFieldProxy.XmlElementData, System.StringComparison.OrdinalIgnoreCase))
            {
                // Moves inside Data; the children below are read strictly in the order the writer
                // emits them.
                reader.Read();
                this.fieldOptionKeys = ObjectSerializer.Instance.Deserialize<Collection<string>>(reader, "fieldOptionKeys");
                this.fieldOptionValues = ObjectSerializer.Instance.Deserialize<Collection<string>>(reader, "fieldOptionValues");
                // ReadElementContentAsBoolean follows xs:boolean, so "true", "false", "1" and "0"
                // are accepted.
                this.isEditable = reader.ReadElementContentAsBoolean();
                // The selection is the last child before the Data end tag that ReadEndElement
                // consumes.
                this.fieldValue = reader.ReadElementContentAsString();
                reader.ReadEndElement();
            }
        }

        protected override void WriteFieldDataAndValueXml(System.Xml.XmlWriter writer, System.IServiceProvider provider)
        {
            writer.WriteStartElement(PDFFieldProxy.XmlElementData);
            // Order here must match ReadFieldDataAndValueXml: keys, values, isEditable, then
            // fieldValue.
            ObjectSerializer.Instance.Serialize<Collection<string>>(this.fieldOptionKeys, writer, "fieldOptionKeys");
            ObjectSerializer.Instance.Serialize<Collection<string>>(this.fieldOptionValues, writer, "fieldOptionValues");
            XmlUtility.WriteElementString(writer, "isEditable", this.isEditable);
            writer.WriteElementString("fieldValue", this.fieldValue);
            writer.WriteEndElement();
        }

        #endregion
    }
}
