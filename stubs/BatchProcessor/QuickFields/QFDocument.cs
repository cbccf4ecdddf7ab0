// Stands in for the capture program's document model (Obnevio.QuickFields.ComponentModel): a document
// being captured: its pages, tokens, field values, tags, volume, class, identified and bookmark flags; published
// as XML and made again from that XML.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.ComponentModel;

namespace Obnevio.QuickFields.ComponentModel
{
    public partial class QFDocument : IDocument, IStorageItem, IBPPublisher, ISessionItem
    {
        private readonly List<Page> pages = new List<Page>();
        private readonly TokenDictionary tokens = new TokenDictionary();
        private readonly QFFields fields = new QFFields();
        private readonly Tags tags = new Tags();
        private string documentClassName;

        /// <summary>
        /// A document of the class, with its fields, tag definitions and volume.
        /// </summary>
        public QFDocument(QFDocumentClass documentClass)
        {
            DocumentClass = documentClass;
            Volume = new VolumeProperties();
            if (documentClass != null)
            {
                documentClassName = documentClass.Name;
                foreach (FieldProperties field in documentClass.Fields)
                    fields.Fields.Add(field);
                tags.Definitions = new List<TagProperties>(documentClass.TagDefinitions);
                if (documentClass.Volume != null)
                    Volume = documentClass.Volume;
            }
        }

        public string Name { get; set; }

        /// <summary>
        /// The class the document belongs to; null for a document whose class is not in the session.
        /// </summary>
        public QFDocumentClass DocumentClass { get; private set; }

        public string DocumentClassName
        {
            get { return DocumentClass != null ? DocumentClass.Name : documentClassName; }
        }

        public bool IsIdentified { get; set; }

        public bool IsBookmarked { get; set; }

        /// <summary>
        /// Set when the document was changed since it was last saved.
        /// </summary>
        public bool IsModified { get; set; }

        public TokenDictionary Tokens
        {
            get { return tokens; }
        }

        public QFFields Fields
        {
            get { return fields; }
        }

        public Tags Tags
        {
            get { return tags; }
        }

        public VolumeProperties Volume { get; set; }

        public int Count
        {
            get { return pages.Count; }
        }

        public Page this[int index]
        {
            get { return pages[index]; }
        }

        public int IndexOf(Page page)
        {
            return pages.IndexOf(page);
        }

        public void Add(Page page)
        {
            page.Parent = this;
            pages.Add(page);
        }

        public void MarkModified()
        {
            IsModified = true;
        }

