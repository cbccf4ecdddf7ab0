using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using Obnevio.Encryption;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Obnevio.QuickFields.Connection
{

    using Models.Application;

    /// <summary>
    ///   Helper class that contains core utility.
    /// </summary>
    public abstract class MetadataManager
    {
        /// <summary>
        ///   Contains name of Metadata as qfservices returns and its corresponding name of aliases as assigned by the user.
        ///   QF10 only uses this list.
        /// </summary>
        static readonly Dictionary<string, string> metadataList = new Dictionary<string, string>();

        /// <summary>
        ///     Contains name of metadata that need to be removed.
        /// </summary>
        static readonly HashSet<string> removeList = new HashSet<string>();

        /// <summary>
        ///   Contains name of Metadata as qfservices returns and the full list of aliases assigned to it. Aliases not linked in
        ///   here will be ignored.
        ///   If an item mapped to multiple alias and the user assigned one of the alias to somewhere else, this list will remap
        ///   it.
        ///   QF11 only uses this list.
        /// </summary>
        static readonly Dictionary<string, List<string>> displayMetadataList = new Dictionary<string, List<string>>();

        /// <summary>
        ///   Internal key used for encryption in connection node.
        /// </summary>
        static string key = "<PROFILE_ENCRYPTION_KEY>";

        /// <summary>
        ///   Predefined guid for aes decryption
        /// </summary>
        static string aesSourceKey = "<AES_SOURCE_KEY_GUID>";

        /// <summary>
        ///   Predefined timestamp that can be used to identify security client
        /// </summary>
        static string arbitraryTimestamp = "41612.7215281944";

        /// <summary>
        ///   Predefined volumeId that can be used to identify security client
        /// </summary>
        static string volumeId = "-2";

        /// <summary>
        ///   Internal function that checks if a given name is valid.
        ///   QF10 uses this function.
        /// </summary>
        /// <param name="nodeName">Container name as return from QF10</param>
        /// <param name="list">
        ///   A list of name of Metadata as qfservices returns and its corresponding name of aliases as assigned
        ///   by the user.
        /// </param>
        /// <returns></returns>
        protected static bool CheckIsMetadata(string nodeName, IDictionary<string, string> list)
        {
            // A null list selects the shared static metadataList.
            if (list == null)
            {
                list = metadataList;
            }
            return list.ContainsKey(nodeName);
        }

        /// <summary>
        ///   Internal function that checks if a node is going to be removed.
        /// </summary>
        /// <param name="nodeName"></param>
        /// <param name="list">Nodes that are going to be removed.</param>
        /// <returns></returns>
        protected static bool CheckIsRemove(string nodeName, HashSet<string> list)
        {
            // A null list selects the shared static removeList.
            if (list == null)
            {
                list = removeList;
            }
            return list.Contains(nodeName);
        }

        /// <summary>
        ///   Internal function that checks if a given name is valid.
        ///   QF11 and above use this function only. Uses tag name as internal names.
        /// </summary>
        /// <param name="entries"></param>
        /// <param name="list">
        ///   A list of name of Metadata as qfservices returns and its corresponding name of aliases as assigned
        ///   by the user.
        /// </param>
        /// <param name="exceptions"></param>
        protected static bool CheckIsValid(IDictionary<string, Metadata> entries, IDictionary<string, string> list, HashSet<string> exceptions = null)
        {
            if (entries == null)
            {
                throw new ArgumentNullException();
            }
            if (list == null)
            {
                list = metadataList;
            }

            // The values (aliases) of list are checked against entries, not its keys, and
            // exceptions are matched against those values. An empty list gives true.
            foreach (var pair in list)
            {
                if (exceptions == null || !exceptions.Contains(pair.Value))
                {
                    if (!entries.ContainsKey(pair.Value))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        ///   Internal function that checks if metadata name is correct and throws an exception. 
        /// </summary>
        /// <param name="metadataName"></param>
        /// <param name="exceptions"></param>
        static void CheckIsException(string metadataName, HashSet<string> exceptions)
        {
            // This throws unless metadataName is listed in exceptions. A null exceptions set
            // always throws.
            if (exceptions == null || (exceptions != null && !exceptions.Contains(metadataName)))
            {
                throw new Exception(string.Format(Resource.MetadataNotFound, metadataName));
            }
        }


        /// <summary>
        ///   Internal function that returns a metadata's overlap information. A metadata can have multiple entries linked to
        ///   it.
        /// </summary>
        /// <param name="metadataName"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        protected static IList<string> InternalGetEntryNames(string metadataName, IDictionary<string, List<string>> list)
        {
            // A null list selects the shared static displayMetadataList.
            if (list == null)
            {
                list = displayMetadataList;
            }

            List<string> submetadata;

            // When found, the stored list instance itself is returned, so changes made by the
            // caller alter the shared map. When missing, a new one-element list holding
            // metadataName is returned.
            if (!list.TryGetValue(metadataName, out submetadata))
            {
                submetadata = new List<string>();
                submetadata.Add(metadataName);
            }

            return submetadata;
        }

        /// <summary>
        ///   Internal function that converts the tag and it's content to an xml object.
        /// </summary>
        /// <param name="metadataName"></param>
        /// <param name="entries"></param>
        /// <returns></returns>
        protected static XElement CreateXElementFromMetadata(string metadataName, IDictionary<string, Metadata> entries, HashSet<string> exceptions = null)
        {
            Metadata networkConnectionInfoMetadata;

            // A found entry with a null Value returns null. A missing entry returns null only when
            // its name is in exceptions; otherwise CheckIsException throws.
            if (entries.TryGetValue(metadataName, out networkConnectionInfoMetadata))
            {
                if (networkConnectionInfoMetadata.Value != null)
                {
                    // The entry's Value must contain its own metadata name as a key.
                    return QFServiceSerializer.ConvertJsonToXElement(networkConnectionInfoMetadata.Value[metadataName].ToString());
                }
            }
            else
            {
                CheckIsException(metadataName, exceptions);
            }

            return null;
        }

        /// <summary>
        ///   Internal function that adds a child element to a node.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="child"></param>
        protected static void AddNodeInNode(XElement parent, XElement child)
        {
            if (parent != null && child != null)
            {
                // AddFirst puts the child before existing children, so successive calls reverse
                // their order: adding A then B gives B, A. A null parent or child makes the call a
                // no-op.
                parent.AddFirst(child);
            }
        }

        /// <summary>
        ///   Internal function that adds an element before another.
        /// </summary>
        /// <param name="nodeAfter"></param>
        /// <param name="node"></param>
        protected static void AddNodeBeforeNode(XElement nodeAfter, XElement node)
        {
            if (nodeAfter != null && node != null)
            {
                nodeAfter.AddBeforeSelf(node);
            }
        }

        /// <summary>
        ///   Internal function that adds an element after another.
        /// </summary>
        /// <param name="nodeBefore"></param>
        /// <param name="node"></param>
        protected static void AddNodeAfterNode(XElement nodeBefore, XElement node)
        {
            if (nodeBefore != null && node != null)
            {
                nodeBefore.AddAfterSelf(node);
            }
        }

        /// <summary>
        ///   Internal function that create a metadata entry from an xml element.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="list"></param>
        /// <param name="objectId"></param>
        /// <returns></returns>
        protected static Metadata InternalCreateMetadataFromXML(XElement element, IDictionary<string, string> list, int objectId)
        {
            try
            {
                Metadata metadata = new Metadata
                {
                    Value = new Dictionary<string, object>(),
                    ObjectId = objectId,
                };

                string name;

                // The metadata name is the alias mapped to the element name, and the value is
                // keyed by that alias. An element name missing from list leaves name null. Adding
                // a null key then throws, and this is reported as InvalidXMLElement.
                list.TryGetValue(element.Name.ToString(), out name);

                metadata.Name = name;
                metadata.Value.Add(name, QFServiceSerializer.DeserializeFromXElement(element));

                return metadata;
            }
            catch
            {
                throw new Exception(string.Format(Resource.InvalidXMLElement, element.Name.ToString()));
            }
        }

        /// <summary>
        ///   Internal function that create a metadata entry from a json.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="jsonString"></param>
        /// <param name="objectId"></param>
        /// <returns></returns>
        protected static Metadata InternalCreateMetadataFromJson(string name, string jsonString, int objectId)
        {
            try
            {
                Metadata metadata = new Metadata();
                metadata.Value = new Dictionary<string, object>();
                metadata.ObjectId = objectId;

                metadata.Name = name;
                // This replaces the dictionary assigned above. Any failure, including malformed
                // JSON, is reported as JsonStringNotMetadata without the original exception. name
                // is not checked against the JSON.
                metadata.Value = QFServiceSerializer.DeserializeFromJson<Dictionary<string, object>>(jsonString);

                return metadata;
            }
            catch
            {
                throw new Exception(string.Format(Resource.JsonStringNotMetadata));
            }
        }

        /// <summary>
        ///   Internal function that modifies the value of an Xml element.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="metadata"></param>
        /// <param name="tagName"></param>
        /// <param name="tagList"></param>
        protected static void ModifyElementValue(XElement element, Metadata metadata, string tagName, IDictionary<string, string> tagList)
        {
            try
            {
                // The entry's XML holds the metadata name, then the settings node, then the tags.
                XElement xElement = element.Descendants(tagName).FirstOrDefault();
                // tagList is only consulted once the tag is found. An unmapped tagName then
                // throws, and the exception is reported as MetadataUpdateFailed.
                if (xElement != null && metadata.Value.ContainsKey(tagList[tagName]))
                {
                    // The stored value must be a string. Any other type becomes null through the
                    // as-cast, and setting Value to null throws.
                    xElement.Value = metadata.Value[tagList[tagName]] as string;
                }
            }
            catch
            {
                throw new Exception(string.Format(Resource.MetadataUpdateFailed, metadata.Name));
            }
        }

        /// <summary>
        ///   Internal function that adds a specific tag to the dictionary.
        /// </summary>
        /// <param name="metadata"></param>
        /// <param name="key"></param>
        /// <param name="container"></param>
        /// <param name="sessionTag"></param>
        protected static void AddToMetadata(Metadata metadata, string key, JContainer container, string sessionTag)
        {
            object value;

            try
            {
                // Any failure reading the tag, including a missing tag, stores an empty string
                // instead of throwing.
                value = (container[sessionTag]).Value<string>();
            }
            catch
            {
                value = string.Empty;
            }

            AddToMetadata(metadata, key, value);
        }

        /// <summary>
        ///   Internal function that adds a specific tag to the dictionary. Should be used for add direct values.
        /// </summary>
        /// <param name="metadata"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        protected static void AddToMetadata(Metadata metadata, string key, object value)
        {
            // Null is stored as an empty string, so readers never see null from this path.
            if (value == null)
            {
                value = string.Empty;
            }

            metadata.Value.Add(key, value);
        }

        /// <summary>
        ///   Internal function that adds a tag with it's value to a collection.
        /// </summary>
        /// <param name="entries"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        protected static void AddToCollection(ICollection<KeyValuePair<string, object>> entries, string key, object value)
        {
            // Only strings are blanked. Values of other types are kept as given.
            if (value == null || value is string && string.IsNullOrWhiteSpace(value as string))
            {
                value = string.Empty;
            }

            entries.Add(new KeyValuePair<string, object>(key, value));
        }

        /// <summary>
        ///   Decrypts the QF9 connection node.
        /// </summary>
        /// <param name="connectionElement"></param>
        /// <param name="nodesToRemove"></param>
        static protected void DecryptConnectionNode(XElement connectionElement, IList<XElement> nodesToRemove)
        {
            if (connectionElement == null)
            {
                throw new Exception(string.Format(Resource.MissingXMLSubElement, "{http:\\obnevio\\quickfields\\connection}ConnectionProfile", "Document"));
            }

            XElement node = connectionElement.FirstNode as XElement;
            string body = null;
            string internalKey = null;
            int encryptVersion = 1;

            // The walk covers direct children only. It ends at the first child node that is not an
            // element, because the as-cast then yields null.
            while (node != null)
            {
                if (node.Name == "ProfileId" || node.Name == "{http:\\obnevio\\quickfields\\connection}ProfileId")
                {
                    internalKey = node.Value;
                    // Nodes are only collected here, not removed. Removing the current node would
                    // detach it, so NextNode would return null and end the walk early.
                    nodesToRemove.Add(node);
                }
                else if (node.Name == "EncryptedData" ||
                         node.Name == "{http://www.w3.org/2001/04/xmlenc#}EncryptedData")
                {
                    if (node.Attribute("Version") != null)
                    {
                        // A missing Version attribute keeps version 1. A non-numeric value makes
                        // Convert.ToInt32 throw FormatException.
                        encryptVersion = Convert.ToInt32(node.Attribute("Version").Value);
                    }
                    // Value joins all descendant text, so the nested CipherData/CipherValue
                    // written by EncryptConnectionNode yields the cipher text. If either tag
                    // repeats, the last one wins.
                    body = node.Value;
                    nodesToRemove.Add(node);
                }

                node = node.NextNode as XElement;
            }

            // Both the key and the cipher text must have been found.
            if (internalKey == null || body == null)
            {
                throw new Exception(string.Format(Resource.InvalidXMLElement, "{http:\\obnevio\\quickfields\\connection}ConnectionProfile"));
            }

            AddServerRepository(connectionElement, internalKey, body, encryptVersion);
        }

        /// <summary>
        /// Converts the QF9 Fields tag to QF11 Fields tag.
        /// </summary>
        /// <param name="fieldsElement"></param>
        /// <param name="fieldDefinitions"></param>
        /// <returns></returns>
        static protected XElement ConvertFromQF9QFFieldsNode(XElement fieldsElement, List<XElement> fieldDefinitions, string defaultField)
        {
            if (fieldsElement == null)
                return null;

            Dictionary<string, List<string>> stateTemplateFields = new Dictionary<string, List<string>>();
            XElement designNode = fieldsElement.FirstNode as XElement;
            List<XElement> templateFieldDesigns = new List<XElement>();
            HashSet<string> independentFields = new HashSet<string>();
            XElement fieldPropertiesElement = new XElement("FieldProperties");
            XElement template = new XElement("Template");

            while (designNode != null)
            {
                // The Repository, HasNoFields and Name attributes are removed from the input
                // Template element itself, so the source document is changed.
                if (designNode.Name == "Template")
                {
                    XAttribute repositoryAttribute = designNode.Attribute("Repository");
                    if (repositoryAttribute != null)
                        repositoryAttribute.Remove();

                    var justDataAttribute = designNode.Attribute("HasNoFields");
                    if (justDataAttribute != null)
                        justDataAttribute.Remove();

                    XAttribute templateIdAttribute = designNode.Attribute("Id");
                    XAttribute templateNameAttribute = designNode.Attribute("Name");

                    if (templateNameAttribute != null)
                    {
                        // A template Id of -1, or no Id at all, leaves the output Template empty.
                        if (templateIdAttribute != null && templateIdAttribute.Value != "-1")
                        {
                            template.SetAttributeValue("{Obnevio.BatchProcessor.ComponentModel}Id", templateIdAttribute.Value);
                            template.Add(new XText(templateNameAttribute.Value));
                            XElement templateRequiredFields = designNode.Element("TemplateRequiredFields");

                            // We put back TemplateRequiredFields because it define the template fields that is required.
                            if (templateRequiredFields != null)
                                template.Add(new XElement(templateRequiredFields));
                        }

                        templateNameAttribute.Remove();
                    }
                }
                //Get the additional fields
                else if (designNode.Name == "AdditionalFields")
                {
                    foreach (XElement fieldNode in designNode.Elements("Field"))
                    {
                        string fieldName = fieldNode.Attribute("Name").Value;
                        // Dictionary.Add throws ArgumentException if an additional field name
                        // repeats. It also throws if a Fields node appearing earlier among the
                        // siblings already added that name. Fields checks first, so the sibling
                        // order of Fields and AdditionalFields matters.
                        stateTemplateFields.Add(fieldName, new List<string>());
                        independentFields.Add(fieldName);
                    }
                }
                //Get the Standard fields
                else if (designNode.Name == "Fields")
                {
                    foreach (XElement fieldNode in designNode.Elements("Field"))
                    {
                        string fieldName = fieldNode.Attribute("Name").Value;
                        if (!stateTemplateFields.ContainsKey(fieldName))
                        {
                            stateTemplateFields.Add(fieldName, new List<string>());
                        }

                        // Every child of a Field must be an element, because the foreach cast
                        // throws InvalidCastException on a text or comment node.
                        foreach (XElement valueNode in fieldNode.Nodes())
                        {
                            stateTemplateFields[fieldName].Add(valueNode.Value);
                        }
                    }
                }
                //Get the field's design
                else if (designNode.Name == "Designs")
                {
                    foreach (XElement fieldNode in designNode.Elements("Field"))
                    {
                        templateFieldDesigns.Add(fieldNode);
                    }
                }

                designNode = designNode.NextNode as XElement;
            }

            XElement fieldsElement2 = new XElement("Fields");
            // Only fields listed under Designs are emitted, and Count is their number. Names known
            // only from Fields or AdditionalFields are dropped.
            fieldsElement2.SetAttributeValue("Count", templateFieldDesigns.Count);
            fieldsElement2.SetAttributeValue("DefaultField", defaultField);

            foreach (XElement fieldDesignNode in templateFieldDesigns)
            {
                string fieldName = fieldDesignNode.Attribute("Name").Value;
                // A design field absent from both Fields and AdditionalFields passes null values,
                // so CreateNewField falls back to the definition's Default.
                XElement field = CreateNewField(fieldDesignNode, fieldDefinitions, stateTemplateFields.ContainsKey(fieldName) ? stateTemplateFields[fieldName] : null);
                // IsIndependent is true only for names taken from AdditionalFields.
                field.SetAttributeValue("IsIndependent", independentFields.Contains(fieldName));
                fieldsElement2.Add(field);
            }

            fieldPropertiesElement.Add(template);
            fieldPropertiesElement.Add(fieldsElement2);

            return fieldPropertiesElement;
        }

        /// <summary>
        /// Creates the element in the QF11 xml format and populates it with data QF9 data.
        /// </summary>
        /// <param name="fieldDesignElement"></param>
        /// <param name="fieldDefinitions"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        private static XElement CreateNewField(XElement fieldDesignElement, List<XElement> fieldDefinitions, IList<string> values)
        {
            string fieldName = fieldDesignElement.Attribute("Name").Value;
            // Every definition must carry a Name attribute, or the lambda throws. Without a
            // matching definition the output field holds only its Name attribute.
            XElement fieldDefinition = fieldDefinitions.Find(f => f.Attribute("Name").Value == fieldName);
            XElement field = new XElement("Field");
            field.SetAttributeValue("Name", fieldName);

            if (fieldDefinition != null)
            {
                // The definition's child elements are looked up in the definition's own namespace.
                var qfBackportNamespace = fieldDefinition.Name.NamespaceName;
                XElement idElement = fieldDefinition.Element(XName.Get("Id", qfBackportNamespace));
                XElement requiredElement = fieldDefinition.Element(XName.Get("Required", qfBackportNamespace));
                XElement multiValuedElement = fieldDefinition.Element(XName.Get("MultiValued", qfBackportNamespace));
                XAttribute groupIdAttribute = fieldDefinition.Attribute("GroupId");
                XElement sizeElement = fieldDefinition.Element(XName.Get("Size", qfBackportNamespace));
                XElement fieldTypeElement = fieldDefinition.Element(XName.Get("FieldType", qfBackportNamespace));

                // Find attributes specified in the design
                XElement referenceElement = fieldDesignElement.Element("Rank");
                XElement visibilityElement = fieldDesignElement.Element("Visibility");
                XElement regexElement = fieldDefinition.Element(XName.Get("Regex", qfBackportNamespace));
                XElement regexErrorElement = fieldDefinition.Element(XName.Get("RegexError", qfBackportNamespace));
                XElement valueElement = fieldDefinition.Element(XName.Get("Default", qfBackportNamespace));

                if (idElement != null)
                {
                    field.SetAttributeValue("Id", idElement.Value);
                }

                if (requiredElement != null)
                {
                    field.SetAttributeValue("Required", requiredElement.Value);
                }

                if (visibilityElement != null)
                {
                    field.SetAttributeValue("Visibility", visibilityElement.Value);
                }
                else
                {
                    field.SetAttributeValue("Visibility", "Visible");
                }

                if (multiValuedElement != null)
                {
                    field.SetAttributeValue("IsMultiValued", multiValuedElement.Value);
                }
                else
                {
                    field.SetAttributeValue("IsMultiValued", false);
                }

                if (sizeElement != null)
                {
                    field.SetAttributeValue("Size", sizeElement.Value);
                }
                
                if (groupIdAttribute != null)
                {
                    field.SetAttributeValue("GroupId", groupIdAttribute.Value);
                }

                if (fieldTypeElement != null)
                {
                    field.SetAttributeValue("Type", fieldTypeElement.Value);
                }

                if (referenceElement != null)
                {
                    field.SetAttributeValue("Rank", referenceElement.Value);
                }

                XElement valuesElement = new XElement("Values");

                // An empty values list still takes precedence over Default. So a field listed
                // under Fields with no value children gets an empty Values element.
                if (values != null)
                {
                    foreach (string fieldValue in values)
                    {
                        valuesElement.Add(new XElement("Value", fieldValue));
                    }
                }
                else if (valueElement != null)
                {
                    valuesElement.Add(new XElement("Value", valueElement.Value));
                }

                field.Add(valuesElement);

                // Regex precedence works as follows. A non-empty definition Regex gives
                // CustomRegex false. Otherwise a design Mask gives CustomRegex true, taking its
                // Regex and Error children. Otherwise both are empty. Regex and RegexError are
                // always emitted.
                if (regexElement != null && !regexElement.IsEmpty)
                {
                    field.SetAttributeValue("CustomRegex", false);
                    field.Add(new XElement("Regex", regexElement.Value));

                    if (regexErrorElement != null)
                    {
                        field.Add(new XElement("RegexError", regexErrorElement.Value));
                    }
                    else
                    {
                        field.Add(new XElement("RegexError", string.Empty));
                    }
                }
                else
                {
                    XElement maskElement = fieldDesignElement.Element(XName.Get("Mask"));
                    if (maskElement != null)
                    {
                        field.SetAttributeValue("CustomRegex", true);
                        regexElement = maskElement.Element("Regex");
                        field.Add(new XElement("Regex", regexElement != null ? regexElement.Value : string.Empty));
                        regexErrorElement = maskElement.Element("Error");
                        field.Add(new XElement("RegexError", regexErrorElement != null ? regexErrorElement.Value : string.Empty));
                    }
                    else
                    {
                        field.SetAttributeValue("CustomRegex", false);
                        field.Add(new XElement("Regex", string.Empty));
                        field.Add(new XElement("RegexError", string.Empty));
                    }
                }

                var zoomField = fieldDesignElement.Element(XName.Get("ZoomField"));
                var zoomFieldElement = new XElement("ZoomField");

                // Add the zoom field elementts
                if (zoomField != null)
                {
                    // An attribute that already has a parent is cloned when added, so the design
                    // element keeps its own. FieldName is left out.
                    foreach (var attribute in zoomField.Attributes())
                    {
                        if (attribute.Name.LocalName != "FieldName")
                        {
                            zoomFieldElement.Add(attribute);
                        }
                    }
                }

                var requiredFieldsElement = fieldDesignElement.Element(XName.Get("Required"));

                if (requiredFieldsElement != null)
                {
                    // The final Required is the definition's Required OR the design's Required.
                    // bool.Parse accepts "true" or "false" in any case and throws FormatException
                    // on anything else. Example: definition "false" and design "true" give "true".
                    var requiredAttribute = field.Attribute("Required");
                    var isRequired = requiredAttribute != null ? bool.Parse(requiredAttribute.Value) : false; ;
                    var isVisible = bool.Parse(requiredFieldsElement.Value);
                    field.SetAttributeValue("Required", isRequired | isVisible);
                }

                // Output child order is Values, Regex, RegexError, ZoomField. ZoomField is always
                // present, possibly with no attributes.
                field.Add(zoomFieldElement);
            }

            return field;
        }

        /// <summary>
        /// Create a new Volume tag in QF11 format
        /// </summary>
        /// <param name="volumeElement"></param>
        /// <returns></returns>
        static protected XElement ConvertFromQF9VolumeNode(XElement volumeElement)
        {
            if (volumeElement == null)
                return null;

            XElement volumeNode = new XElement("Volume");
            XElement volumeIdNode = volumeElement.Element("{Obnevio.BatchProcessor.ComponentModel}Id");

            if ((volumeIdNode) != null)
            {
                volumeNode.SetAttributeValue("Id", volumeIdNode.Value);
            }

            // int.Parse throws on a non-numeric Id. When the Id is -2 the Name element may be
            // absent. Otherwise Name must exist, or .Value throws.
            bool notFoundInRepository = volumeIdNode != null && int.Parse(volumeIdNode.Value) == -2;
            volumeNode.Value = notFoundInRepository ? string.Empty : volumeElement.Element("{Obnevio.BatchProcessor.ComponentModel}Name").Value;

            return volumeNode;
        }

        /// <summary>
        /// Populates the metadata with the given keyValuePairs.
        /// </summary>
        /// <param name="metadata"></param>
        /// <param name="entries"></param>
        /// <param name="exceptions"></param>
        protected static void InternalModifyMetadata(Metadata metadata, ICollection<KeyValuePair<string, object>> entries, HashSet<string> exceptions = null)
        {
            var modifiedEntries = new Dictionary<string, object>();

            // Merge rule: for each incoming key, the existing metadata value wins if present and
            // non-null, and new keys take the incoming value. Remaining metadata keys are then
            // appended. Keys in exceptions are dropped. A metadata key holding null is dropped
            // even when it is also incoming. Example: entries {A:1, B:2} and metadata {B:9, C:3}
            // give A:1, B:9, C:3.
            foreach (KeyValuePair<string, object> entry in entries)
            {
                if (metadata.Value.ContainsKey(entry.Key))
                {
                    if ((exceptions == null || !exceptions.Contains(entry.Key)) && metadata.Value[entry.Key] != null)
                    {
                        // Incoming keys must be unique, because a repeat makes Dictionary.Add
                        // throw ArgumentException.
                        AddToCollection(modifiedEntries, entry.Key, metadata.Value[entry.Key]);
                    }
                }
                else if (exceptions == null || !exceptions.Contains(entry.Key))
                {
                    AddToCollection(modifiedEntries, entry.Key, entry.Value);
                }
            }

            foreach (var entry in metadata.Value)
            {
                if (!modifiedEntries.ContainsKey(entry.Key) && (exceptions == null || !exceptions.Contains(entry.Key)) && entry.Value != null)
                {
                    AddToCollection(modifiedEntries, entry.Key, entry.Value);
                }
            }

            // entries is rewritten in place, so the caller's own collection receives the result.
            // It must accept Clear and Add.
            entries.Clear();
            foreach(var entry in modifiedEntries)
            {
                entries.Add(entry);
            }
        }

        /// <summary>
        /// Create a new metadata according to the passed in objectId, name and entries.
        /// </summary>
        /// <param name="objectId"></param>
        /// <param name="metadataName"></param>
        /// <param name="entries"></param>
        /// <param name="keyNames"></param>
        /// <param name="inclusion"></param>
        /// <returns></returns>
        protected static Metadata InternalBuildMetadata(int objectId, string metadataName, IEnumerable<KeyValuePair<string, object>> entries, HashSet<string> keyNames = null, bool inclusion = false)
        {
            Metadata metadata = new Metadata()
            {
                Name = metadataName,
                ObjectId = objectId,
                Value = new Dictionary<string, object>()
            };

            foreach (var entry in entries)
            {
                // When keyNames is null every entry is taken. With inclusion false the listed keys
                // are excluded; with inclusion true only the listed keys are kept. Example:
                // keyNames {B} over entries A and B gives A when excluding and B when including. A
                // repeated key throws from Dictionary.Add, and null values are stored as empty
                // strings.
                if (keyNames == null || (!inclusion && !keyNames.Contains(entry.Key)) || (inclusion && keyNames.Contains(entry.Key)))
                {
                    AddToMetadata(metadata, entry.Key, entry.Value);
                }
            }

            return metadata;
        }

        /// <summary>
        /// Gets a shallow copy a dicticlass of the metadata's values.
        /// </summary>
        /// <param name="metadata"></param>
        /// <param name="exceptions"></param>
        /// <returns></returns>
        protected static Dictionary<string, object> InternalGetMetadataValues(Metadata metadata, HashSet<string> exceptions)
        {
            var entries = new Dictionary<string, object>();

            foreach (var entry in metadata.Value)
            {
                if (exceptions == null || !exceptions.Contains(entry.Key))
                {
                    // Values are not cloned. Null and whitespace-only strings become empty
                    // strings.
                    AddToCollection(entries, entry.Key, entry.Value);
                }
            }

            return entries;
        }
    
        /// <summary>
        ///   Internal function that create the encryption for qf11 connection node
        /// </summary>
        /// <param name="element"></param>
        static protected void EncryptConnectionNode(XElement element)
        {
            // Server and Repository are required, because .Value on a missing element throws
            // NullReferenceException. User is optional and defaults to empty.
            string server = element.Element("{http:\\obnevio\\quickfields\\connection}Server").Value;
            string repository = element.Element("{http:\\obnevio\\quickfields\\connection}Repository").Value;
            string user = string.Empty;

            var userElement = element.Element("{http:\\obnevio\\quickfields\\connection}User");

            if (userElement != null)
            {
                user = userElement.Value;
            }

            // Server, Repository and User must be read before this line, because every child
            // element is removed here and replaced by ProfileId and EncryptedData.
            element.Elements().Remove();
            // Fresh guids are made on each call, so encrypting the same connection twice gives
            // different output. internalGuid is written in clear as ProfileId because decryption
            // needs it as the outer key. integrityGuid travels only inside the outer layer.
            var integrityGuid = Guid.NewGuid();
            var internalGuid = Guid.NewGuid();
            var internalXml = InternalXml(integrityGuid, server, repository, user);
            // The inner layer is encrypted first, then wrapped in InternalProfile and encrypted
            // again. AddServerRepository reverses this order.
            internalXml = LfEncryptionProvider.Encrypt(internalXml, LfEncryptionProvider.MungeTwoGuids(aesSourceKey, integrityGuid.ToString()));
            internalXml = InternalXml2(internalXml, integrityGuid);
            internalXml = LfEncryptionProvider.Encrypt(internalXml, LfEncryptionProvider.MungeTwoGuids(aesSourceKey, internalGuid.ToString()));

            var cipherValueNode = new XElement("CipherValue", internalXml);
            var cipherDataNode = new XElement("CipherData");
            var encryptedDataNode = new XElement("EncryptedData");
            var profileIdNode = new XElement("ProfileId", internalGuid.ToString());

            cipherDataNode.Add(cipherValueNode);
            encryptedDataNode.Add(cipherDataNode);
            element.Add(profileIdNode);
            element.Add(encryptedDataNode);
        }

        /// <summary>
        ///   Internal function that create a volume in qf11 format
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        protected static XElement ConvertFromQF10VolumeNode(XElement element)
        {
            if (element == null)
                return null;

            // Marker children are appended to the given element in place, and the same instance is
            // returned. An Id of -2 is what ConvertFromQF9VolumeNode reads as not found in the
            // repository, giving an empty volume name.
            element.Add(new XElement("{Obnevio.BatchProcessor.ComponentModel}repository"));
            element.Add(new XElement("{Obnevio.BatchProcessor.ComponentModel}Id", volumeId));
            element.Add(new XElement("{Obnevio.BatchProcessor.ComponentModel}user"));
            element.Add(new XElement("{Obnevio.BatchProcessor.ComponentModel}Timestamp", arbitraryTimestamp));

            return element;
        }

        /// <summary>
        ///   Internal function that create an xml string for the encrption for the app data node
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="server"></param>
        /// <param name="repository"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        private static string InternalXml(Guid guid, string server, string repository, string user)
        {
            var stringBuilder = new StringBuilder();
            using (var stringWriter = new StringWriter(stringBuilder))
            using (var xmlWriter = new XmlTextWriter(stringWriter))
            {
                xmlWriter.WriteStartElement("ConnectionInfo");
                xmlWriter.WriteElementString("Server", server);
                xmlWriter.WriteElementString("Repository", repository);
                // "(Windows Authentication)" is stored as an empty User with RequireLogin 0. Any
                // other value, including empty, is stored as given with RequireLogin 1.
                xmlWriter.WriteElementString("User", user == "(Windows Authentication)" ? string.Empty : user);
                xmlWriter.WriteElementString("RequireLogin", user == "(Windows Authentication)" ? "0" : "1");
                xmlWriter.WriteElementString("IntegrityCheck", guid.ToString());
                // Id is a new random guid on every call. AddServerRepository stops reading at
                // RequireLogin and never reads it.
                xmlWriter.WriteElementString("Id", Guid.NewGuid().ToString());
                xmlWriter.WriteEndElement();
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        ///    Internal function that creates the an XML string for the encrption for the app data node in a node secondary to variable xml.
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="guid"></param>
        /// <returns></returns>
        private static string InternalXml2(string xml, Guid guid)
        {
            var stringBuilder = new StringBuilder();
            using (var stringWriter = new StringWriter(stringBuilder))
            using (var xmlWriter = new XmlTextWriter(stringWriter))
            {
                xmlWriter.WriteStartElement("InternalProfile");
                xmlWriter.WriteElementString("ProfileName", string.Empty);
                xmlWriter.WriteElementString("IntegrityCheck", guid.ToString());
                xmlWriter.WriteStartElement("EncryptedData");
                xmlWriter.WriteStartElement("CipherData");
                xmlWriter.WriteElementString("CipherValue", xml);
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        ///   Internal function thats decrypts a cypher text.
        /// </summary>
        /// <param name="version"></param>
        /// <param name="cipherString"></param>
        /// <param name="useHashing"></param>
        /// <param name="optKey"></param>
        /// <returns></returns>
        internal static string Decrypt(int version, string cipherString, bool useHashing, string optKey)
        {
            // Version 1 uses TripleDES keyed by the fixed key concatenated with optKey. Every
            // other version number uses AES-256 with a key derived from aesSourceKey and optKey,
            // and ignores useHashing.
            if (version == 1)
            {
                return LfEncryptionProvider.Decrypt(cipherString, key + optKey, true, EncryptionAlgorithm.TripleDes, useHashing, false);
            }

            return LfEncryptionProvider.Decrypt(cipherString, LfEncryptionProvider.MungeTwoGuids(aesSourceKey, optKey), true, EncryptionAlgorithm.Aes256, false, true);
        }

        /// <summary>
        ///   Internal function that adds server, repository and user to a connection node.
        /// </summary>
        /// <param name="connectionElement"></param>
        /// <param name="internalKey"></param>
        /// <param name="body"></param>
        /// <param name="encryptVersion"></param>
        private static void AddServerRepository(XElement connectionElement, string internalKey, string body, int encryptVersion)
        {
            // Decryption undoes EncryptConnectionNode's two layers in reverse. The outer layer is
            // keyed by the ProfileId value and yields the InternalProfile XML. The IntegrityCheck
            // guid inside that XML is the key to the inner layer, which holds ConnectionInfo. Both
            // layers use the same encryptVersion.
            body = Decrypt(encryptVersion, body, true, internalKey);

            Guid integrityCode;
            body = ReadInternalXML(body, out integrityCode);
            body = Decrypt(encryptVersion, body, true, integrityCode.ToString());

            using (var reader = new StringReader(body))
            using (var xmlReader = new XmlTextReader(reader))
            {
                // No external resources are resolved while the decrypted text is parsed.
                xmlReader.XmlResolver = null;
                // These two reads step onto ConnectionInfo and then Server. The three reads that
                // follow take Server, Repository and User strictly in the order InternalXml writes
                // them. This relies on there being no declaration and no whitespace between
                // elements, as XmlTextWriter produces with its default settings.
                xmlReader.Read();
                xmlReader.Read();
                string server = xmlReader.ReadElementContentAsString();
                string repository = xmlReader.ReadElementContentAsString();
                string user = xmlReader.ReadElementContentAsString();

                // Any elements between User and RequireLogin are skipped.
                while (xmlReader.Name != "RequireLogin")
                {
                    xmlReader.Read();
                }

                // RequireLogin "0" with an empty User reads back as "(Windows Authentication)",
                // which is how InternalXml stores that name. A non-empty User with "0" reads back
                // as "(Obnevio Authentication)". With "1" the stored user name is kept as is.
                if (xmlReader.ReadElementContentAsString() == "0")
                {
                    if (string.IsNullOrEmpty(user))
                    {
                        user = "(Windows Authentication)";
                    }
                    else
                    {
                        user = "(Obnevio Authentication)";
                    }
                }

                var serverElement = new XElement("Server", server);
                var repositoryElement = new XElement("Repository", repository);
                var userElement = new XElement("User", user);

                // The new elements are appended after any existing children and carry no
                // namespace.
                connectionElement.Add(serverElement);
                connectionElement.Add(repositoryElement);
                connectionElement.Add(userElement);
            }
        }

        /// <summary>
        ///   Internal function that reads the encryption xml for the app data node
        /// </summary>
        /// <param name="body"></param>
        /// <param name="integrity"></param>
        /// <returns></returns>
        private static string ReadInternalXML(string body, out Guid integrity)
        {
            using (var reader = new StringReader(body))
            using (var xmlReader = new XmlTextReader(reader))
            {
                xmlReader.XmlResolver = null;
                // The first read lands on InternalProfile and the second on ProfileName, whose
                // content is read and discarded.
                xmlReader.Read();
                xmlReader.Read();
                xmlReader.ReadElementContentAsString();
                // IntegrityCheck must hold a guid string, otherwise the Guid constructor throws
                // FormatException.
                integrity = new Guid(xmlReader.ReadElementContentAsString());
                // These two reads step from EncryptedData through CipherData onto CipherValue,
                // matching the nesting written by InternalXml2. The returned text is still
                // encrypted.
                xmlReader.Read();
                xmlReader.Read();
                return xmlReader.ReadElementContentAsString();
            }
        }
    }

    /// <summary>
    ///   Class that inherit Display name attribute
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    class QFDisplayNameAttribute : DisplayNameAttribute
    {
        /// <summary>
        /// Inherited Constructor
        /// </summary>
        /// <param name="name"></param>
        public QFDisplayNameAttribute(string name) : base(name)
        {
        }
    }
}
