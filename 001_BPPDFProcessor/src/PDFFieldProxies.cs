using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using Interop.BPINTERFACES10Lib;
using System.Globalization;
using System.Security.Cryptography;
using Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.RepositoryAccess;
using Obnevio.RepositoryAccess.ComponentModel;
using Obnevio.RepositoryAccess.WrapperProviders;
using Obnevio.Serialization;
using O2S.Components.PDFRender4NET;
using Obnevio.PdfServices;
using Obnevio.PdfServices.Models;

namespace BPPDFProcessor
{
    /// <summary>
    /// A collection of fields in proxy type for the PDFField.
    /// </summary>
    internal class PDFFieldProxyCollection : List<PDFFieldProxy>, ICloneable, IEquatable<PDFFieldProxyCollection>
    {
        public const string XmlElementName = "Fields";
        public const string XmlAttributeIsMatched = "IsMatched";

        private bool isMatched;

        /// <summary>
        /// Creates a new instance of the PDFFieldProxyCollection class.
        /// </summary>
        public PDFFieldProxyCollection()
            : base()
        { }

        /// <summary>
        /// Creates a new instance of the PDFFieldProxyCollection class by copying all the
        /// proxies from the specified collection of PDFField.
        /// </summary>
        /// <param name="fieldsToCopy">The collection of PDFField that will be copied.</param>
        public PDFFieldProxyCollection(PDFFieldCollection fieldsToCopy)
            : base(fieldsToCopy != null ? fieldsToCopy.Count : 0)
        {
            // A null source gives an empty collection; the capacity above is zero in that case.
            if (fieldsToCopy == null)
            {
                return;
            }
            foreach (PDFField field in fieldsToCopy)
            {
                // The factory returns null for a field type it does not handle, and the next line
                // calls into the result.
                PDFFieldProxy proxy = PDFFieldProxyFactory.CreatePDFFieldProxy(field.Name, field.Caption, field.Type, field.Page, field.TabOrder);
                proxy.ReadFieldData(field.FieldData);
                this.Add(proxy);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the pdf was matched with the template or not.
        /// </summary>
        public bool IsMatched
        {
            get
            {
                return isMatched;
            }
            set
            {
                isMatched = value;
            }
        }

        /// <summary>
        /// Reads the field data of the proxies from the PDF fields with the same names.
        /// </summary>
        /// <param name="otherFields">The PDF fields that data will be read from.</param>
        public void ReadDataFromPDFFields(PDFFieldCollection otherFields)
        {
            // A proxy with no same-named field keeps its current data.
            foreach (PDFFieldProxy proxy in this)
            {
                foreach (PDFField field in otherFields)
                {
                    // This lookup uses an ordinal, case-sensitive comparison, unlike
                    // MatchToPDFFields. Only the first field with the exact name is read.
                    if (string.Equals(field.Name, proxy.Name))
                    {
                        proxy.ReadFieldData(field.FieldData);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Checks whether every proxy has a PDF field with the same name, ignoring case.
        /// </summary>
        /// <param name="otherFields">The PDF fields to match against.</param>
        /// <returns>True if all proxies were matched, otherwise false.</returns>
        public bool MatchToPDFFields(PDFFieldCollection otherFields)
        {
            // The flag is reset on every call and holds only the latest result. An empty proxy
            // collection always counts as matched.
            isMatched = true;
            HashSet<string> fieldNames = new HashSet<string>();
            foreach (string fieldName in otherFields.FieldsName)
            {
                // Names are lowered with the invariant culture on both sides, so "Name" and "NAME"
                // match regardless of the current culture.
                fieldNames.Add(fieldName.ToLowerInvariant());
            }
            foreach (PDFFieldProxy proxy in this)
            {
                string proxyName = proxy.Name.ToLowerInvariant();
                if (!fieldNames.Contains(proxyName))
                {
                    isMatched = false;
                    // The first proxy with no matching PDF field makes the whole template
                    // unmatched, so there is no need to check the rest.
                    break;
                }
            }
            return isMatched;
        }

        /// <summary>
        /// Resolves the token names if the given context is not null.
        /// </summary>
        /// <param name="context">The context that contains token to token names map table.</param>
        public void ResolveTokens(IBPContext context, ReadPDFProcess process)
        {
            // Without both a context and a process there is nothing to resolve against, so the
            // proxies are left untouched.
            if (context == null || process == null)
            {
                return;
            }
            foreach (PDFFieldProxy proxy in this)
            {
                proxy.ResolveTokens(context, process);
            }
        }

        /// <summary>
        /// Sets the tokens corresponding to internal fields.
        /// </summary>
        /// <param name="tokenManager">The token manager that contains token to value map table.</param>
        public void SetTokens(IBPTokenManager tokenManager, ReadPDFProcess process)
        {
            // Without a token manager no tokens are published.
            if (tokenManager == null)
            {
                return;
            }
            foreach (PDFFieldProxy proxy in this)
            {
                // The collection's match flag is passed to every proxy, so after a failed match
                // each selected proxy publishes empty values instead of stale ones.
                proxy.SetTokens(tokenManager, process, this.isMatched);
            }
        }

        /// <summary>
        /// Sorts fields in this collection by the specified option.
        /// </summary>
        /// <param name="option">The option specifies how to sort fields.</param>
        public void Sort(PDFFieldProxyCompareOptions option)
        {
            // The comparer handles null entries, placing them first.
            base.Sort(new PDFFieldProxy.Comparer(option));
        }

        #region ICloneable Members

        /// <summary>
        /// Creates a deep copy of this collection.
        /// </summary>
        /// <returns>A strongly typed copy of this collection.</returns>
        public PDFFieldProxyCollection Clone()
        {
            PDFFieldProxyCollection collection = new PDFFieldProxyCollection();
            // The clone keeps the match flag as well as deep copies of every proxy, so the two
            // collections compare and publish the same way.
            collection.isMatched = this.isMatched;
            foreach (PDFFieldProxy proxy in this)
            {
                collection.Add(proxy.Clone());
            }
            return collection;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        /// <summary>
        /// Reads the settings from the specified xml reader.
        /// </summary>
        /// <param name="reader">The xml reader that data will be read from.</param>
        /// <exception cref="System.Xml.XmlException">Error occurs when reading data.</exception>
        public void ReadXml(XmlReader reader)
        {
            // Existing proxies are dropped first, so reading replaces the contents rather than
            // appending. If the reader is not on a Fields element, the collection ends up empty.
            Clear();

            if (string.Equals(reader.Name, PDFFieldProxyCollection.XmlElementName, StringComparison.OrdinalIgnoreCase))
            {
                //Read attributes
                this.isMatched = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeIsMatched, false);

                //Read values
                bool isEmptyElement = reader.IsEmptyElement;
                // IsEmptyElement must be read before Read moves past the start tag. A self-closing
                // Fields element has no end tag to consume.
                reader.Read();
                if (!isEmptyElement)
                {
                    // Each pass must leave the reader on the next Field or on the closing Fields
                    // tag. The loop stops only on an element named Fields, which is the end tag
                    // here.
                    do
                    {
                        // Entries that do not produce a proxy are skipped.
                        PDFFieldProxy child = PDFUtility.ReadProxyFromXml(reader);
                        if (child != null)
                        {
                            this.Add(child);
                        }
                        //Check whether has reached the EndElement(the starting one when it's called)
                    } while (!string.Equals(reader.Name, PDFFieldProxyCollection.XmlElementName, StringComparison.OrdinalIgnoreCase));
                    // This consumes the closing Fields tag so the caller continues after the
                    // collection.
                    reader.ReadEndElement();
                }
            }
        }

        /// <summary>
        /// Writes the settings to the specified xml writer.
        /// </summary>
        /// <param name="writer">The xml writer that data will be written to.</param>
        /// <exception cref="System.Xml.XmlException">Error occurs when writing data.</exception>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            //Writes starting element
            writer.WriteStartElement(PDFFieldProxyCollection.XmlElementName);

            //Writes attribute
            XmlUtility.WriteAttributeString(writer, XmlAttributeIsMatched, this.isMatched);

            //Writes values
            foreach (PDFFieldProxy proxy in this)
            {
                //Use the same name for all proxies since we will get the actual type when reading back
                proxy.WriteXml(writer, provider);
            }

            //Writes ending element
            writer.WriteEndElement();
        }

        #region IEquatable<PDFFieldProxyCollection> Members

        public bool Equals(PDFFieldProxyCollection other)
        {
            // Equality depends on order: the same proxies in a different order are unequal. Sort
            // both collections the same way first if order should not matter.
            if(other == null || this.Count != other.Count)
            {
                return false;
            }

            for(int i = 0; i < this.Count; i++)
            {
                PDFFieldProxy thisProxy = this[i];
                PDFFieldProxy otherProxy = other[i];
                if(!thisProxy.Equals(otherProxy))
                {
                    return false;
                }
            }

            return true;
        }

        #endregion
    }

    /// <summary>
    /// Contains the fields in a PDF-combobox.
    /// </summary>
    public sealed class PDFDropDownListFieldProxy : PDFFieldProxy
    {
        // fields
        private Collection<string> fieldOptionKeys = new Collection<string>();
        private Collection<string> fieldOptionValues = new Collection<string>();
        private string fieldValue = string.Empty; // default is empty string
        private bool isEditable;

        // constructors
        /// <summary>
        /// Constructs a plain PDFDropDownListFieldProxy.
        /// </summary>
        public PDFDropDownListFieldProxy() : base() { }

        /// <summary>
        /// Constructs a PDFDropDownListFieldProxy.
        /// </summary>
        /// <param name="fieldName">The internal field name.</param>
        /// <param name="caption">The caption on the field.</param>
        /// <param name="page">The page index of the field.</param>
        /// <param name="tabOrder">The order of the field.</param>
        public PDFDropDownListFieldProxy(string fieldName, string caption, int page, int tabOrder)
            : base(fieldName, caption, page, tabOrder)
        { }

        // public methods
        /// <summary>
        /// Obtains the value of the Value property.
        /// </summary>
        public string FieldValue
        {
            get { return fieldValue; }
            set { fieldValue = value; }
        }

        /// <summary>
        /// The export values.
        /// </summary>
        public Collection<string> FieldOptionKeys
        {
            get { return fieldOptionKeys; }
            set { fieldOptionKeys = value; }
        }

        /// <summary>
        /// The display values.
        /// </summary>
        public Collection<string> FieldOptionValues
        {
            get { return fieldOptionValues; }
            set { fieldOptionValues = value; }
        }

        /// <summary>
        /// Flags how a user may change the contents of this field.
        /// </summary>
        public bool IsEditable
        {
            get { return isEditable; }
            set { isEditable = value; }
        }

        /// <inheritdoc />
        public override PDFFieldType Type => PDFFieldType.DropDownList;

        /// <inheritdoc />
        protected override void CloneFieldData(PDFFieldProxy pdfField)
        {
            if (pdfField is PDFDropDownListFieldProxy)
            {
                PDFDropDownListFieldProxy field = (PDFDropDownListFieldProxy)pdfField;
                // The option lists are copied into new collections, so later changes to the clone
                // do not affect the source.
                fieldOptionKeys = new Collection<string>(field.fieldOptionKeys);
                fieldOptionValues = new Collection<string>(field.fieldOptionValues);
                isEditable = field.isEditable;
                fieldValue = field.fieldValue;
            }
        }

        /// <inheritdoc />
        protected override bool AreFieldValuesEqual(PDFFieldProxy other)
        {
            // Only the selected value is compared; option lists and the editable flag do not
            // affect equality.
            return other is PDFDropDownListFieldProxy proxy && fieldValue == proxy.fieldValue;
        }

        /// <inheritdoc />
        protected override void ReadFieldDataCore(object fieldData)
        {
            if (fieldData is PDFDropDownListField.PDFDropDownListFieldData data)
            {
                fieldOptionKeys = new Collection<string>(data.ExportValues);
                fieldOptionValues = new Collection<string>(data.DisplayValues);
                isEditable = data.IsEditable;
                // A blank selection in the PDF leaves the current value in place, so a value set
                // in the template or read earlier survives. Only a non-empty selection replaces
                // it.
                if (data.SelectedValue != string.Empty)
                {
                    fieldValue = data.SelectedValue;
                }
            }
        }

        /// <inheritdoc />
        protected override void ResolveTokensCore(IBPContext context, ReadPDFProcess process)
        {
            // The value may hold token text, which is replaced with its resolved value.
            fieldValue = process.ResolveToken(context, fieldValue);
        }

        /// <inheritdoc />
        protected override void SetTokensCore(IBPTokenManager tokenManager, ReadPDFProcess process, bool pdfIsMatched)
        {
            //When an element is empty, the token should be set to empty
            process.CreateToken(tokenManager, TokenName, pdfIsMatched ? fieldValue : string.Empty);
        }

        /// <inheritdoc />
        public override object FieldData
        {
            get { return fieldValue; }
        }

        /// <inheritdoc />
        protected override void ReadFieldDataAndValueXml(XmlReader reader)
        {
            if (string.Equals(reader.Name, PDFFieldProxy.XmlElementData, StringComparison.OrdinalIgnoreCase))
            {
                //Read values
                reader.Read();
                // These values are read by position and must follow the write order: keys, values,
                // the editable flag, then the selected value. The element names of the last two
                // are not checked.
                fieldOptionKeys = ObjectSerializer.Instance.Deserialize<Collection<string>>(reader, "fieldOptionKeys");
                fieldOptionValues = ObjectSerializer.Instance.Deserialize<Collection<string>>(reader, "fieldOptionValues");
                isEditable = reader.ReadElementContentAsBoolean();
                fieldValue = reader.ReadElementContentAsString();
                // This consumes the closing Data tag so the base reader can then consume the Field
                // end tag.
                reader.ReadEndElement();
            }
        }

        /// <inheritdoc />
        protected override void WriteFieldDataAndValueXml(XmlWriter writer, IServiceProvider provider)
        {
            //Writes starting element
            writer.WriteStartElement(XmlElementData);

            //Writes values
            ObjectSerializer.Instance.Serialize<Collection<string>>(fieldOptionKeys, writer, "fieldOptionKeys");
            ObjectSerializer.Instance.Serialize<Collection<string>>(fieldOptionValues, writer, "fieldOptionValues");
            // The element name here is not checked on read; only its position matters.
            XmlUtility.WriteElementString(writer, "isEditable", isEditable);
            writer.WriteElementString("fieldValue", fieldValue);

            //Writes ending element
            writer.WriteEndElement();

        }
    }

    /// <summary>
    ///  The base class that all PDF fields proxy must derive from.
    /// </summary>
    public abstract partial class PDFFieldProxy : ICloneable, IEquatable<PDFFieldProxy>
    {
        // constructors
        /// <summary>
        /// Constructs a PDFFieldProxy.
        /// </summary>
        protected PDFFieldProxy() { }

        /// <summary>
        /// Constructs a PDFFieldProxy.
        /// </summary>
        /// <param name="fieldName">The internal field name.</param>
        /// <param name="caption">The caption of the field.</param>
        /// <param name="page">The page index of the field.</param>
        /// <param name="tabOrder">The order of the field.</param>
        protected PDFFieldProxy(string fieldName, string caption, int page, int tabOrder)
        {
            // The token name starts as the caption, and Clone and ReadXml overwrite it afterwards.
            name = fieldName;
            this.caption = caption;
            tokenName = caption;
            this.page = page;
            this.tabOrder = tabOrder;
        }

        // variables
        /// <summary>
        /// The key for the field proxy element in component's settings.
        /// </summary>
        public const string XmlElementName = "Field";

        /// <summary>
        /// The key for the field proxy type's attribute in component's settings.
        /// </summary>
        public const string XmlAttributeType = "Type";

        /// <summary>
        /// The key for the field proxy data element in component's settings.
        /// </summary>
        protected const string XmlElementData = "Data";

        /// <summary>
        /// The key for the field proxy id's attribute in component's settings.
        /// </summary>
        public const string XmlAttributeId = "Id";

        private int page;
        /// <summary>
        /// A tab order of -1 marks a proxy whose order was never given.
        /// </summary>
        private int tabOrder = -1;
        private string caption = string.Empty;
        private string name = string.Empty;
        private bool selected;
        private string tokenName = string.Empty;

        // public methods

        /// <summary>
        /// The info on the pdf page that contains this field.
        /// </summary>
        public int Page
        {
            get { return page; }
        }

        /// <summary>
        /// The tab order of this field.
        /// </summary>
        public int TabOrder
        {
            get { return tabOrder; }
        }

        /// <summary>
        /// Gets the caption on a PDF field.
        /// </summary>
        public string Caption
        {
            get { return caption; }
        }

        /// <summary>
        /// Gets or sets the full name of the PDF field.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Gets or sets the token name of the proxy
        /// </summary>
        public string TokenName
        {
            get { return tokenName; }
            set { tokenName = value; }
        }

        /// <summary>
        /// Gets the type of a PDF field
        /// </summary>
        public abstract PDFFieldType Type { get; }

        /// <summary>
        /// Gets whether the proxy will be treated as a Token in BP or not.
        /// </summary>
        public bool Selected
        {
            get { return selected; }
            set { selected = value; }
        }

        /// <summary>
        /// Obtains the value of the FieldData property in specific field type.
        /// For example, a PDFTextBoxFieldProxy implementing this property would return text box field data.
        /// </summary>
        public abstract object FieldData
        {
            get;
        }

        /// <summary>
        /// Reads the specified data from and into this object.
        /// </summary>
        /// <param name="fieldData"> The source data to read.</param>
        public void ReadFieldData(object fieldData)
        {
            if (fieldData != null)
            {
                ReadFieldDataCore(fieldData);
            }
        }

        /// <summary>
        /// This method will create tokens with names as the Key and values as the Values.
        /// </summary>
        /// <param name="tokenManager">The tokenManager that will hold the token names and values.</param>
        /// <param name="process">The process that contains the token manager.</param>
        /// <param name="pdfIsMatched">If the template and the PDF matched.</param>
        public void SetTokens(IBPTokenManager tokenManager, ReadPDFProcess process, bool pdfIsMatched)
        {
            // Proxies that are not selected publish no token at all, not even an empty one.
            if (!selected)
            {
                return;
            }
            SetTokensCore(tokenManager, process, pdfIsMatched);
        }

        /// <summary>
        /// This method will resolve the tokens in the proxy.
        /// </summary>
        /// <param name="context">The context that contains the map table.</param>
        /// <param name="process">The process that contains the context.</param>
        public void ResolveTokens(IBPContext context, ReadPDFProcess process)
        {
            // Only selected proxies have their values resolved; the others keep their text
            // unchanged.
            if (selected)
            {
                ResolveTokensCore(context, process);
            }
        }

        /// <summary>
        /// Deep copies this instance.
        /// </summary>
        /// <returns> A deep copy of this object.</returns>
        public PDFFieldProxy Clone()
        {
            // Recreating through the factory gives the clone the same subclass. Selected and token
            // name are copied afterwards because the constructor sets the token name from the
            // caption.
            PDFFieldProxy clone = PDFFieldProxyFactory.CreatePDFFieldProxy(name, caption, Type, page, tabOrder);
            clone.selected = this.selected;
            clone.tokenName = this.tokenName;
            // The subclass copy runs last, so it can rely on the shared properties already being
            // set.
            clone.CloneFieldData(this);
            return clone;
        }

        /// <summary>
        /// Reads the specific data of the field into this instance.
        /// </summary>
        /// <param name="fieldData">The source data to read.</param>
        protected abstract void ReadFieldDataCore(object fieldData);
        /// <summary>
        /// Copy from source PDF field to this instance in the specific data of each proxy type.
        /// </summary>
        /// <param name="pdfField">The source data to copy from.</param>
        protected abstract void CloneFieldData(PDFFieldProxy pdfField);
        /// <summary>
        /// Reads the FieldData and the FieldValue from XML if exist.
        /// </summary>
        /// <param name="reader"> The XML reader.</param>
        protected abstract void ReadFieldDataAndValueXml(XmlReader reader);
        /// <summary>
        /// Writes the FieldData and the FieldValue into XML if exist.
        /// </summary>
        /// <param name="writer"> The XML writer.</param>
        /// <param name="provider"> The service provider.</param>
        protected abstract void WriteFieldDataAndValueXml(XmlWriter writer, IServiceProvider provider);

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        /// <summary>
        /// Reads the settings from the specified xml reader.
        /// </summary>
        /// <param name="reader">The xml reader that data will be read from.</param>
        /// <exception cref="System.Xml.XmlException">Error occurs when reading data.</exception>
        public void ReadXml(XmlReader reader)
        {
            if (string.Equals(reader.Name, XmlElementName, StringComparison.OrdinalIgnoreCase))
            {
                //Read general properties
                reader.Read();
                // Elements are read by position, not by name, so this order must stay the same as
                // in WriteXml: Caption, Name, Page, optional Order, Selected, TokenName, then
                // Data.
                caption = reader.ReadElementContentAsString();
                name = reader.ReadElementContentAsString();
                page = reader.ReadElementContentAsInt();
                //This element was added later so it might not exist
                if (reader.Name == "Order")
                {
                    // When Order is absent, tabOrder keeps its current value, which is -1 for a
                    // proxy created with the parameterless constructor.
                    tabOrder = reader.ReadElementContentAsInt();
                }
                selected = reader.ReadElementContentAsBoolean();
                tokenName = reader.ReadElementContentAsString();

                //Read field data and field value reader by each different field type
                ReadFieldDataAndValueXml(reader);
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Writes the settings to the specified xml writer.
        /// </summary>
        /// <param name="writer">The xml writer that data will be written to.</param>
        /// <exception cref="System.Xml.XmlException">Error occurs when writing data.</exception>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            //Write starting element
            writer.WriteStartElement(XmlElementName);
            // The type is written as an attribute so the reader can choose the subclass before
            // reading the elements.
            writer.WriteAttributeString(XmlAttributeType, Type.ToString());

            //Write general properties
            writer.WriteElementString("Caption", caption);
            writer.WriteElementString("Name", name);
            XmlUtility.WriteElementString(writer, "Page", page);
            // Order is always written, so settings saved by this method always include it.
            XmlUtility.WriteElementString(writer, "Order", tabOrder);
            XmlUtility.WriteElementString(writer, "Selected", selected);
            writer.WriteElementString("TokenName", tokenName);

            //Writes the field data and field value writer by each  field
            WriteFieldDataAndValueXml(writer, provider);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Two PDFFieldProxy objects are equal if all property values including the derived type are equal.
        /// </summary>
        public bool Equals(PDFFieldProxy other)
        {
            if(other == null)
            {
                return false;
            }

            // All shared properties must be equal before the subclass compares its own values.
            return string.Equals(name, other.name) && 
                string.Equals(caption, other.caption) && 
                string.Equals(tokenName, other.tokenName) && 
                selected == other.selected && 
                tabOrder == other.tabOrder && 
                page == other.page && 
                AreFieldValuesEqual(other);
        }

        /// <summary>
        /// Base class determination of whether field values are equal. This should be overridden by any derived classes 
        /// that have additional fields to check.
        /// </summary>
        protected virtual bool AreFieldValuesEqual(PDFFieldProxy other)
        {
            // Subclasses that do not override this, such as the signature proxy, compare equal
            // when the shared properties match, whatever their values.
            return true;
        }

        // Comparer
        /// <summary>
        /// A comparer of PDF field proxy
        /// </summary>
        public class Comparer : IComparer<PDFFieldProxy>
        {
            private PDFFieldProxyCompareOptions option;

            /// <summary>
            /// Construct a comparer.
            /// </summary>
            /// <param name="option">Specify the comparing option.</param>
            public Comparer(PDFFieldProxyCompareOptions option)
            {
                this.option = option;
            }

            /// <summary>
            /// Compares two PDF fields with the assigned option.
            /// </summary>
            /// <param name="item1">The first field to be compared.</param>
            /// <param name="item2">The second field to be compared.</param>
            /// <returns>A negative value if item1 is less than item2, 0 if item1 is equal to item2,
            /// and a positive value if item1 is greater than item2.</returns>
            public int Compare(PDFFieldProxy item1, PDFFieldProxy item2)
            {
                return CompareField(item1, item2, this.option);
            }

            // Compares two PDF fields in the specific order which is given in option
            public static int CompareField(PDFFieldProxy item1, PDFFieldProxy item2, PDFFieldProxyCompareOptions option)
            {
                int result = 0;
                // if one of the item is null, 0 is returned if both items are null, -1 is returned if item1 is null
                // but the item2 is not null, and 1 is returned if item1 is not null but the item2 is null.
                if (item1 == null)
                {
                    // Null items sort before non-null items, and two nulls are equal.
                    result = ((item2 != null) ? -1 : 0);
                }
                else if (item2 == null)
                {
                    result = 1;
                }
                else
                {
                    switch (option)
                    {
                        case PDFFieldProxyCompareOptions.FieldTokenName:
                            // Comparison follows the current culture, so the order can differ
                            // between machines with different cultures. StringSort sorts hyphens
                            // and apostrophes before letters and digits instead of largely
                            // ignoring them.
                            result = CultureInfo.CurrentCulture.CompareInfo.Compare(item1.TokenName, item2.TokenName, CompareOptions.StringSort);
                            break;
                        case PDFFieldProxyCompareOptions.FieldTabOrder:
                            // Page comes first, then tab order, then name. For example, page 1
                            // order 9 comes before page 2 order 0, and two fields with page 1
                            // order 3 are ordered by name.
                            if (item1.page != item2.Page)
                            {
                                result = item1.page - item2.Page;
                            }
                            else if (item1.tabOrder != item2.TabOrder)
                            {
                                result = item1.tabOrder - item2.TabOrder;
                            }
                            else
                            {
                                result = CultureInfo.CurrentCulture.CompareInfo.Compare(item1.Name, item2.Name, CompareOptions.StringSort);
                            }
                            break;
                        // Any unlisted option sorts by caption.
                        case PDFFieldProxyCompareOptions.FieldCaption:
                        default:
                            result = CultureInfo.CurrentCulture.CompareInfo.Compare(item1.Caption, item2.Caption, CompareOptions.StringSort);
                            break;
                    }
                }
                return result;
            }
        }
    }

    // PDFFieldProxy factory
    public static class PDFFieldProxyFactory
    {
        /// <summary>
        /// Creates proxy for the PDF field with specified attributes.
        /// </summary>
        /// <param name="fieldName">The name of the field.</param>
        /// <param name="caption">The caption of the field.</param>
        /// <param name="fieldType">The type of the field.</param>
        /// <param name="page">The page index of the field.</param>
        /// <param name="tabOrder">The tab order of the field.</param>
        /// <returns>The proxy of the PDF field.</returns>
        public static PDFFieldProxy CreatePDFFieldProxy(string fieldName, string caption, PDFFieldType fieldType, int page, int tabOrder)
        {
            // Types not listed here leave the result null.
            PDFFieldProxy proxy = null;
            switch (fieldType)
            {
                case PDFFieldType.TextBox:
                    proxy = new PDFTextBoxFieldProxy(fieldName, caption, page, tabOrder);
                    break;
                case PDFFieldType.CheckBox:
                    proxy = new PDFCheckBoxFieldProxy(fieldName, caption, page, tabOrder);
                    break;
                case PDFFieldType.RadioButton:
                    proxy = new PDFRadioButtonsFieldProxy(fieldName, caption, page, tabOrder);
                    break;
                case PDFFieldType.DropDownList:
                    proxy = new PDFDropDownListFieldProxy(fieldName, caption, page, tabOrder);
                    break;
                case PDFFieldType.ListBox:
                    proxy = new PDFListBoxFieldProxy(fieldName, caption, page, tabOrder);
                    break;
                case PDFFieldType.Signature:
                    proxy = new PDFSignatureFieldProxy(fieldName, caption, page, tabOrder);
                    break;
            }

            return proxy;
        }
    }

    /// <summary>
    /// Contains the fields in a PDF listbox.
    /// </summary>
    public sealed class PDFListBoxFieldProxy : PDFFieldProxy
    {
        // fields
        private Collection<string> fieldValue = new Collection<string>();
        private Collection<string> fieldOptionKeys = new Collection<string>();
        private Collection<string> fieldOptionValues = new Collection<string>();
        private bool multiSelect;

        // constructors
        /// <summary>
        /// Constructs a plain PDFListBoxFieldProxy.
        /// </summary>
        public PDFListBoxFieldProxy()
            : base()
        { }

        /// <summary>
        /// Constructs a PDFListBoxFieldProxy.
        /// </summary>
        /// <param name="fieldName">The internal field name.</param>
        /// <param name="caption">The caption on the field.</param>
        /// <param name="page">The page index of the field.</param>
        /// <param name="tabOrder">The order of the field.</param>
        public PDFListBoxFieldProxy(string fieldName, string caption, int page, int tabOrder)
            : base(fieldName, caption, page, tabOrder)
        { }

        // public methods
        /// <inheritdoc />
        public override PDFFieldType Type => PDFFieldType.ListBox;
        /// <summary>
        /// Obtains the value of the Value property.
        /// </summary>
        public Collection<string> FieldValue
        {
            get { return fieldValue; }
            set { fieldValue = value; }
        }

        /// <summary>
        /// The export values.
        /// </summary>
        public Collection<string> FieldOptionKeys
        {
            get { return fieldOptionKeys; }
            set { fieldOptionKeys = value; }
        }

        /// <summary>
        /// The display values.
        /// </summary>
        public Collection<string> FieldOptionValues
        {
            get { return fieldOptionValues; }
            set { fieldOptionValues = value; }
        }

        /// <summary>
        /// Flags whether multiple items can be selected.
        /// </summary>
        public bool MultiSelect
        {
            get { return multiSelect; }
            set { multiSelect = value; }
        }

        /// <inheritdoc />
        protected override void CloneFieldData(PDFFieldProxy pdfField)
        {
            if (pdfField is PDFListBoxFieldProxy)
            {
                PDFListBoxFieldProxy field = (PDFListBoxFieldProxy)pdfField;
                fieldOptionKeys = new Collection<string>(field.fieldOptionKeys);
                fieldOptionValues = new Collection<string>(field.fieldOptionValues);
                // All three collections are copied into new instances, so the clone can be changed
                // without affecting the source.
                fieldValue = new Collection<string>(field.fieldValue);
                multiSelect = ((PDFListBoxFieldProxy)pdfField).MultiSelect;
            }
        }

        /// <inheritdoc />
        protected override bool AreFieldValuesEqual(PDFFieldProxy other)
        {
            // Equality compares only the selected values, in order. Two lists with the same
            // selections in a different order are unequal.
            if(!(other is PDFListBoxFieldProxy proxy) || this.fieldValue.Count != proxy.fieldValue.Count)
            {
                return false;
            }

            for(int i = 0; i < this.fieldValue.Count; i++)
            {
                if(this.fieldValue[i] != proxy.fieldValue[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <inheritdoc />
        protected override void ReadFieldDataCore(object fieldData)
        {
            if (fieldData is PDFListBoxField.PDFListBoxFieldData data)
            {
                fieldOptionKeys = new Collection<string>(data.ExportValues);
                fieldOptionValues = new Collection<string>(data.DisplayValues);
                // The stored selection is replaced only when the PDF reports at least one
                // selection and the first one is not blank. With no selection, or a blank first
                // entry, the earlier values are kept.
                if (data.SelectedValues.Count > 0 && data.SelectedValues[0] != string.Empty)
                {
                    fieldValue = new Collection<string>(data.SelectedValues);
                }
                multiSelect = ((PDFListBoxField.PDFListBoxFieldData)fieldData).IsMultiSelect;
            }
        }

        /// <inheritdoc />
        protected override void ResolveTokensCore(IBPContext context, ReadPDFProcess process)
        {
            //since list box field only holds one value in proxy, we should only resolve that value
            if (fieldValue.Count == 1)
            {
                // For a multi-select list the resolved text may expand into several entries. For
                // example, a token that resolves to three values leaves three entries in the
                // collection.
                if (multiSelect)
                {
                    BPTokenResolver resolver = new BPTokenResolver(context.Document.GetTokenManager());
                    string[] multiValue = resolver.ResolveTokensToArray(fieldValue[0]);
                    fieldValue = new Collection<string>(multiValue);
                }
                else
                {
                    // The list is cleared and refilled rather than replaced, so the collection
                    // instance stays the same one that FieldData returns.
                    var token = process.ResolveToken(context, fieldValue[0]);
                    fieldValue.Clear();
                    fieldValue.Add(token);
                }
            }
        }

        /// <inheritdoc />
        protected override void SetTokensCore(IBPTokenManager tokenManager, ReadPDFProcess process, bool pdfIsMatched)
        {
            // For an unmatched PDF the token is still created, with an empty value, so later steps
            // see it as blank rather than left over.
            if (!pdfIsMatched)
            {
                process.CreateToken(tokenManager, TokenName, string.Empty);
            }
            else
            {
                if (fieldValue.Count == 1)
                {
                    process.CreateToken(tokenManager, TokenName, fieldValue[0]);
                }
                else
                {
                    // Any count other than one, including zero, is published as a multi-value
                    // token. With zero selections the token gets an empty list, not an empty
                    // string.
                    List<object> listTokens = new List<object>(fieldValue.Cast<object>());
                    process.AddMVToken(tokenManager, TokenName, listTokens);
                }
            }
        }

        /// <inheritdoc />
        public override object FieldData
        {
            get { return fieldValue; }
        }

        /// <inheritdoc />
        protected override void ReadFieldDataAndValueXml(XmlReader reader)
        {
            if (string.Equals(reader.Name, PDFFieldProxy.XmlElementData, StringComparison.OrdinalIgnoreCase))
            {
                //Read values
                reader.Read();
                // The read order must match WriteXml: keys, display values, selected values, then
                // the MultiSelect flag.
                fieldOptionKeys = ObjectSerializer.Instance.Deserialize<Collection<string>>(reader, "fieldOptionKeys");
                fieldOptionValues = ObjectSerializer.Instance.Deserialize<Collection<string>>(reader, "fieldOptionValues");
                fieldValue = ObjectSerializer.Instance.Deserialize<Collection<string>>(reader, "fieldValue");
                multiSelect = reader.ReadElementContentAsBoolean();
                reader.ReadEndElement();
            }
        }

        /// <inheritdoc />
        protected override void WriteFieldDataAndValueXml(XmlWriter writer, IServiceProvider provider)
        {
            //Writes starting element
            writer.WriteStartElement(XmlElementData);

            //Writes values
            ObjectSerializer.Instance.Serialize<Collection<string>>(fieldOptionKeys, writer, "fieldOptionKeys");
            ObjectSerializer.Instance.Serialize<Collection<string>>(fieldOptionValues, writer, "fieldOptionValues");
            ObjectSerializer.Instance.Serialize<Collection<string>>(fieldValue, writer, "fieldValue");
            XmlUtility.WriteElementString(writer, "MultiSelect", multiSelect);

            //Writes ending element
            writer.WriteEndElement();
        }

    }


    /// <summary>
    /// Contains the fields in a PDF-Radio Buttons.
    /// </summary>
    public sealed class PDFRadioButtonsFieldProxy : PDFFieldProxy
    {
        // fields
        private Collection<string> optionValues = new Collection<string>();
        private string fieldValue = string.Empty; // default is empty string

        // constructors
        /// <summary>
        /// Constructs a plain PDFRadioButtonsFieldProxy.
        /// </summary>
        public PDFRadioButtonsFieldProxy() : base() { }

        /// <summary>
        /// Constructs a PDFRadioButtonsFieldProxy.
        /// </summary>
        /// <param name="fieldName">The internal field name.</param>
        /// <param name="caption">The caption on the field.</param>
        /// <param name="page">The page index of the field.</param>
        /// <param name="tabOrder">The order of the field.</param>
        public PDFRadioButtonsFieldProxy(string fieldName, string caption, int page, int tabOrder)
            : base(fieldName, caption, page, tabOrder)
        { }

        // public methods
        /// <inheritdoc />
        public override PDFFieldType Type => PDFFieldType.RadioButton;
        /// <summary>
        /// Obtains the value of the Value property.
        /// </summary>
        public string FieldValue
        {
            get { return fieldValue; }
            set { fieldValue = value; }
        }

        /// <summary>
        /// The possible values.
        /// </summary>
        public Collection<string> OptionValues
        {
            get { return optionValues; }
            set { optionValues = value; }
        }

        /// <inheritdoc />
        protected override void CloneFieldData(PDFFieldProxy pdfField)
        {
            if (pdfField is PDFRadioButtonsFieldProxy)
            {
                PDFRadioButtonsFieldProxy field = (PDFRadioButtonsFieldProxy)pdfField;
                // The option list is copied into a new collection; the selected value is a string
                // and is assigned directly.
                optionValues = new Collection<string>(field.optionValues);
                fieldValue = field.fieldValue;
            }
        }

        /// <inheritdoc />
        protected override bool AreFieldValuesEqual(PDFFieldProxy other)
        {
            // Radio groups are equal only when the selected value and every option value match in
            // the same order.
            if(!(other is PDFRadioButtonsFieldProxy proxy) || this.fieldValue != proxy.fieldValue ||
                this.optionValues.Count != proxy.OptionValues.Count)
            {
                return false;
            }

            for(int i = 0; i < this.optionValues.Count; i++)
            {
                if(this.optionValues[i] != proxy.optionValues[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <inheritdoc />
        protected override void ReadFieldDataCore(object fieldData)
        {
            if (fieldData is PDFRadioButtonsField.PDFRadioButtonsFieldData data)
            {
                optionValues = new Collection<string>(data.OptionValues);
                // As with the drop-down list, a blank selected value keeps the value already held
                // rather than clearing it.
                if (data.SelectedValue != string.Empty)
                {
                    fieldValue = data.SelectedValue;
                }
            }
        }

        /// <inheritdoc />
        protected override void ResolveTokensCore(IBPContext context, ReadPDFProcess process)
        {
            fieldValue = process.ResolveToken(context, fieldValue);
        }

        /// <inheritdoc />
        protected override void SetTokensCore(IBPTokenManager tokenManager, ReadPDFProcess process, bool pdfIsMatched)
        {
            //When an element is empty, the token should be set to empty
            process.CreateToken(tokenManager, TokenName, pdfIsMatched ? fieldValue : string.Empty);
        }

        /// <inheritdoc />
        public override object FieldData
        {
            get { return fieldValue; }
        }

        /// <inheritdoc />
        protected override void ReadFieldDataAndValueXml(XmlReader reader)
        {
            if (string.Equals(reader.Name, PDFFieldProxy.XmlElementData, StringComparison.OrdinalIgnoreCase))
            {
                //Read values
                reader.Read();
                // The read order must match WriteXml: option values, then the selected value.
                optionValues = ObjectSerializer.Instance.Deserialize<Collection<string>>(reader, "optionValues");
                fieldValue = reader.ReadElementContentAsString();
                reader.ReadEndElement();
            }
        }

        /// <inheritdoc />
        protected override void WriteFieldDataAndValueXml(XmlWriter writer, IServiceProvider provider)
        {
            //Writes starting element
            writer.WriteStartElement(XmlElementData);

            //Writes values
            ObjectSerializer.Instance.Serialize<Collection<string>>(optionValues, writer, "optionValues");
            writer.WriteElementString("fieldValue", fieldValue);

            //Writes ending element
            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// Contains the fields in a PDF-Signature.
    /// </summary>
    public sealed class PDFSignatureFieldProxy : PDFFieldProxy
    {
        // fields
        private PDFSignatureValue fieldValue;

        // constructors
        /// <summary>
        /// Constructs a plain PDFSignatureFieldProxy.
        /// </summary>
        public PDFSignatureFieldProxy() : base() { }

        /// <summary>
        /// Constructs a PDFSignatureFieldProxy.
        /// </summary>
        /// <param name="fieldName">The internal field name.</param>
        /// <param name="caption">The caption on the field.</param>
        /// <param name="page">The page index of the field.</param>
        /// <param name="tabOrder">The order of the field.</param>
        public PDFSignatureFieldProxy(string fieldName, string caption, int page, int tabOrder)
            : base(fieldName, caption, page, tabOrder)
        { }

        // public methods
        /// <inheritdoc />
        public override PDFFieldType Type => PDFFieldType.Signature;

        /// <summary>
        /// Obtains the value of the Value property.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public PDFSignatureValue FieldValue
        {
            get { return fieldValue; }
            set { fieldValue = value; }
        }

        /// <inheritdoc />
        protected override void CloneFieldData(PDFFieldProxy pdfField)
        {
            if (pdfField is PDFSignatureFieldProxy)
            {
                PDFSignatureFieldProxy field = (PDFSignatureFieldProxy)pdfField;
                // A missing signature value stays null in the clone instead of being created
                // empty.
                fieldValue = field.fieldValue?.Clone();
            }
        }

        /// <inheritdoc />
        protected override void ReadFieldDataCore(object fieldData)
        {
            if (fieldData is PDFSignatureField.PDFSignatureFieldData data)
            {
                // Each read replaces the whole value with a new object, unlike the other proxies,
                // which keep a value when the PDF field is blank.
                fieldValue = new PDFSignatureValue(data.SignDate, data.Signer, data.SignReason,
                        data.IsValid, data.IsModified);
            }
        }

        /// <inheritdoc />
        protected override void ResolveTokensCore(IBPContext context, ReadPDFProcess process)
        {
            //we don't resolve tokens for signature fields
        }

        /// <inheritdoc />
        protected override void SetTokensCore(IBPTokenManager tokenManager, ReadPDFProcess process, bool pdfIsMatched)
        {
            //register corresponding tokens for signature fields
            if (pdfIsMatched && fieldValue != null)
            {
                // A signature field publishes five tokens, each named from the format resource
                // with the token name and a property label. This branch runs only when signature
                // data has been read or deserialized.
                process.CreateToken(tokenManager, string.Format(Resources.SignatureTokenNameFmt,
                        TokenName, Resources.PDFSignature_SignDate), fieldValue.SignDate);
                process.CreateToken(tokenManager, string.Format(Resources.SignatureTokenNameFmt,
                        TokenName, Resources.PDFSignature_SignReason), fieldValue.SignReason);
                process.CreateToken(tokenManager, string.Format(Resources.SignatureTokenNameFmt,
                        TokenName, Resources.PDFSignature_Signer), fieldValue.Signer);
                process.CreateToken(tokenManager, string.Format(Resources.SignatureTokenNameFmt,
                        TokenName, Resources.PDFSignature_IsValid), fieldValue.IsValid);
                process.CreateToken(tokenManager, string.Format(Resources.SignatureTokenNameFmt,
                        TokenName, Resources.PDFSignature_IsModified), fieldValue.IsModified);
            }
            else
            {
                //When an element is empty, the token should be set to empty
                process.CreateToken(tokenManager, string.Format(Resources.SignatureTokenNameFmt,
                        TokenName, Resources.PDFSignature_SignDate), string.Empty);
                process.CreateToken(tokenManager, string.Format(Resources.SignatureTokenNameFmt,
                        TokenName, Resources.PDFSignature_SignReason), string.Empty);
                process.CreateToken(tokenManager, string.Format(Resources.SignatureTokenNameFmt,
                        TokenName, Resources.PDFSignature_Signer), string.Empty);
                process.CreateToken(tokenManager, string.Format(Resources.SignatureTokenNameFmt,
                        TokenName, Resources.PDFSignature_IsValid), false);
                process.CreateToken(tokenManager, string.Format(Resources.SignatureTokenNameFmt,
                        TokenName, Resources.PDFSignature_IsModified), false);
            }
        }

        /// <inheritdoc />
        public override object FieldData
        {
            get { return fieldValue; }
        }

        /// <inheritdoc />
        protected override void ReadFieldDataAndValueXml(XmlReader reader)
        {
            if (string.Equals(reader.Name, PDFFieldProxy.XmlElementData, StringComparison.OrdinalIgnoreCase))
            {
                //Read signature value
                bool isEmptyElement = reader.IsEmptyElement;
                reader.Read();
                // An empty Data element leaves fieldValue as it was, which is null for a newly
                // created proxy.
                if (!isEmptyElement)
                {
                    fieldValue = new PDFSignatureValue();
                    fieldValue.ReadXml(reader);
                    // This consumes the closing Data tag after the signature value has read its
                    // own content.
                    reader.ReadEndElement();
                }
            }
        }

        /// <inheritdoc />
        protected override void WriteFieldDataAndValueXml(XmlWriter writer, IServiceProvider provider)
        {
            //Writes starting element
            writer.WriteStartElement(XmlElementData);

            //Writes values
            if (fieldValue != null)
            {
                // The signature value writes its own elements inside Data.
                fieldValue.WriteXml(writer, provider);
            }

            //Writes ending element
            writer.WriteEndElement();
        }
    }
}