        /// <summary>
        /// Writes the document as &lt;Document&gt;: its pages (files and tokens), tokens, field values, assigned tags
        /// and volume.
        /// </summary>
        public void Publish(XmlWriter writer, object options)
        {
            writer.WriteStartElement("Document");
            writer.WriteAttributeString("Name", Name ?? string.Empty);
            writer.WriteAttributeString("DocumentClass", DocumentClassName ?? string.Empty);
            writer.WriteAttributeString("IsIdentified", IsIdentified ? "true" : "false");
            writer.WriteAttributeString("IsBookmarked", IsBookmarked ? "true" : "false");
            writer.WriteStartElement("Pages");
            for (int i = 0; i < pages.Count; i++)
            {
                Page page = pages[i];
                writer.WriteStartElement("Page");
                writer.WriteAttributeString("PageNumber", (i + 1).ToString());
                writer.WriteAttributeString("IsBookmarked", page.IsBookmarked ? "true" : "false");
                writer.WriteElementString("ImageFile", page.ImageFile);
                writer.WriteElementString("TextFile", page.TextFile);
                writer.WriteElementString("LocationFile", page.LocationFile);
                writer.WriteElementString("AnnotationFile", page.AnnotationFile);
                page.Tokens.Write(writer);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            tokens.Write(writer);
            writer.WriteStartElement("Fields");
            foreach (FieldProperties field in fields.Fields)
            {
                writer.WriteStartElement("Field");
                writer.WriteAttributeString("Name", field.Name);
                if (fields.IsAdditionalField(field.Name))
                    writer.WriteAttributeString("Additional", "true");
                object[] values = fields.FieldValueStore[field.Name];
                if (values != null)
                {
                    foreach (object value in values)
                        writer.WriteElementString("Value", Convert.ToString(value));
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteStartElement("Tags");
            foreach (Obnevio.Collections.Pair<TagProperties, string> tag in tags.TagValueStore.GetAssignedTagValues(null))
            {
                writer.WriteStartElement("Tag");
                writer.WriteAttributeString("Name", tag.First.Name);
                if (tag.Second != null)
                    writer.WriteAttributeString("Comment", tag.Second);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            if (Volume != null)
            {
                writer.WriteStartElement("Volume");
                writer.WriteAttributeString("Name", Volume.Name ?? string.Empty);
                writer.WriteAttributeString("Id", Volume.Id.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Makes a document from the XML <see cref="Publish"/> wrote. The class is looked up by name in the current
        /// session; a class not there leaves the document without class and without tag definitions.
        /// </summary>
        public static QFDocument CreateFromPublishedXml(string xml)
        {
            XElement root = XElement.Parse(xml);
            string className = (string)root.Attribute("DocumentClass") ?? string.Empty;
            QFDocumentClass documentClass = null;
            BPSession session = BPManager.Instance.CurrentSession;
            if (session != null)
                documentClass = session.ClassManager.FirstOrDefault(c => string.Equals(c.Name, className, StringComparison.OrdinalIgnoreCase));
            QFDocument document = new QFDocument(documentClass);
            document.documentClassName = className;
            document.Name = (string)root.Attribute("Name");
            document.IsIdentified = (bool?)root.Attribute("IsIdentified") ?? false;
            document.IsBookmarked = (bool?)root.Attribute("IsBookmarked") ?? false;
            XElement pagesElement = root.Element("Pages");
            if (pagesElement != null)
            {
                foreach (XElement pageElement in pagesElement.Elements("Page"))
                {
                    Page page = new Page();
                    page.IsBookmarked = (bool?)pageElement.Attribute("IsBookmarked") ?? false;
                    page.ImageFile = (string)pageElement.Element("ImageFile");
                    page.TextFile = (string)pageElement.Element("TextFile");
                    page.LocationFile = (string)pageElement.Element("LocationFile");
                    page.AnnotationFile = (string)pageElement.Element("AnnotationFile");
                    page.Tokens.SetTokens(ReadTokens(pageElement));
                    document.Add(page);
                }
            }
            document.tokens.SetTokens(ReadTokens(root));
            XElement fieldsElement = root.Element("Fields");
            if (fieldsElement != null)
            {
                foreach (XElement fieldElement in fieldsElement.Elements("Field"))
                {
                    string name = (string)fieldElement.Attribute("Name");
                    if (!document.fields.Fields.Any(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase)))
                        document.fields.AddAdditionalField(new FieldProperties { Name = name });
                    List<XElement> values = fieldElement.Elements("Value").ToList();
                    if (values.Count > 0)
                        document.fields.FieldValueStore[name] = values.Select(v => (object)v.Value).ToArray();
                }
            }
            XElement tagsElement = root.Element("Tags");
            if (tagsElement != null)
            {
                foreach (XElement tagElement in tagsElement.Elements("Tag"))
                {
                    string comment = (string)tagElement.Attribute("Comment");
                    document.tags.SetTagValue((string)tagElement.Attribute("Name"), comment != null, comment);
                }
            }
            XElement volumeElement = root.Element("Volume");
            if (volumeElement != null)
                document.Volume = new VolumeProperties { Name = (string)volumeElement.Attribute("Name"), Id = (int?)volumeElement.Attribute("Id") ?? 0 };
            return document;
        }

        private static TokenDictionary ReadTokens(XElement parent)
        {
            XElement tokenManager = parent.Element("TokenManager");
            if (tokenManager == null)
                return new TokenDictionary();
            using (XmlReader reader = tokenManager.CreateReader())
                return TokenDictionary.Create(reader);
        }
    }
}
