// Stands in for the batch-processing engine: the markup object it hands to a process's
// LoadProperties, a cursor over the process's settings XML (whitespace and comments skipped).
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Interop.BPINTERFACES10Lib;

namespace Obnevio.BatchProcessor
{
    public class XmlMarkup : IBPXMLMarkup, IBPXmlReader
    {
        private readonly XmlReader reader;

        /// <summary>
        /// Opens the markup on the given element (a runtime &lt;Process&gt; element).
        /// </summary>
        public XmlMarkup(string xml)
        {
            reader = XmlReader.Create(new StringReader(xml), new XmlReaderSettings { IgnoreWhitespace = true, IgnoreComments = true });
            reader.MoveToContent();
        }

        public XmlMarkup(XElement element)
            : this(element.ToString())
        {
        }

        public XmlReader Reader
        {
            get { return reader; }
        }

        public string Name
        {
            get { return reader.Name; }
        }

        public string GetCurrentElementName()
        {
            return reader.Name;
        }

        public string ReadAttribute(string name)
        {
            return reader.GetAttribute(name);
        }

        public string GetAttribute(string name)
        {
            return reader.GetAttribute(name);
        }

        public bool Read()
        {
            return reader.Read();
        }

        public string ReadElementContentAsString()
        {
            return reader.ReadElementContentAsString();
        }

        public long ReadElementContentAsLong()
        {
            return reader.ReadElementContentAsLong();
        }
    }
}
