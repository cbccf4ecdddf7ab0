/*
 * Holds one list box field's export keys, display values, selected values and multi-select flag,
 * and moves them between PDF field data, saved XML and batch tokens. Tokens are registered as
 * string arrays. A single stored value is treated as token text and resolved into one or several
 * selections, depending on the multi-select flag. The output is a single-value token for exactly
 * one selection and a multi-value token otherwise.
 */
namespace Obnevio.QuickFields.Processes.PDF
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using Interop.BPINTERFACES10Lib;
    using Obnevio.BatchProcessor.ComponentModel;
    using Obnevio.Serialization;

    /// <summary>
    /// A PDF list box field proxy.
    /// </summary>
    public sealed class PDFListBoxFieldProxy : PDFFieldProxy
    {
        private bool multiSelect;
        /// <summary>
        /// Selected values; empty until PDF data or XML supplies a selection.
        /// </summary>
        private Collection<string> fieldValue = new Collection<string>();
        private Collection<string> fieldOptionKeys = new Collection<string>();
        private Collection<string> fieldOptionValues = new Collection<string>();

        public PDFListBoxFieldProxy()
        {
        }

        public PDFListBoxFieldProxy(string fieldName, string caption, int page, int tabOrder)
            : base(fieldName, caption, page, tabOrder)
        {
        }

        public override PDFFieldType Type
        {
            get
            {
                return PDFFieldType.ListBox;
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "This property has both getter and setter.")]
        public Collection<string> FieldValue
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

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "This property has both getter and setter.")]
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

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "This property has both getter and setter.")]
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

        public bool MultiSelect
        {
            get
            {
                return this.multiSelect;
            }

            set
            {
                this.multiSelect = value;
            }
        }

        protected override void CloneFieldData(PDFFieldProxy pdfField)
        {
            if (pdfField is PDFListBoxFieldProxy listBox)
            {
                this.fieldOptionKeys = new Collection<string>(listBox.fieldOptionKeys);
                this.fieldOptionValues = new Collection<string>(listBox.fieldOptionValues);
                this.fieldValue = new Collection<string>(listBox.fieldValue);
                this.multiSelect = listBox.MultiSelect;
            }
        }

        protected override bool AreFieldValuesEqual(PDFFieldProxy other)
        {
            // Compares selections in order, so ["A","B"] and ["B","A"] differ; options and the
            // multi-select flag are ignored.
            if (!(other is PDFListBoxFieldProxy listBox) || this.fieldValue.Count != listBox.fieldValue.Count)
            {
                return false;
            }

            for (int i = 0; i < this.fieldValue.Count; i++)
            {
                if (this.fieldValue[i] != listBox.fieldValue[i])
                {
                    return false;
                }
            }

            return true;
        }

        protected override void ReadFieldDataCore(object fieldData)
        {
            if (fieldData is PDFListBoxField.PDFListBoxFieldData listBoxData)
            {
                this.fieldOptionKeys = new Collection<string>(listBoxData.ExportValues);
                this.fieldOptionValues = new Collection<string>(listBoxData.DisplayValues);
                // The selection is replaced only when the first selected value is non-empty, so a
                // PDF with no selection keeps a selection loaded earlier.
                if (listBoxData.SelectedValues.Count > 0 && listBoxData.SelectedValues[0] != string.Empty)
                {
                    this.fieldValue = new Collection<string>(listBoxData.SelectedValues);
                }

                // The same object as listBoxData, cast again.
                this.multiSelect = ((PDFListBoxField.PDFListBoxFieldData)fieldData).IsMultiSelect;
            }
        }

        protected override void AddTokensCore(ProcessProxy parent)
        {
            // The combined flags declare an array of strings.
            parent.AddToken(new Token(this.TokenName, TokenType.Array | TokenType.String, parent, parent.Name, true));
        }

        protected override void ResolveTokensCore(IBPContext context, IPDFFieldProcess process)
        {
            // Only a single stored value is treated as token text; with zero or several values
            // nothing is resolved.
            if (this.fieldValue.Count == 1)
            {
                if (!this.multiSelect)
                {
                    var newValue = process.ResolveToken(context, this.fieldValue[0]);

                    // Clears and refills the same Collection object instead of assigning a new
                    // one.
                    this.fieldValue.Clear();

                    this.fieldValue.Add(newValue);
                }
                else
                {
                    // In multi-select mode the document's token manager can expand one expression
                    // into several selections, and a new Collection replaces the old one.
                    var tokenResolver = new BPTokenResolver(context.Document.GetTokenManager());
                    var values = tokenResolver.ResolveTokensToArray(this.fieldValue[0]);
                    this.fieldValue = new Collection<string>(values);
                }
            }
        }

        protected override void SetTokensCore(IBPTokenManager tokenManager, IPDFFieldProcess process, bool pdfIsMatched)
        {
            // Unmatched PDFs get one empty string value, even for multi-select fields.
            if (!pdfIsMatched)
            {
                process.CreateToken(tokenManager, this.TokenName, string.Empty);
                return;
            }

            // Exactly one value gives a plain token; zero or several values go out as a
            // multi-value token, empty for zero.
            if (this.fieldValue.Count == 1)
            {
                process.CreateToken(tokenManager, this.TokenName, this.fieldValue[0]);
            }
            else
            {
                var values = new List<object>(this.fieldValue.Cast<object>());
                process.AddMVToken(tokenManager, this.TokenName, values);
            }
        }

        /// <summary>
        /// Hands out the live collection, not a copy.
        /// </summary>
        public override object FieldData => this.fieldValue;

        #region XML functions

        protected override void ReadFieldDataAndValueXml(System.Xml.XmlReader reader)
        {
            if (string.Equals(reader.Name, PDFFieldProxy.XmlElementData, System.StringComparison.OrdinalIgnoreCase))
            {
                // Moves inside Data; the children are read strictly in the order
                // WriteFieldDataAndValueXml writes them.
                reader.Read();
                this.fieldOptionKeys = ObjectSerializer.Instance.Deserialize<Collection<string>>(reader, "fieldOptionKeys");
                this.fieldOptionValues = ObjectSerializer.Instance.Deserialize<Collection<string>>(reader, "fieldOptionValues");
                this.fieldValue = ObjectSerializer.Instance.Deserialize<Collection<string>>(reader, "fieldValue");
                this.multiSelect = reader.ReadElementContentAsBoolean();
                reader.ReadEndElement();
            }
        }

        protected override void WriteFieldDataAndValueXml(System.Xml.XmlWriter writer, System.IServiceProvider provider)
        {
            writer.WriteStartElement(PDFFieldProxy.XmlElementData);
            ObjectSerializer.Instance.Serialize<Collection<string>>(this.fieldOptionKeys, writer, "fieldOptionKeys");
            ObjectSerializer.Instance.Serialize<Collection<string>>(this.fieldOptionValues, writer, "fieldOptionValues");
            // Order must stay keys, values, selection, then the MultiSelect flag to match the
            // reader.
            ObjectSerializer.Instance.Serialize<Collection<string>>(this.fieldValue, writer, "fieldValue");
            XmlUtility.WriteElementString(writer, "MultiSelect", this.multiSelect);
            writer.WriteEndElement();
        }

        #endregion
    }
}
