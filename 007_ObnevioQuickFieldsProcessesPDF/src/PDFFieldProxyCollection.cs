/*
 * Keeps the proxies for one PDF's fields plus one IsMatched flag, and fans token and XML work out
 * to each proxy. A collection is built from live PDF fields through the factory, and later
 * refreshed from or checked against another PDF's fields by name. MatchToPDFFields stores its
 * result in the flag, and SetTokens passes that one flag to every proxy, so a single missing field
 * turns every token value empty. Clone and Equals cover the flag and the proxies in list order,
 * except that Equals leaves the flag out.
 */
namespace Obnevio.QuickFields.Processes.PDF
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Interop.BPINTERFACES10Lib;
    using Obnevio.BatchProcessor.ComponentModel;
    using Obnevio.Serialization;

    /// <summary>
    /// A list of PDF field proxy.
    /// </summary>
    public class PDFFieldProxyCollection : List<PDFFieldProxy>, ICloneable, IEquatable<PDFFieldProxyCollection>
    {
        public const string XmlElementName = "Fields";
        public const string XmlAttributeIsMatched = "IsMatched";

        private bool isMatched;

        public PDFFieldProxyCollection()
            : base()
        {
        }

        public PDFFieldProxyCollection(PDFFieldCollection fieldsToCopy)
            : base(fieldsToCopy != null ? fieldsToCopy.Count : 0)
        {
            if (fieldsToCopy == null)
            {
                return;
            }

            foreach (PDFField field in fieldsToCopy)
            {
                // Each source field becomes a proxy of its own type, which then loads that field's
                // data.
                var fieldProxy = PDFFieldProxyFactory.CreatePDFFieldProxy(field.Name, field.Caption, field.Type, field.Page, field.TabOrder);
                fieldProxy.ReadFieldData(field.FieldData);
                Add(fieldProxy);
            }
        }

        public bool IsMatched
        {
            get { return this.isMatched; }
            set { this.isMatched = value; }
        }

        /// <summary>
        /// For each proxy, the first PDF field with exactly the same case-sensitive name supplies
        /// its data, and proxies with no match keep their current data.
        /// </summary>
        public void ReadDataFromPDFFields(PDFFieldCollection otherFields)
        {
            foreach (PDFFieldProxy field in this)
            {
                foreach (var trueField in otherFields)
                {
                    if (string.Equals(trueField.Name, field.Name))
                    {
                        field.ReadFieldData(trueField.FieldData);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Names are compared without regard to case, so "Total" matches "TOTAL". The flag stays
        /// true only if every proxy name is found; extra PDF fields do not matter, and an empty
        /// collection always matches.
        /// </summary>
        public bool MatchToPDFFields(PDFFieldCollection otherFields)
        {
            this.isMatched = true;
            var fieldNames = new HashSet<string>();
            foreach (var fieldName in otherFields.FieldsName)
            {
                fieldNames.Add(fieldName.ToLowerInvariant());
            }

            foreach (PDFFieldProxy fieldProxy in this)
            {
                string fieldProxyName = fieldProxy.Name.ToLowerInvariant();
                if (!fieldNames.Contains(fieldProxyName))
                {
                    this.isMatched = false;
                    // One missing name settles the result, so the rest are not checked.
                    break;
                }
            }

            return this.isMatched;
        }

        public void AddTokens(Obnevio.BatchProcessor.ComponentModel.ProcessProxy parent)
        {
            if (parent == null)
            {
                return;
            }

            foreach (var fieldProxy in this)
            {
                fieldProxy.AddTokens(parent);
            }
        }

        public void ResolveTokens(IBPContext context, IPDFFieldProcess process)
        {
            if (context == null || process == null)
            {
                return;
            }

            foreach (PDFFieldProxy fieldProxy in this)
            {
                fieldProxy.ResolveTokens(context, process);
            }
        }

        public void SetTokens(IBPTokenManager tokenManager, IPDFFieldProcess process)
        {
            if (tokenManager == null)
            {
                return;
            }

            foreach (PDFFieldProxy fieldProxy in this)
            {
                // The collection-wide flag goes to every proxy, so an unmatched PDF empties all
                // token values.
                fieldProxy.SetTokens(tokenManager, process, this.isMatched);
            }
        }

        public void Sort(PDFFieldProxyCompareOptions option)
        {
            // Uses the nested Comparer with List.Sort, whose sort is not stable, so proxies that
            // compare equal may change order.
            this.Sort(new PDFFieldProxy.Comparer(option));
        }

        #region Clone

        public PDFFieldProxyCollection Clone()
        {
            PDFFieldProxyCollection cloned = new PDFFieldProxyCollection();
            cloned.isMatched = this.isMatched;
            foreach (PDFFieldProxy fieldProxy in this)
            {
                // Each proxy is cloned, so changes to the copy's proxies do not reach this
                // collection's proxies.
                cloned.Add(fieldProxy.Clone());
            }

            return cloned;
        }

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion
        #endregion

        #region Read, write, load and save
        public void ReadXml(System.Xml.XmlReader reader)
        {
            // Clears first, so the list ends up empty even when the reader is not on a Fields
            // element.
            this.Clear();
            if (string.Equals(reader.Name, PDFFieldProxyCollection.XmlElementName, System.StringComparison.OrdinalIgnoreCase))
            {
                // A missing IsMatched attribute reads as false.
                this.isMatched = Obnevio.Serialization.XmlUtility.GetAttributeAsBoolean(
                    reader,
                    PDFFieldProxyCollection.XmlAttributeIsMatched,
                    false);

                // Must be read before Read moves on, because an empty Fields element has no end
                // tag to consume.
                var isEmpty = reader.IsEmptyElement;

                reader.Read();
                if (!isEmpty)
                {
                    // Reads one proxy per pass until the reader comes back to the Fields end tag,
                    // and null results are skipped.
                    do
                    {
                        var field = PDFUtility.ReadProxyFromXml(reader);
                        if (field != null)
                        {
                            this.Add(field);
                        }
                    }
                    while (!string.Equals(reader.Name, PDFFieldProxyCollection.XmlElementName, System.StringComparison.OrdinalIgnoreCase));
                    // Consumes the Fields end tag.
                    reader.ReadEndElement();
                }
            }
        }

        public void WriteXml(System.Xml.XmlWriter writer, System.IServiceProvider provider)
        {
            writer.WriteStartElement(PDFFieldProxyCollection.XmlElementName);
            // Writes the flag as an attribute that ReadXml reads back.
            XmlUtility.WriteAttributeString(writer, PDFFieldProxyCollection.XmlAttributeIsMatched, this.isMatched);
            foreach (var proxy in this)
            {
                proxy.WriteXml(writer, provider);
            }
            writer.WriteEndElement();
        }

        #endregion

        #region IEquatable<PDFFieldProxyCollection> Members

        public bool Equals(PDFFieldProxyCollection other)
        {
            // Collections of different sizes are never equal, and the IsMatched flag is not
            // compared.
            if (other == null || this.Count != other.Count)
            {
                return false;
            }

            // Compares proxies position by position, so the same fields in a different order
            // compare unequal.
            for (int i = 0; i < this.Count; i++)
            {
                var thisfield = this[i];
                var otherField = other[i];
                if (!thisfield.Equals(otherField))
                {
                    return false;
                }
            }

            return true;
        }

        #endregion
    }
}
