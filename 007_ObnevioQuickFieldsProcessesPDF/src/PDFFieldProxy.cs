/*
 * Supplies the identity shared by every PDF field proxy (name, caption, page, tab order), a
 * selected flag and the token name used for batch tokens. Its public token methods check the
 * selected flag and then call an abstract Core method that each field type implements, so
 * unselected fields neither add, resolve nor set tokens. Cloning goes through the factory to get
 * the same concrete type, and then the subclass copies its own data. XML reading and writing
 * handle the common children in a fixed order and hand the Data element to the subclass. A nested
 * Comparer orders proxies by caption, token name or page and tab order.
 */
namespace Obnevio.QuickFields.Processes.PDF
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using Interop.BPINTERFACES10Lib;
    using Obnevio.BatchProcessor.ComponentModel;
    using Obnevio.Serialization;

    /// <summary>
    /// An abstract class to store PDF field information.
    /// </summary>
    public abstract class PDFFieldProxy : ICloneable, IEquatable<PDFFieldProxy>
    {
        /// <summary>
        /// Element and attribute names shared with the collection's XML code.
        /// </summary>
        public const string XmlElementName = "Field";
        public const string XmlAttributeType = "Type";
        protected const string XmlElementData = "Data";
        public const string XmlAttributeId = "Id";

        private string name = string.Empty;
        /// <summary>
        /// Stays at -1 for proxies made with the parameterless constructor and for XML that has no
        /// Order element.
        /// </summary>
        private int tabOrder = -1;
        private int page;
        private string caption = string.Empty;
        /// <summary>
        /// Gates every token operation below.
        /// </summary>
        private bool selected;
        private string tokenName = string.Empty;

        protected PDFFieldProxy()
        {
        }

        protected PDFFieldProxy(string fieldName, string caption, int page, int tabOrder)
        {
            this.name = fieldName;
            this.caption = caption;
            // Names the token after the caption until TokenName is changed.
            this.tokenName = caption;
            this.page = page;
            this.tabOrder = tabOrder;
        }

        public int Page
        {
            get
            {
                return this.page;
            }
        }

        public int TabOrder
        {
            get
            {
                return this.tabOrder;
            }
        }

        public string Caption
        {
            get
            {
                return this.caption;
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                this.name = value;
            }
        }

        public string TokenName
        {
            get
            {
                return this.tokenName;
            }

            set
            {
                this.tokenName = value;
            }
        }

        public bool Selected
        {
            get
            {
                return this.selected;
            }

            set
            {
                this.selected = value;
            }
        }

        public abstract PDFFieldType Type { get; }

        public abstract object FieldData { get; }

        public void ReadFieldData(object fieldData)
        {
            // Null is dropped here, so ReadFieldDataCore implementations never see null.
            if (fieldData != null)
            {
                this.ReadFieldDataCore(fieldData);
            }
        }

        protected abstract void ReadFieldDataCore(object fieldData);

        public void AddTokens(Obnevio.BatchProcessor.ComponentModel.ProcessProxy parent)
        {
            // Unselected fields add no token to the process.
            if (parent == null || !this.selected)
            {
                return;
            }

            this.AddTokensCore(parent);
        }

        protected abstract void AddTokensCore(Obnevio.BatchProcessor.ComponentModel.ProcessProxy parent);

        public void SetTokens(IBPTokenManager tokenManager, IPDFFieldProcess process, bool pdfIsMatched)
        {
            // Unselected fields are skipped, and tokenManager and process are passed on as given.
            if (!this.selected)
            {
                return;
            }

            this.SetTokensCore(tokenManager, process, pdfIsMatched);
        }

        protected abstract void SetTokensCore(IBPTokenManager tokenManager, IPDFFieldProcess process, bool pdfIsMatched);

        public void ResolveTokens(IBPContext context, IPDFFieldProcess process)
        {
            if (selected)
            {
                this.ResolveTokensCore(context, process);
            }
        }

        protected abstract void ResolveTokensCore(IBPContext context, IPDFFieldProcess process);

        public PDFFieldProxy Clone()
        {
            // The factory builds the same concrete type from Type, whose constructor sets
            // tokenName to the caption; the copies below must come after it to restore the real
            // selection and token name.
            var cloned = PDFFieldProxyFactory.CreatePDFFieldProxy(
                this.name,
                this.caption,
                this.Type,
                this.page,
                this.tabOrder);
            cloned.selected = this.selected;
            cloned.tokenName = this.tokenName;
            // Subclass data is copied last, onto the fresh instance.
            cloned.CloneFieldData(this);
            return cloned;
        }

        protected abstract void CloneFieldData(PDFFieldProxy pdfField);

        #region XML functions

        public void ReadXml(System.Xml.XmlReader reader)
        {
            // When the reader is not on a Field element nothing is consumed; the Type attribute is
            // not read here.
            if (string.Equals(reader.Name, PDFFieldProxy.XmlElementName, System.StringComparison.OrdinalIgnoreCase))
            {
                reader.Read();
                // Children are read by position: Caption, Name, Page, optional Order, Selected,
                // TokenName, then the subclass Data.
                this.caption = reader.ReadElementContentAsString();
                this.name = reader.ReadElementContentAsString();
                this.page = reader.ReadElementContentAsInt();
                if (reader.Name == "Order")
                {
                    this.tabOrder = reader.ReadElementContentAsInt();
                }

                this.selected = reader.ReadElementContentAsBoolean();
                this.tokenName = reader.ReadElementContentAsString();
                this.ReadFieldDataAndValueXml(reader);
                // Consumes the Field end tag after the subclass has consumed its own Data element.
                reader.ReadEndElement();
            }
        }

        protected abstract void ReadFieldDataAndValueXml(System.Xml.XmlReader reader);

        public void WriteXml(System.Xml.XmlWriter writer, System.IServiceProvider provider)
        {
            writer.WriteStartElement(PDFFieldProxy.XmlElementName);
            // The Type attribute records the concrete field type next to the children.
            writer.WriteAttributeString(PDFFieldProxy.XmlAttributeType, this.Type.ToString());
            writer.WriteElementString("Caption", this.caption);
            writer.WriteElementString("Name", this.name);
            XmlUtility.WriteElementString(writer, "Page", this.page);
            // Emits the same order ReadXml reads, including the Order element that ReadXml treats
            // as optional.
            XmlUtility.WriteElementString(writer, "Order", this.tabOrder);
            XmlUtility.WriteElementString(writer, "Selected", this.selected);
            writer.WriteElementString("TokenName", this.tokenName);
            this.WriteFieldDataAndValueXml(writer, provider);
            writer.WriteEndElement();
        }

        protected abstract void WriteFieldDataAndValueXml(System.Xml.XmlWriter writer, System.IServiceProvider provider);

        #endregion

        #region Implement ICloneable for PDF field proxy

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        #region Implement IEquatable for PDF field proxy

        public bool Equals(PDFFieldProxy other)
        {
            if (other == null)
            {
                return false;
            }

            // string.Equals compares ordinally and case-sensitively, and the subclass comparison
            // runs only after every common field matches.
            return string.Equals(this.name, other.name)
                && string.Equals(this.caption, other.caption)
                && string.Equals(this.tokenName, other.tokenName)
                && this.selected == other.selected
                && this.tabOrder == other.tabOrder
                && this.page == other.page
                && this.AreFieldValuesEqual(other);
        }

        /// <summary>
        /// Field types that do not override this compare only on the common fields.
        /// </summary>
        protected virtual bool AreFieldValuesEqual(PDFFieldProxy other)
        {
            return true;
        }

        #endregion

        #region Comparer

        public class Comparer : IComparer<PDFFieldProxy>
        {
            private PDFFieldProxyCompareOptions option;

            public Comparer(PDFFieldProxyCompareOptions option)
            {
                this.option = option;
            }

            #region IComparer<PDFFieldProxy> Members

            public int Compare(PDFFieldProxy item1, PDFFieldProxy item2)
            {
                // Delegates to the static CompareField with the option chosen at construction.
                return Comparer.CompareField(item1, item2, this.option);
            }

            public static int CompareField(PDFFieldProxy item1, PDFFieldProxy item2, PDFFieldProxyCompareOptions option)
            {
                // Nulls sort before any proxy, and two nulls are equal.
                if (item1 == null)
                {
                    return item2 == null ? 0 : -1;
                }

                if (item2 == null)
                {
                    return 1;
                }

                switch (option)
                {
                    // An unknown option falls back to caption order.
                    default:
                    case PDFFieldProxyCompareOptions.FieldCaption:
                        // StringSort ranks hyphens and apostrophes as symbols ahead of letters and
                        // digits, using the current culture's rules.
                        return CultureInfo.CurrentCulture.CompareInfo.Compare(item1.Caption, item2.Caption, CompareOptions.StringSort);

                    case PDFFieldProxyCompareOptions.FieldTokenName:
                        return CultureInfo.CurrentCulture.CompareInfo.Compare(item1.TokenName, item2.TokenName, CompareOptions.StringSort);

                    case PDFFieldProxyCompareOptions.FieldTabOrder:
                        // Sorts by page, then tab order, then name; page 1 with tab 5 comes before
                        // page 2 with tab 0, because 1 - 2 = -1.
                        if (item1.page != item2.Page)
                        {
                            return item1.page - item2.page;
                        }
                        else if (item1.tabOrder != item2.tabOrder)
                        {
                            return item1.tabOrder - item2.tabOrder;
                        }
                        else
                        {
                            return CultureInfo.CurrentCulture.CompareInfo.Compare(item1.Name, item2.Name, CompareOptions.StringSort);
                        }
                }
            }

            #endregion
        }

        #endregion
    }
}
