// Stands in for the batch-processing engine's SDK: BpXmlReader, an XmlReader over the engine's
// settings markup. It moves the same cursor as the markup object, so both can be used in turn.
using System;
using System.Xml;
using Interop.BPINTERFACES10Lib;

namespace Obnevio.BatchProcessor.ComponentModel
{
    public class BpXmlReader : XmlReader
    {
        private readonly XmlReader inner;

        public BpXmlReader(IBPXMLMarkup markup)
        {
            var xmlMarkup = markup as XmlMarkup;
            if (xmlMarkup == null)
            {
                throw new ArgumentException("The markup is not the engine's markup object.", "markup");
            }

            inner = xmlMarkup.Reader;
        }

        public override XmlNodeType NodeType => inner.NodeType;
        public override string LocalName => inner.LocalName;
        public override string Name => inner.Name;
        public override string NamespaceURI => inner.NamespaceURI;
        public override string Prefix => inner.Prefix;
        public override string Value => inner.Value;
        public override int Depth => inner.Depth;
        public override string BaseURI => inner.BaseURI;
        public override bool IsEmptyElement => inner.IsEmptyElement;
        public override int AttributeCount => inner.AttributeCount;
        public override bool EOF => inner.EOF;
        public override ReadState ReadState => inner.ReadState;
        public override XmlNameTable NameTable => inner.NameTable;
        public override string GetAttribute(string name) => inner.GetAttribute(name);
        public override string GetAttribute(string name, string namespaceURI) => inner.GetAttribute(name, namespaceURI);
        public override string GetAttribute(int i) => inner.GetAttribute(i);
        public override bool MoveToAttribute(string name) => inner.MoveToAttribute(name);
        public override bool MoveToAttribute(string name, string ns) => inner.MoveToAttribute(name, ns);
        public override bool MoveToFirstAttribute() => inner.MoveToFirstAttribute();
        public override bool MoveToNextAttribute() => inner.MoveToNextAttribute();
        public override bool MoveToElement() => inner.MoveToElement();
        public override bool ReadAttributeValue() => inner.ReadAttributeValue();
        public override bool Read() => inner.Read();
        public override string LookupNamespace(string prefix) => inner.LookupNamespace(prefix);
        public override void ResolveEntity() => inner.ResolveEntity();

        /// <summary>
        /// The engine owns the markup, so closing this reader leaves it open.
        /// </summary>
        public override void Close()
        {
        }
    }
}
