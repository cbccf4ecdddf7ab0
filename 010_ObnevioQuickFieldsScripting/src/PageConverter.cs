/*
 * Converts pages between their XML form and Page objects, and serializes documents through their
 * own publisher. CreatePage reads the ImageFile, TextFile, LocationFile and AnnotationFile
 * elements in that order with a forward-only reader, then hands the rest of the reader to
 * TokenDictionary. SavePage writes the same elements in the same order, followed by TokenManager
 * and an empty StatusMessages, so its output has the shape CreatePage expects.
 */
using System;
using System.IO;
using System.Xml;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.QuickFields.Scripting.Properties;

namespace Obnevio.QuickFields.Scripting
{
    internal static class PageConverter
    {
        internal static Page CreatePage(string pageXml)
        {
            // Skipping whitespace and comments leaves the reader on element nodes, which the Name
            // checks in the three-argument overload depend on; with CheckCharacters off,
            // characters invalid in XML are read instead of raising an error.
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreWhitespace = true;
            settings.IgnoreComments = true;
            settings.CheckCharacters = false;
            using (XmlReader xml = XmlReader.Create(new StringReader(pageXml), settings))
            {
                return CreatePage(xml);
            }
        }

        internal static Page CreatePage(XmlReader reader)
        {
            return CreatePage(reader, null, null);
        }

        /// <summary>
        /// A null page gets a new Page. When a document is passed, the parsed tokens go to the
        /// document's tokens instead of the page's.
        /// </summary>
        internal static Page CreatePage(XmlReader reader, Page page, IDocument document)
        {
            if (page == null)
            {
                page = new Page();
            }

            // ReadElementString leaves the reader on the node after the element. If that node is
            // already TextFile, the Name check catches it; otherwise ReadToNextSibling searches
            // forward. A forward-only reader never returns to an element that appears earlier than
            // the one just read.
            if (reader.ReadToFollowing("ImageFile"))
            {
                page.ImageFile = reader.ReadElementString();
            }
            if (0 == string.Compare(reader.Name, "TextFile") || reader.ReadToNextSibling("TextFile"))
            {
                page.TextFile = reader.ReadElementString();
            }
            if (0 == string.Compare(reader.Name, "LocationFile") || reader.ReadToNextSibling("LocationFile"))
            {
                page.LocationFile = reader.ReadElementString();
            }
            if (0 == string.Compare(reader.Name, "AnnotationFile") || reader.ReadToNextSibling("AnnotationFile"))
            {
                page.AnnotationFile = reader.ReadElementString();
            }
            // Tokens are parsed from wherever the reader stopped after the file elements.
            TokenDictionary pageTokens = TokenDictionary.Create(reader);
            if (document != null)
            {
                document.Tokens.SetTokens(pageTokens);
            }
            else
            {
                page.Tokens.SetTokens(pageTokens);
            }
            return page;
        }

        internal static string SavePage(Page page)
        {
            using (StringWriter content = new StringWriter())
            {
                using (XmlWriter writer = new XmlTextWriter(content))
                {
                    writer.WriteStartElement("Page");
                    // PageNumber is the 1-based position in the parent document. If IndexOf
                    // returns 2, the attribute is "3". With no document parent, or when IndexOf
                    // returns -1, the value is 0 and the attribute is left out.
                    int page_number = 0;
                    if (page.Parent != null && page.Parent is IDocument)
                    {
                        page_number = (page.Parent as IDocument).IndexOf(page) + 1;
                    }
                    if (page_number > 0)
                    {
                        writer.WriteAttributeString("PageNumber", page_number.ToString());
                    }
                    writer.WriteElementString("ImageFile", page.ImageFile);
                    writer.WriteElementString("TextFile", page.TextFile);
                    writer.WriteElementString("LocationFile", page.LocationFile);
                    writer.WriteElementString("AnnotationFile", page.AnnotationFile);
                    if (page.Tokens.Count == 0) //if there are no page tokens
                    {
                        //writes empty element that will create an empty TokenDictionary when XML is read back in.
                        writer.WriteElementString("TokenManager", string.Empty);
                    }
                    else
                    {

                        writer.WriteStartElement("TokenManager");
                        foreach (TokenDictionaryEntry de in page.Tokens)
                        {
                            writer.WriteStartElement("Token", String.Empty);
                            writer.WriteAttributeString("Name", de.TokenName);
                            // A string is written as element text, a string array as one Value
                            // child per item, and any other value through Convert.ToString.
                            if (de.Value is String)
                                writer.WriteString(de.Value.ToString());
                            else if (de.Value is String[])
                            {
                                foreach (String s in (String[])de.Value)
                                {
                                    writer.WriteElementString("Value", s);
                                }
                            }
                            else
                            {
                                string value = Convert.ToString(de.Value);
                                writer.WriteString(value);
                            }
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                    }
                    writer.WriteElementString("StatusMessages", string.Empty);
                    writer.WriteEndElement();
                }
                // The content is read only after the inner using has disposed the writer, which
                // flushes it into the StringWriter.
                return content.ToString();
            }
        }

        internal static string SaveDocument(IBPPublisher document)
        {
            // A null document gives null, not an empty string.
            if (document == null)
            {
                return null;
            }
            using (StringWriter content = new StringWriter())
            {
                using (XmlWriter writer = new XmlTextWriter(content))
                {
                    document.Publish(writer, null);
                }
                return content.ToString();
            }
        }
    }
}
