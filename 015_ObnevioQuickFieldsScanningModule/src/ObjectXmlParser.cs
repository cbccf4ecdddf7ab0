/*
 * Turns XML for a page or a document into a new Page or Document in the current batch, each with a
 * fresh ID from the batch service. CreateBatchItem picks the parser from the opening characters.
 * CreateDocument reads the document's name, electronic file, selected properties and tokens. It
 * then cuts each Page element out as its own XML string and passes it to CreatePage. Both parsers
 * use one forward-only XmlReader, so a section is found only if it comes after the previous one,
 * and the helpers return with the reader already past what they consumed.
 */
namespace Obnevio.QuickFields.ScanningModule
{
    using System;
    using System.IO;
    using System.Collections.Generic;

    using Obnevio.QuickFields.Interfaces;
    using Obnevio.QuickFields.Models;

    using System.Xml;

    // Helper class to create BatchItem Page and Document objects
    // from user-modified image XML data.
    // Uses XmlReader instead of XmlDocument to be more efficient, we just accept user changes.
    internal static class ObjectXmlParser
    {
        /// <summary>
        /// Any input that starts with exactly these two characters is parsed as a page; anything
        /// else, including text with leading whitespace, goes to document parsing.
        /// </summary>
        const string PageXmlStart = "<P";

        const string ImageFileTag = "ImageFile";
        const string TextFileTag = "TextFile";
        const string LocationFileTag = "LocationFile";
        const string AnnotationFileTag = "AnnotationFile";
        const string TokenManagerTag = "TokenManager";
        const string StatusMessagesTag = "StatusMessages";
        const string StatusMessageTag = "StatusMessage";
        const string PropertyBagTag = "PropertyBag";
        const string TokenTag = "Token";
        const string DocumentTag = "Document";
        const string NameAttribute = "Name";
        const string ElectronicFileTag = "ElectronicFile";
        const string PagesTag = "Pages";
        const string PageTag = "Page";

        /// <summary>
        /// A null string fails at the prefix check with a NullReferenceException.
        /// </summary>
        public static BatchItem CreateBatchItem(this string objectXml, IBatchService batchService)
        {
            if (objectXml.StartsWith(PageXmlStart))
            {
                return CreatePage(objectXml, batchService);
            }
            else //A document is being added
            {
                return CreateDocument(objectXml, batchService);
            }
        }

        static Page CreatePage(string pageXml, IBatchService batchService)
        {
            // With CheckCharacters off, characters outside the XML character range do not make the
            // reader throw; dropping whitespace and comments lets each Read land on an element,
            // text or end tag.
            XmlReaderSettings xmlSettings = new XmlReaderSettings();
            xmlSettings.IgnoreWhitespace = true;
            xmlSettings.IgnoreComments = true;
            xmlSettings.CheckCharacters = false;

            Page page = new Page { ID = batchService.GenerateBatchItemID(), BatchID = batchService.CurrentBatchID };

            using (StringReader stringReader = new System.IO.StringReader(pageXml))
            {
                using (XmlReader reader = XmlReader.Create(stringReader, xmlSettings))
                {
                    //Get Image File
                    if (reader.ReadToFollowing(ImageFileTag))
                    {
                        // ReadElementString leaves the reader on the node after the closing tag,
                        // usually the next sibling. That is why each test below first checks
                        // reader.Name: calling ReadToNextSibling from there would step past that
                        // element.
                        page.ImageFile = reader.ReadElementString();
                    }

                    //Get text, location and annotation files if they exist
                    if (string.Compare(reader.Name, TextFileTag) == 0 || reader.ReadToNextSibling(TextFileTag))
                    {
                        page.TextFile = reader.ReadElementString();
                    }
                    if (string.Compare(reader.Name, LocationFileTag) == 0 || reader.ReadToNextSibling(LocationFileTag))
                    {
                        page.LocationFile = reader.ReadElementString();
                    }
                    if (string.Compare(reader.Name, AnnotationFileTag) == 0 || reader.ReadToNextSibling(AnnotationFileTag))
                    {
                        page.AnnotationFile = reader.ReadElementString();
                    }
                    //Get Tokens
                    if (string.Compare(reader.Name, TokenManagerTag) == 0 || reader.ReadToNextSibling(TokenManagerTag))
                    {
                        // A self-closing TokenManager has no children, so one Read steps past it.
                        if (reader.IsEmptyElement)
                        {
                            reader.Read();
                        }
                        else
                        {
                            // Step onto the first Token child; the loop runs until the reader
                            // lands on a node not named Token, which after the last token is the
                            // TokenManager end tag.
                            reader.Read();
                            do
                            {
                                if (reader.IsEmptyElement)
                                {
                                    // A self-closing Token carries only its name and is stored
                                    // with an empty string value; Read moves on to the next
                                    // sibling.
                                    page.AddToken(reader.GetAttribute(NameAttribute), string.Empty, true);
                                    reader.Read();
                                }
                                else
                                {
                                    string tokenName = reader.GetAttribute(NameAttribute);
                                    // ReadTokenData returns a string or a string array and leaves
                                    // the reader after the token's end tag, ready for the loop
                                    // test.
                                    object tokenData = ReadTokenData(reader);
                                    page.AddToken(tokenName, tokenData, true);
                                }
                            }
                            while (string.Compare(reader.Name, TokenTag) == 0);
                        }
                    }

                    //Get status messages
                    if (string.Compare(reader.Name, StatusMessagesTag) == 0 || reader.ReadToNextSibling(StatusMessagesTag))
                    {
                        if (reader.IsEmptyElement)
                        {
                            reader.Read();
                        }
                        else
                        {
                            // Skip moves past each whole StatusMessage element, so the loop stops
                            // at the StatusMessages end tag.
                            reader.Read();
                            while (string.Compare(reader.Name, StatusMessageTag) == 0)
                            {
                                //Status messages are not used, skip them
                                reader.Skip();
                            }
                        }
                    }
                }
            }
            return page;
        }

        static Document CreateDocument(string documentXml, IBatchService batchService)
        {
            XmlReaderSettings xmlSettings = new XmlReaderSettings();
            xmlSettings.IgnoreWhitespace = true;
            xmlSettings.IgnoreComments = true;
            xmlSettings.CheckCharacters = false;

            Document document = Document.CreateDocument(batchService.CurrentBatchID, batchService.GenerateBatchItemID());

            using (StringReader stringReader = new StringReader(documentXml))
            {
                using (XmlReader reader = XmlReader.Create(stringReader, xmlSettings))
                {
                    //Document Name
                    if (reader.ReadToFollowing(DocumentTag))
                    {
                        // A Document element without a Name attribute makes GetAttribute return
                        // null, and Trim then throws.
                        document.Name = reader.GetAttribute(NameAttribute).Trim();
                    }

                    //Electronic File
                    if (reader.ReadToFollowing(ElectronicFileTag))
                    {
                        document.ElectronicDocumentFile = reader.ReadString();
                    }

                    //Property Bag section
                    reader.ReadToFollowing(PropertyBagTag);
                    if (reader.IsEmptyElement)
                    {
                        reader.Read();
                    }
                    else
                    {
                        reader.Read();
                        // ReadPropertyElement always advances the reader, by one node or past a
                        // whole Property, so this loop reaches the PropertyBag end tag.
                        while (reader.Name != PropertyBagTag && !reader.EOF)
                        {
                            var property = ReadPropertyElement(reader);

                            if (!string.IsNullOrEmpty(property.Key))
                            {
                                // Save GEODATA and GEOTEXT as document tokens.
                                if (property.Key == "GEODATA")
                                {
                                    try
                                    {
                                        document.AddToken("_GeoData_",
                                            File.ReadAllBytes(property.Value), true);

                                        File.Delete(property.Value);
                                        continue;
                                    }
                                    catch
                                    {
                                        // If reading the file throws, the property is ignored; if
                                        // only the delete throws, the token has already been
                                        // added.
                                        continue;
                                    }
                                }
                                else if (property.Key == "GEOTEXT")
                                {
                                    // GEOTEXT is stored as text under _GeoText_, with no file
                                    // access.
                                    document.AddToken("_GeoText_",
                                        property.Value, true);
                                }
                            }
                        }
                    }

                    //Get Tokens
                    if (string.Equals(reader.Name, TokenManagerTag, StringComparison.InvariantCultureIgnoreCase)
                        || reader.ReadToNextSibling(TokenManagerTag))
                    {
                        if (reader.IsEmptyElement) //empty token manager tag
                        {
                            reader.Read();
                        }
                        else
                        {
                            reader.Read();
                            do
                            {
                                if (reader.IsEmptyElement) //empty token tag
                                {
                                    document.AddToken(reader.GetAttribute(NameAttribute), string.Empty, true);
                                    reader.Read();
                                }
                                else //full tokens
                                {
                                    string tokenName = reader.GetAttribute(NameAttribute);
                                    object tokenData = ReadTokenData(reader);
                                    document.AddToken(tokenName, tokenData, true);
                                }
                            }
                            while (string.Compare(reader.Name, TokenTag) == 0);
                        }
                    }

                    // ReadToFollowing searches only the rest of the input, so a Pages element
                    // placed before the tokens is missed.
                    if (reader.ReadToFollowing(PagesTag))
                    {
                        if (reader.ReadToDescendant(PageTag))
                        {
                            do
                            {
                                // Each Page is written out as its own string starting with the
                                // Page element and parsed by CreatePage with a fresh reader.
                                // Disposing the subtree reader leaves the outer reader on the Page
                                // end tag, where ReadToNextSibling can find the next Page.
                                using (XmlReader subTreeReader = reader.ReadSubtree())
                                {
                                    using (StringWriter subWriter = new StringWriter())
                                    {
                                        using (XmlTextWriter xmlWriter = new XmlTextWriter(subWriter))
                                        {
                                            // WriteNode copies the whole subtree; false means
                                            // default attribute values from a DTD are not added.
                                            xmlWriter.WriteNode(subTreeReader, false);
                                            document.Pages.Add(ObjectXmlParser.CreatePage(subWriter.ToString(), batchService));
                                        }
                                    }
                                }
                            }
                            while (reader.ReadToNextSibling(PageTag));
                        }
                    }
                }
            }
            return document;
        }

        /// <summary>
        /// For a node that is not a Property, this moves one node forward and returns a default
        /// pair with a null Key, which the caller skips. For a Property, it reads the Name
        /// attribute and the text of the next Data element. ReadEndElement then expects the
        /// Property end tag right after Data and throws XmlException otherwise. Example:
        /// &lt;Property Name="GEOTEXT"&gt;&lt;Data&gt;abc&lt;/Data&gt;&lt;/Property&gt; yields
        /// (GEOTEXT, abc).
        /// </summary>
        private static KeyValuePair<string, string> ReadPropertyElement(XmlReader reader)
        {
            if (reader.Name != "Property")
            {
                reader.Read();
                return new KeyValuePair<string, string>();
            }

            var name = reader.GetAttribute(NameAttribute);

            reader.ReadToFollowing("Data");

            var data = reader.ReadElementContentAsString();

            reader.ReadEndElement();

            return new KeyValuePair<string, string>(name, data);
        }

        /// <summary>
        /// With no Size attribute, the token's text is returned as one string. With an integer
        /// Size, consecutive Data children are collected, and Read then moves past the Token end
        /// tag. For example, &lt;Token Name="A"
        /// Size="2"&gt;&lt;Data&gt;x&lt;/Data&gt;&lt;Data&gt;y&lt;/Data&gt;&lt;/Token&gt; gives
        /// {"x", "y"}. A Size that does not parse gives an empty string.
        /// </summary>
        private static object ReadTokenData(XmlReader reader)
        {
            String attribute = reader.GetAttribute("Size");
            if (attribute == null)
            {
                return reader.ReadElementString();
            }
            int size = 0;
            if (int.TryParse(attribute, out size))
            {
                List<string> list = new List<string>();
                reader.Read();
                do
                {
                    list.Add(reader.ReadElementString());
                }
                while (reader.Name == "Data");
                reader.Read();
                return list.ToArray();
            }
            return string.Empty;
        }
    }
}
