/*
 * Converts document class metadata between three forms: XML nodes inside a document class element,
 * JSON strings stored per entry name, and Metadata objects. Static tables map XML node names to
 * entry names. The CreateMetadata paths read nodes, reshaping legacy layout nodes first when
 * asked. InsertMetadata and ReplaceMetadata write nodes back after the Count child and before
 * SampleImages. The names "storage" and "workflow" are composite: BuildMetadata assembles them
 * from the connection profile, qf document properties and run workflow options entries, and
 * AddMetadataChangeToEntries writes edits back into those same entries through the childrenList
 * names. The class keeps no state besides its static lookup tables, which nothing here changes.
 */
namespace Obnevio.QuickFields.Connection
{
    using Obnevio.QuickFields.Connection.Models.Application;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Xml;
    using System.Xml.Linq;

    /// <summary>
    /// Static helpers layered on the MetadataManager base helpers. Every method here that returns a
    /// Metadata sets its ObjectType to DocumentClass.
    /// </summary>
    public class DocumentClassMetadataManager : MetadataManager
    {
        // A dictionary of displayname of metadata to json files of metadata.
        private static readonly Dictionary<string, string> metadataList = new Dictionary<string, string>
        {
            { "SendingDocumentOptions", "sending document options" },
            { "UpdatePageOptions", "update page options" },
            { "MetadataUpdateOptions", "metadata update options" },
            { "RunWorkflowOptions", "run workflow options" },
            { "Profile", "profile" },
            { "QFDocumentProperties", "qf document properties" },
            { "ReviewerOptions", "review options" },
            { "DocumentAccessRightsOptions", "document access rights options" }
        };

        // A dictionary of displayname of metadata to json files of metadata.
        private static readonly Dictionary<string, string> newMetadataList = new Dictionary<string, string>
        {
            { "SendingDocumentOptions", "sending document options" },
            { "UpdatePageOptions", "update page options" },
            { "MetadataUpdateOptions", "metadata update options" },
            { "RunWorkflowOptions", "run workflow options" },
            { "{http:\\obnevio\\quickfields\\connection}ConnectionProfile", "connection profile" },
            { "ReviewerOptions", "review options" },
            { "DocumentAccessRightsOptions", "document access rights options" },
            { "DocumentProperties", "document properties" }
        };

        // List of metadata which will be read/written from/to xml. These will throw an exception if invosked with GetEntry since there is no JSON to obtain metadata from. 
        private static HashSet<string> exceptionList = new HashSet<string>
        {
            "run workflow options",
        };

        // A set of xml node names to remove from the document class template.
        private static readonly HashSet<string> removeList = new HashSet<string>
        {
            "RepositoryInfo"
        };

        /// <summary>
        /// Maps the two composite metadata names to the stored entries behind them. GetEntryNames
        /// returns these lists, and the same two names are the special cases in BuildMetadata and
        /// AddMetadataChangeToEntries. The storage list names the "qf document properties" entry,
        /// which is also the entry BuildStorageMetadata and ModifyStorageMetadata read.
        /// </summary>
        private static readonly Dictionary<string, List<string>> displayMetadataList = new Dictionary<string, List<string>>
        {
            { "storage", new List<string>{ "connection profile", "qf document properties" } },
            { "workflow", new List<string>{ "run workflow options" } }
        };

        // A dictionary of children node name against their parent node's name.
        private static readonly Dictionary<string, string> childrenList = new Dictionary<string, string>
        {
            { "Workflow", "workflow name" },
            { "WorkflowServer", "workflow server" },
            { "WebService", "workflow web service" },
            { "Server", "server" },
            { "Repository", "repository" },
            { "User", "user" },
            { "DocumentName", "document name" },
            { "FolderPath", "folder path" }
        };

        /// <summary>
        /// Check if the node name is considered as a meta data.
        /// </summary>
        /// <param name="nodeName"> The Xml node name of the document class. </param>
        /// <returns> True if the node is a meta data; otherwise false. </returns>
        public static bool IsMetadata(string nodeName, bool isLegacy = false)
        {
            // The flag only picks which name table is consulted. Profile and QFDocumentProperties
            // appear only in the legacy table, while DocumentProperties and the namespaced
            // ConnectionProfile appear only in the current one.
            if (isLegacy)
            {
                return CheckIsMetadata(nodeName, metadataList);
            }
            else
            {
                return CheckIsMetadata(nodeName, newMetadataList);
            }
        }

        /// <summary>
        /// Check if the specified element is removable.
        /// </summary>
        /// <param name="nodeName"> The Xml node name of the document class. </param>
        /// <returns> True if removable; otherwise false. </returns>
        public static bool IsRemove(string nodeName)
        {
            return CheckIsRemove(nodeName, removeList);
        }

        /// <summary>
        /// Check if the entries contain all the necessary entries.
        /// </summary>
        /// <param name="entries"> The collection of metadata entries. </param>
        /// <returns> True if all necessary entries are presented; otherwise false. </returns>
        public static bool IsValid(IDictionary<string, Metadata> entries)
        {
            // Always checked against the current table, with the run workflow options entry passed
            // as the exception set.
            return CheckIsValid(entries, newMetadataList, exceptionList);
        }

        /// <summary>
        /// Get the list of entry names of a particular metadata for display, return the metadata name if it does not contain sub-entry.
        /// </summary>
        /// <param name="metadataName"> The metadata name. </param>
        /// <returns> A list of names. </returns>
        public static IList<string> GetEntryNames(string metadataName)
        {
            // For "storage" or "workflow" the lists come from displayMetadataList.
            return InternalGetEntryNames(metadataName, displayMetadataList);
        }

        /// <summary>
        /// Gets the metadata list.
        /// </summary>
        /// <returns>
        /// List of metadata.
        /// </returns>
        public static IDictionary<string, string> GetMetadataList()
        {
            // Returns the static table itself rather than a copy, so every caller sees one shared
            // instance.
            return newMetadataList;
        }

        /// <summary>
        /// Reads the JSON stored under the "document access rights options" entry into AccessRight
        /// objects, each typed as Document. A null or empty string yields an empty list, as does a
        /// DocumentAccessRights node with no children.
        /// </summary>
        public static IEnumerable<AccessRight> ParseDocumentAccessRightsOptionsJson(string jsonData)
        {
            List<AccessRight> items = new List<AccessRight>();
            if (!string.IsNullOrEmpty(jsonData))
            {
                JToken json = QFServiceSerializer.DeserializeFromJson(jsonData) as JToken;
                // Expected path: the entry name, then DocumentAccessRightsOptions, then
                // DocumentAccessRights. The AccessRight child below that may hold one object or an
                // array.
                JToken data = json["document access rights options"]["DocumentAccessRightsOptions"]["DocumentAccessRights"];
                if (data.HasValues)
                {
                    JToken accessRights = data["AccessRight"];
                    if (accessRights.HasValues)
                    {
                        // Several rights arrive as an array. A single right arrives as a plain
                        // object and is handled by the else branch with the same field mapping.
                        if (accessRights is JArray)
                        {
                            foreach (var accessRight in (JArray)accessRights)
                            {
                                AccessRight item = new AccessRight();
                                item.UserId = accessRight["@Id"].Value<int>();
                                item.Name = accessRight["Name"].Value<string>();
                                // The integer is cast straight to the enum, so an @AccessRight of
                                // 3 becomes (ObjectAccessRights)3.
                                item.Rights = (ObjectAccessRights)accessRight["@AccessRight"].Value<int>();
                                item.ObjectType = ObjectType.Document;
                                items.Add(item);
                            }
                        }
                        else
                        {
                            AccessRight item = new AccessRight();
                            item.UserId = accessRights["@Id"].Value<int>();
                            item.Name = accessRights["Name"].Value<string>();
                            item.Rights = (ObjectAccessRights)accessRights["@AccessRight"].Value<int>();
                            item.ObjectType = ObjectType.Document;
                            items.Add(item);
                        }
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Reads the "review options" JSON entry into Reviewer objects tied to the given document
        /// class id. Null or empty input yields an empty list.
        /// </summary>
        public static IEnumerable<Reviewer> ParseReviewOptionsJson(string jsonData, int documentClassId)
        {
            List<Reviewer> items = new List<Reviewer>();
            if (!string.IsNullOrEmpty(jsonData))
            {
                JToken json = QFServiceSerializer.DeserializeFromJson(jsonData) as JToken;
                JToken data = json["review options"]["ReviewerOptions"];
                // RequireAll is read once for the whole list and copied into every reviewer's
                // IsRequired; this JSON shape has no per-reviewer flag.
                bool requireAll = data["@RequireAll"].Value<bool>();
                JToken reviewers = data["Reviewers"];
                if (reviewers.HasValues)
                {
                    JToken reviewer = reviewers["Reviewer"];
                    if (reviewer.HasValues)
                    {
                        // An array means several reviewers and a lone object means one; both
                        // branches map the same fields.
                        if (reviewer is JArray)
                        {
                            foreach (var element in (JArray)reviewer)
                            {
                                // IsGroup is optional in the JSON and defaults to false when the
                                // key is missing.
                                bool isGroup = false;
                                if (element["@IsGroup"] != null)
                                {
                                    isGroup = element["@IsGroup"].Value<bool>();
                                }

                                // Id and UserId are both filled from @Id, because the JSON carries
                                // no separate reviewer record id.
                                items.Add(new Reviewer()
                                {
                                    Id = element["@Id"].Value<int>(),
                                    IsRequired = requireAll,
                                    UserId = element["@Id"].Value<int>(),
                                    UserName = element["Name"].Value<string>(),
                                    IsGroup = isGroup,
                                    DocumentClassId = documentClassId,
                                });
                            }
                        }
                        else
                        {

                            bool isGroup = false;
                            if (reviewer["@IsGroup"] != null)
                            {
                                isGroup = reviewer["@IsGroup"].Value<bool>();
                            }

                            items.Add(new Reviewer()
                            {
                                Id = reviewer["@Id"].Value<int>(),
                                IsRequired = requireAll,
                                UserId = reviewer["@Id"].Value<int>(),
                                UserName = reviewer["Name"].Value<string>(),
                                IsGroup = isGroup,
                                DocumentClassId = documentClassId,
                            });
                        }
                    }
                }
            }
            return items;
        }

        public static string ConvertReviewerOptionsToJson(IEnumerable<Reviewer> reviewers)
        {
            bool isRequired = false;
            JArray reviewerObjects = new JArray();
            foreach (var reviewer in reviewers)
            {
                // RequireAll becomes true as soon as any one reviewer is required. Example: two
                // reviewers with IsRequired false and true give RequireAll true, and parsing that
                // JSON back marks both reviewers as required.
                if (!isRequired && reviewer.IsRequired)
                {
                    isRequired = true;
                }
                JObject reviewerObject = new JObject();
                // Only UserId is written, as @Id. Reviewer.Id is not stored, and parsing fills
                // both properties from this one value.
                reviewerObject["@Id"] = reviewer.UserId; 
                reviewerObject["@IsGroup"] = reviewer.IsGroup; 
                reviewerObject["Name"] = reviewer.UserName; 
                reviewerObjects.Add(reviewerObject);
            }

            JObject reviewersObject = new JObject();
            reviewersObject["Reviewer"] = reviewerObjects;
            JObject reviewOptionsObject = new JObject();
            reviewOptionsObject["@RequireAll"] = isRequired;
            reviewOptionsObject["Reviewers"] = reviewersObject;
            JObject reviewerOptionsObject = new JObject();
            reviewerOptionsObject["ReviewerOptions"] = reviewOptionsObject;

            JObject jsonResult = new JObject();
            jsonResult["review options"] = reviewerOptionsObject;
            // JObject.ToString produces indented JSON text.
            return jsonResult.ToString();
        }

        /// <summary>
        /// Create metadata based on the provided json string
        /// </summary>
        /// <param name="name"> The name of the metadata.</param>
        /// <param name="value"> The string represents a json. </param>
        /// <param name="objectId"> the associated object id of the metadata. </param>
        /// <returns>A meta data based on the json string. </returns>
        private static Metadata CreateMetadata(string name, string value, int objectId)
        {
            return CreateMetadataFromJson(name, value, objectId);
        }

        /// <summary>
        /// Create Metadata from xml string
        /// </summary>
        /// <param name="element"> The xml element of the document class. </param>
        /// <param name="isLegacy">
        /// Determine if it is a Quickfields 9 xml. 
        /// </param>
        /// <param name="objectId"> the associated object id of the metadata </param>
        /// <returns>A meta data based on the xml element. </returns>
        public static Metadata CreateMetadata(XElement element, bool isLegacy = false, int objectId = 0)
        {
            if (element == null)
            {
                throw new System.ArgumentNullException();
            }

            // Without the legacy flag the element goes untouched to the builder that uses the
            // current name table.
            if (isLegacy)
            {
                if (element.Name == "SendingDocumentOptions")
                {
                    element = ConvertFromQF9SendingDocumentOptionsNode(element);
                }
                else if (element.Name == "UpdatePageOptions")
                {
                    element = ConvertFromQF9UpdatePageOptionsNode(element);
                }
                else if (element.Name == "MetadataUpdateOptions")
                {
                    element = ConvertFromQF9MetadataUpdateOptionsNode(element);
                }
                else if (element.Name == "RunWorkflowOptions")
                {
                    element = ConvertFromQF9RunWorkflowOptionsNode(element);
                }
                else if (element.Name == "Profile")
                {
                    // Profile is the only legacy node here whose converter reshapes the element;
                    // the other converters return it unchanged.
                    element = ConvertFromQF9ProfileNode(element);
                }
                else if (element.Name == "ReviewerOptions")
                {
                    element = ConvertFromQF9ReviewOptionsNode(element);
                }
                else if (element.Name == "DocumentAccessRightsOptions")
                {
                    element = ConvertFromQF9DocAccessRightsOptionsNode(element);
                }
                else
                {
                    throw new System.Exception(string.Format(Resource.XMLElementNotMetadata, element.Name.ToString()));
                }
            }

            Metadata metadata = CreateMetadataFromXML(element, newMetadataList, objectId);

            return metadata;
        }

        /// <summary>
        /// Entry point for legacy QFDocumentProperties nodes; any other element name throws
        /// ArgumentOutOfRangeException. The node is always converted to the current
        /// DocumentProperties shape before the Metadata is built. fieldDefinitions and
        /// defaultField, in the form GetFieldDefinitions returns, feed the QFFields conversion, and
        /// tagDefinitions supply tag details.
        /// </summary>
        public static Metadata CreateDocumentPropertiesMetadata(XElement element, List<XElement> fieldDefinitions, List<XElement> tagDefinitions, string defaultField, bool isLegacy = false, int objectId = 0)
        {
            if (element == null)
            {
                throw new ArgumentNullException();
            }

            if (element.Name != "QFDocumentProperties")
            {
                throw new ArgumentOutOfRangeException("element.Name");
            }

            element = ConvertFromQF9QFDocumentPropertiesNode(element, fieldDefinitions, tagDefinitions, defaultField);

            Metadata metadata = CreateMetadataFromXML(element, newMetadataList, objectId);

            return metadata;
        }

        /// <summary>
        /// Builds a new DocumentProperties element from the children of a legacy
        /// QFDocumentProperties node. As a side effect, the References, TagValues and Processes
        /// children it meets are detached from the source node once the walk is done.
        /// </summary>
        private static XElement ConvertFromQF9QFDocumentPropertiesNode(XElement element, List<XElement> fieldDefinitions, List<XElement> tagDefinitions, string defaultField)
        {
            if (element == null)
            {
                return null;
            }

            // The walk starts only if the first child is an element; otherwise an empty
            // DocumentProperties is returned.
            XNode currentNode = element.FirstNode as XElement;
            XElement newQFDocumentPropertiesElement = new XElement("DocumentProperties");
            var previousElements = new List<XElement>();

            while (currentNode != null)
            {
                XElement currentElement = currentNode as XElement;

                if (currentElement.Name == @"DocumentName")
                {
                    // The child still has a parent, so LINQ to XML adds a copy and the original
                    // stays in the source node.
                    newQFDocumentPropertiesElement.Add(currentElement);
                }
                else if (currentElement.Name == @"FolderPath")
                {
                    newQFDocumentPropertiesElement.Add(currentElement);
                }
                else if (currentElement.Name == "{Obnevio.BatchProcessor.ComponentModel}VolumeProperties")
                {
                    // The namespaced VolumeProperties child is handed to its own converter.
                    newQFDocumentPropertiesElement.Add(ConvertFromQF9VolumeNode(currentElement));
                }
                else if (currentElement.Name == "QFFields")
                {
                    // QFFields is rebuilt using the caller's field definitions and default field
                    // name.
                    newQFDocumentPropertiesElement.Add(ConvertFromQF9QFFieldsNode(currentElement, fieldDefinitions, defaultField));
                }
                else if (currentElement.Name == "Tags")
                {
                    // Collects the ids of TagRef entries whose IsHidden converts to true. A
                    // missing or false attribute leaves that tag visible.
                    HashSet<string> hiddenTags = new HashSet<string>();
                    foreach (var tagRef in currentElement.Element("References").Elements("TagRef"))
                    {
                        if (tagRef.Attribute("IsHidden") != null)
                        {
                            if (Convert.ToBoolean(tagRef.Attribute("IsHidden").Value))
                            {
                                hiddenTags.Add(tagRef.Attribute("Id").Value);
                            }
                        }
                    }

                    // References is only read for hidden flags and is queued for detaching;
                    // nothing from it is copied.
                    previousElements.Add(currentElement.Element("References"));


                    XElement tagValues = currentElement.Element("TagValues");
                    List<KeyValuePair<string, XElement>> tagList = new List<KeyValuePair<string, XElement>>();

                    // A Tags element is added to the result only when a TagValues child exists.
                    // Without one, the Tags child contributes nothing, though its References is
                    // still detached.
                    if (tagValues != null)
                    {
                        foreach (var tag in tagValues.Elements())
                        {
                            // Each tag value becomes a Tag element with defaults IsSecure false
                            // and an empty Description, which the definition pass below may
                            // overwrite. The Comment attribute moves into a Comment child element.
                            var comment = tag.Attribute("Comment");
                            XElement tagElement = new XElement("Tag");
                            tagElement.Add(new XAttribute("Name", tag.Attribute("Name").Value));
                            string id = tag.Attribute("Id").Value;
                            tagElement.Add(new XAttribute("Id", id));
                            tagElement.Add(new XAttribute("IsHidden", hiddenTags.Contains(id)));
                            tagElement.Add(new XAttribute("IsSecure", false));
                            tagElement.Add(new XAttribute("Description", string.Empty));
                            tagElement.Add(new XElement("Comment", comment.Value));
                            tagList.Add(new KeyValuePair<string, XElement>(id, tagElement));
                        }

                        XElement groupedTagValues = new XElement("Tags");
                        if (tagList.Any())
                        {
                            // length lets the pass stop once that many matching definitions have
                            // been handled. Example: with two tag values and ten definitions, the
                            // loop ends right after the second definition whose Id matches one of
                            // them.
                            int length = tagList.Count();
                            int count = 0;
                            foreach (var tagDefinition in tagDefinitions)
                            {
                                // Any exception in a pass, such as a definition missing its Id,
                                // TagType or Description element, ends that pass and moves on to
                                // the next definition. Changes already made in that pass stay, and
                                // the match is not counted.
                                try
                                {
                                    var tagDefId = tagDefinition.Element("{Obnevio.BatchProcessor.ComponentModel}Id").Value;

                                    // Definitions for tags this document does not use are skipped
                                    // without counting.
                                    if (!tagList.Any(t => t.Key == tagDefId))
                                    {
                                        continue;
                                    }

                                    var tagXElement = tagList.First(t => t.Key == tagDefId);

                                    string tagType = tagDefinition.Element("{Obnevio.BatchProcessor.ComponentModel}TagType").Value;
                                    // Any tag type other than Information, compared without case,
                                    // marks the tag secure.
                                    if (!tagType.Equals("Information", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        tagXElement.Value.Attribute("IsSecure").Value = true.ToString();
                                    }

                                    string description = tagDefinition.Element("{Obnevio.BatchProcessor.ComponentModel}Description").Value;
                                    // An empty description in the definition keeps the empty
                                    // default.
                                    if (!string.IsNullOrEmpty(description))
                                    {
                                        tagXElement.Value.Attribute("Description").Value = description;
                                    }

                                    if (length == ++count)
                                    {
                                        break;
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }

                        // The output keeps the order of TagValues, not the order of the
                        // definitions.
                        foreach (var tag in tagList)
                        {
                            groupedTagValues.Add(tag.Value);
                        }

                        newQFDocumentPropertiesElement.Add(groupedTagValues);
                        previousElements.Add(tagValues);
                    }
                }
                else if (currentElement.Name == "Processes")
                {
                    // Processes is left out of the result and detached from the source.
                    previousElements.Add(currentElement);
                }

                // The walk ends at the first following sibling that is not an element, such as a
                // comment or text node; children after it are not converted.
                currentNode = currentNode.NextNode as XElement;
            }

            // Detaching waits until after the walk because removing the current node would clear
            // its NextNode and end the loop early.
            previousElements.Remove();

            return newQFDocumentPropertiesElement;
        }

        /// <summary>
        /// Returns the inner namespaced ConnectionProfile element rather than the Profile wrapper.
        /// A copy taken before DecryptConnectionNode runs is renamed EncryptedMessage and appended
        /// inside it. The result therefore holds both what the helper leaves and the untouched
        /// original content.
        /// </summary>
        private static XElement ConvertFromQF9ProfileNode(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            List<XElement> connectionProfile = new List<XElement>();
            XElement connection = element.Element("{http:\\obnevio\\quickfields\\connection}ConnectionProfile");
            XElement edited = new XElement(connection);
            edited.Name = "{http:\\obnevio\\quickfields\\connection}EncryptedMessage";
            // The helper is given a list to fill, and every node in it is detached from the tree
            // right after.
            DecryptConnectionNode(connection, connectionProfile);
            connectionProfile.Remove();
            connection.Add(edited);

            return connection;
        }

        /// <summary>
        /// These legacy read converters return their element unchanged; on this path only Profile
        /// and QFDocumentProperties are reshaped.
        /// </summary>
        private static XElement ConvertFromQF9RunWorkflowOptionsNode(XElement element)
        {
            return element;
        }

        private static XElement ConvertFromQF9ReviewOptionsNode(XElement element)
        {
            return element;
        }

        private static XElement ConvertFromQF9DocAccessRightsOptionsNode(XElement element)
        {
            return element;
        }

        private static XElement ConvertFromQF9MetadataUpdateOptionsNode(XElement element)
        {
            return element;
        }

        private static XElement ConvertFromQF9UpdatePageOptionsNode(XElement element)
        {
            return element;
        }

        private static XElement ConvertFromQF9SendingDocumentOptionsNode(XElement element)
        {
            // should not have any information to convert from xml 
            return element;
        }

        /// <summary>
        /// Reverse of the legacy read: turns a current DocumentProperties element into a
        /// QFDocumentProperties node. The result holds DocumentName, FolderPath, a VolumeProperties
        /// block, QFFields built from FieldProperties, and Tags. AssignTagTokens and
        /// AssignFieldTokens are derived from whether any tags or fields were written.
        /// </summary>
        private static XElement ConvertFromQF10QFDocumentPropertiesNode(XElement qfDocumentPropertiesNode)
        {
            if (qfDocumentPropertiesNode == null)
            {
                return null;
            }

            XElement qfDocumentPropertiesResultNode = new XElement("QFDocumentProperties");
            // DocumentName and FolderPath still belong to the source, so copies are added.
            qfDocumentPropertiesResultNode.Add(qfDocumentPropertiesNode.Element(@"DocumentName"));
            qfDocumentPropertiesResultNode.Add(qfDocumentPropertiesNode.Element(@"FolderPath"));

            // Only the volume name and Id come from the source Volume element. Repository and user
            // are left empty and Timestamp is 0.
            XElement volumeNode = new XElement(System.Xml.Linq.XName.Get("{Obnevio.BatchProcessor.ComponentModel}VolumeProperties"));
            volumeNode.Add(new XElement(System.Xml.Linq.XName.Get("{Obnevio.BatchProcessor.ComponentModel}Name"), qfDocumentPropertiesNode.Element(@"Volume").Value));
            volumeNode.Add(new XElement(System.Xml.Linq.XName.Get("{Obnevio.BatchProcessor.ComponentModel}repository"), string.Empty));
            volumeNode.Add(new XElement(System.Xml.Linq.XName.Get("{Obnevio.BatchProcessor.ComponentModel}Id"), qfDocumentPropertiesNode.Element(@"Volume").Attribute(@"Id").Value));
            volumeNode.Add(new XElement(System.Xml.Linq.XName.Get("{Obnevio.BatchProcessor.ComponentModel}user"), string.Empty));
            volumeNode.Add(new XElement(System.Xml.Linq.XName.Get("{Obnevio.BatchProcessor.ComponentModel}Timestamp"), 0));
            qfDocumentPropertiesResultNode.Add(volumeNode);

            XElement fieldPropertiesElement = qfDocumentPropertiesNode.Element("FieldProperties");
            XElement qfFieldsNode = new XElement("QFFields");

            XElement templateNode = new XElement("Template");
            XElement templatePropertiesNode = fieldPropertiesElement.Element("Fields");
            XElement defaultFieldPropertiesNode = fieldPropertiesElement.Element("Template");
            // The template name is the first child only when that child is text. Example:
            // <Template Id="4">Invoice<TemplateRequiredFields/></Template> gives Name Invoice and
            // Id 4. A Template without an Id attribute gets Id -1.
            templateNode.SetAttributeValue("Name", defaultFieldPropertiesNode.FirstNode is XText firstNode ? firstNode.Value : string.Empty);

            if (defaultFieldPropertiesNode.Attribute("Id") != null)
            {
                templateNode.SetAttributeValue("Id", defaultFieldPropertiesNode.Attribute("Id").Value);
            }
            else
            {
                templateNode.SetAttributeValue("Id", -1);
            }

            templateNode.SetAttributeValue("Repository", string.Empty);
            // DefaultField is read from FieldProperties/Fields, not from Template.
            templateNode.SetAttributeValue("DefaultField", templatePropertiesNode.Attribute("DefaultField").Value);

            // Cleared by the first Field seen; it drives both HasNoFields and AssignFieldTokens.
            bool hasNoFields = true;

            XElement requiredFieldsElement = defaultFieldPropertiesNode.Element("TemplateRequiredFields");
            if (requiredFieldsElement != null)
            {
                templateNode.Add(new XElement(requiredFieldsElement));
            }

            XElement additionalFieldsConvertedNode = new XElement("AdditionalFields");
            XElement fieldListNode = new XElement("Fields");
            XElement regularFieldsConvertedNode = new XElement("Designs");
            // rank is the 1-based position of each Field and is used only when the field has no
            // Rank attribute. fieldCount counts the fields that are not independent.
            int rank = 0;
            int fieldCount = 0;
            foreach (var fieldDefinitionNode in fieldPropertiesElement.Element("Fields").Elements("Field"))
            {
                bool isIndependent = bool.Parse(fieldDefinitionNode.Attribute("IsIndependent").Value);
                // A field appears in the Fields list with its values only when Values exists and
                // has content.
                bool hasValues = fieldDefinitionNode.Element("Values") != null && !fieldDefinitionNode.Element("Values").IsEmpty;
                hasNoFields = false;
                rank++;

                // Independent fields are listed under AdditionalFields by name and Id; the others
                // only raise fieldCount. Every field, independent or not, also gets a Designs
                // entry below.
                if (isIndependent)
                {
                    XElement addtionalField = new XElement("Field");
                    addtionalField.SetAttributeValue("Name", fieldDefinitionNode.Attribute("Name").Value);
                    if (fieldDefinitionNode.Attribute("Id") != null)
                    {
                        addtionalField.SetAttributeValue("Id", fieldDefinitionNode.Attribute("Id").Value);
                    }
                    else
                    {
                        addtionalField.SetAttributeValue("Id", -1);
                    }

                    additionalFieldsConvertedNode.Add(addtionalField);
                }
                else
                {
                    fieldCount++;
                }

                if (hasValues)
                {
                    XElement defaultField = new XElement("Field");
                    defaultField.SetAttributeValue("Name", fieldDefinitionNode.Attribute("Name").Value);
                    defaultField.SetAttributeValue("type", fieldDefinitionNode.Attribute("Type").Value);

                    foreach (var value in fieldDefinitionNode.Element("Values").Elements("Value"))
                    {
                        defaultField.Add(new XElement("Value", value.Value));
                    }

                    fieldListNode.Add(defaultField);
                }
                else
                {
                    fieldListNode.SetAttributeValue("Count", 0);
                }

                XElement regularField = new XElement("Field");
                regularField.SetAttributeValue("Name", fieldDefinitionNode.Attribute("Name").Value);
                regularField.SetAttributeValue("Type", fieldDefinitionNode.Attribute("Type").Value);
                regularField.SetAttributeValue("Size", fieldDefinitionNode.Attribute("Size").Value);
                regularField.SetAttributeValue("IsMultiValued", fieldDefinitionNode.Attribute("IsMultiValued").Value);
                var groupId = fieldDefinitionNode.Attribute("GroupId");
                if (groupId != null)
                {
                    regularField.SetAttributeValue("GroupId", groupId.Value);
                }

                if (fieldDefinitionNode.Attribute("Id") != null)
                {
                    regularField.SetAttributeValue("Id", fieldDefinitionNode.Attribute("Id").Value);
                }
                else
                {
                    regularField.SetAttributeValue("Id", -1);
                }

                // Example: fields A (no Rank), B (Rank 5) and C (no Rank) get Rank 1, 5 and 3 in
                // that order, since rank counts every field.
                if (fieldDefinitionNode.Attribute("Rank") == null)
                {
                    regularField.Add(new XElement("Rank", rank));
                }
                else
                {
                    regularField.Add(new XElement("Rank", fieldDefinitionNode.Attribute("Rank").Value));
                }

                var required = fieldDefinitionNode.Attribute("Required");
                if (required != null)
                {
                    regularField.Add(new XElement("Required", required.Value));
                }

                var visibility = fieldDefinitionNode.Attribute("Visibility");
                if (visibility != null)
                {
                    regularField.Add(new XElement("Visibility", visibility.Value));
                }

                var hasMask = fieldDefinitionNode.Attribute("CustomRegex");
                // A mask is written only when CustomRegex parses as true, and then Regex and
                // RegexError child values are read from the field.
                if (hasMask != null && bool.Parse(hasMask.Value))
                {
                    XElement maskNode = new XElement("Mask");
                    maskNode.Add(new XElement("Regex", fieldDefinitionNode.Element("Regex").Value));
                    maskNode.Add(new XElement("RegexError", fieldDefinitionNode.Element("RegexError").Value));
                    regularField.Add(maskNode);
                }

                var zoomFieldElement = fieldDefinitionNode.Element("ZoomField");
                // A ZoomField with no attributes is left out; one with attributes is copied whole.
                if (zoomFieldElement != null && zoomFieldElement.HasAttributes)
                {
                    regularField.Add(zoomFieldElement);
                }

                regularFieldsConvertedNode.Add(regularField);
            }

            // Count ends up as the number of non-independent fields. Example: one independent
            // field and two others give Count 2.
            fieldListNode.SetAttributeValue("Count", fieldCount);

            templateNode.SetAttributeValue("HasNoFields", hasNoFields);

            qfFieldsNode.Add(templateNode);
            qfFieldsNode.Add(additionalFieldsConvertedNode);
            qfFieldsNode.Add(fieldListNode);
            qfFieldsNode.Add(regularFieldsConvertedNode);

            XElement tagsNode = new XElement("Tags");

            foreach (var tagNode in qfDocumentPropertiesNode.Element(@"Tags").Elements(@"Tag"))
            {
                XElement newTagNode = new XElement("Tag");
                newTagNode.SetAttributeValue("Id", tagNode.Attribute("Id").Value);
                newTagNode.SetAttributeValue("Name", tagNode.Attribute("Name").Value);
                // Each Tag's Comment child goes back into a Comment attribute, reversing the
                // legacy read.
                newTagNode.SetAttributeValue("Comment", tagNode.Element("Comment").Value);

                tagsNode.Add(newTagNode);
            }

            qfDocumentPropertiesResultNode.Add(qfFieldsNode);
            qfDocumentPropertiesResultNode.Add(tagsNode);

            // A Tags element with no children counts as empty, so AssignTagTokens is false when
            // there are no tags.
            qfDocumentPropertiesResultNode.SetAttributeValue("AssignTagTokens", !tagsNode.IsEmpty);
            qfDocumentPropertiesResultNode.SetAttributeValue("AssignFieldTokens", !hasNoFields);

            return qfDocumentPropertiesResultNode;
        }

        /// <summary>
        /// Wraps a current ConnectionProfile in a legacy Profile element. If an EncryptedMessage
        /// child is present, as ConvertFromQF9ProfileNode leaves one, that child is renamed back to
        /// ConnectionProfile and becomes the only content, and the rest of the element is dropped.
        /// Otherwise the element is passed to EncryptConnectionNode and wrapped whole.
        /// </summary>
        private static XElement ConvertFromQF10ConnectionProfileNode(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            XElement newConnectionProfileNode = new XElement("Profile");
            var node = element.Element("{http:\\obnevio\\quickfields\\connection}EncryptedMessage");

            if (node == null)
            {
                EncryptConnectionNode(element);
                newConnectionProfileNode.Add(element);
            }
            else
            {
                // The child is renamed in place; it still has a parent, so the Profile wrapper
                // receives a copy of it.
                node.Name = "{http:\\obnevio\\quickfields\\connection}ConnectionProfile";
                newConnectionProfileNode.Add(node);
            }
            return newConnectionProfileNode;
        }

        /// <summary>
        /// These write-side converters return their element unchanged; only the connection profile
        /// and document properties are reshaped on this path.
        /// </summary>
        private static XElement ConvertFromQF10RunWorkflowOptionsNode(XElement element)
        {
            return element;
        }

        private static XElement ConvertFromQF10ReviewerOptionsNode(XElement element)
        {
            return element;
        }

        private static XElement ConvertFromQF10DocumentAccessRightsOptionsNode(XElement element)
        {
            return element;
        }

        private static XElement ConvertFromQF10MetadataUpdateOptionsNode(XElement element)
        {
            return element;
        }

        private static XElement ConvertFromQF10UpdatePageOptionsNode(XElement element)
        {
            return element;
        }

        private static XElement ConvertFromQF10SendingDocumentOptionsNode(XElement element)
        {
            // should not have any information to convert from xml 
            return element;
        }

        /// <summary>
        /// Examine the action for a particular metadata and update the entries accordingly.
        /// </summary>
        /// <param name="metadata"> A meta data element. </param>
        /// <param name="entries"> A collection of entries. </param>
        public static void AddMetadataChangeToEntries(Metadata metadata, IDictionary<string, string> entries)
        {
            // storage and workflow are composite and edit several stored entries. Any other name
            // edits its own entry, and a name with no entry is ignored without error.
            if (metadata.Name == "storage")
            {
                ModifyStorageMetadata(metadata, entries);
            }
            else if (metadata.Name == "workflow")
            {
                ModifyWorkflowMetadata(metadata, entries);
            }
            else if (entries.TryGetValue(metadata.Name, out string value))
            {
                // The stored JSON is parsed into a dictionary, changed in place by the base helper
                // and serialized back over the same key.
                var valueToJson = QFServiceSerializer.DeserializeFromJson<Dictionary<string, object>>(value);
                InternalModifyMetadata(metadata, valueToJson, null);
                entries[metadata.Name] = QFServiceSerializer.SerializeToJson(valueToJson);
            }
        }

        /// <summary>
        /// Both backing entries must be present, or an exception naming the missing one is thrown
        /// before anything changes. Each entry is converted to XML and its named children are
        /// updated from the metadata through childrenList: User, Server and Repository in the
        /// connection profile, DocumentName and FolderPath in the document properties. Both are
        /// then written back as JSON.
        /// </summary>
        private static void ModifyStorageMetadata(Metadata metadata, IDictionary<string, string> entries)
        {
            if (!entries.TryGetValue("connection profile", out string connection))
            {
                throw new Exception(string.Format(Resource.MetadataNotFound, "connection profile"));
            }

            if (!entries.TryGetValue("qf document properties", out string document))
            {
                throw new Exception(string.Format(Resource.MetadataNotFound, "qf document properties"));
            }

            var connectionXml = QFServiceSerializer.ConvertJsonToXElement(connection);
            var documentXml = QFServiceSerializer.ConvertJsonToXElement(document);

            ModifyElementValue(connectionXml, metadata, "User", childrenList);
            ModifyElementValue(connectionXml, metadata, "Server", childrenList);
            ModifyElementValue(connectionXml, metadata, "Repository", childrenList);
            ModifyElementValue(documentXml, metadata, "DocumentName", childrenList);
            ModifyElementValue(documentXml, metadata, "FolderPath", childrenList);

            entries["connection profile"] = QFServiceSerializer.ConvertXElementToJson(connectionXml);
            entries["qf document properties"] = QFServiceSerializer.ConvertXElementToJson(documentXml);
        }

        /// <summary>
        /// Same pattern for workflow: the run workflow options entry is required, and its
        /// WorkflowServer, Workflow and WebService children are updated.
        /// </summary>
        private static void ModifyWorkflowMetadata(Metadata metadata, IDictionary<string, string> entries)
        {
            if (!entries.TryGetValue("run workflow options", out string workflow))
            {
                throw new Exception(string.Format(Resource.MetadataNotFound, "run workflow options"));
            }

            var workflowXml = QFServiceSerializer.ConvertJsonToXElement(workflow);

            ModifyElementValue(workflowXml, metadata, "WorkflowServer", childrenList);
            ModifyElementValue(workflowXml, metadata, "Workflow", childrenList);
            ModifyElementValue(workflowXml, metadata, "WebService", childrenList);

            entries["run workflow options"] = QFServiceSerializer.ConvertXElementToJson(workflowXml);
        }

        /// <summary>
        /// Builds the Metadata for one name from stored JSON entries. storage and workflow are
        /// assembled from several entries, and other names are built from their own entry. A name
        /// with no entry still yields a Metadata with a null Value, so callers get an object for
        /// every name.
        /// </summary>
        public static Metadata BuildMetadata(int objectId, string metadataName, IDictionary<string, string> entries)
        {
            if (metadataName == "storage")
            {
                return BuildStorageMetadata(objectId, entries);
            }
            else if (metadataName == "workflow")
            {
                return BuildWorkflowMetadata(objectId, entries);
            }
            else if (entries.TryGetValue(metadataName, out var value))
            {
                Dictionary<string, object> valueToJson = QFServiceSerializer.DeserializeFromJson<Dictionary<string, object>>(value);
                Metadata metadata = InternalBuildMetadata(objectId, metadataName, valueToJson, null, false);
                metadata.ObjectType = ObjectType.DocumentClass;
                return metadata;
            }
            else
            {
                return new Metadata
                {
                    Value = null,
                    ObjectType = ObjectType.DocumentClass,
                    Name = metadataName,
                    ObjectId = objectId
                };
            }
        }

        private static Metadata BuildStorageMetadata(int objectId, IDictionary<string, string> entries)
        {
            // Value starts as an empty dictionary and stays empty unless both the connection
            // profile and qf document properties entries exist.
            Metadata metadata = new Metadata
            {
                Value = new Dictionary<string, object>()
            };
            metadata.Name = "storage";
            metadata.ObjectId = objectId;
            metadata.ObjectType = ObjectType.DocumentClass;

            if (entries.TryGetValue("connection profile", out string connection) && entries.TryGetValue("qf document properties", out string documentProperties))
            {
                Metadata connectionProfile = CreateMetadata("connection profile", connection, objectId);
                Metadata qfDocumentProperties = CreateMetadata("qf document properties", documentProperties, objectId);
                // Each created Metadata keys its Value by the entry name. The JSON inside holds
                // one object named after the XML root, ConnectionProfile or QFDocumentProperties.
                JContainer tempConnection = (JContainer)connectionProfile.Value["connection profile"];
                JContainer tempDocument = (JContainer)qfDocumentProperties.Value["qf document properties"];

                // These sub-entry names match the values in childrenList, which
                // ModifyStorageMetadata uses to write changes back to the same children.
                AddToMetadata(metadata, "server", (JContainer)tempConnection["ConnectionProfile"], "Server");
                AddToMetadata(metadata, "repository", (JContainer)tempConnection["ConnectionProfile"], "Repository");
                AddToMetadata(metadata, "user", (JContainer)tempConnection["ConnectionProfile"], "User");

                AddToMetadata(metadata, "document name", (JContainer)tempDocument["QFDocumentProperties"], "DocumentName");
                AddToMetadata(metadata, "folder path", (JContainer)tempDocument["QFDocumentProperties"], "FolderPath");
            }

            return metadata;
        }

        private static Metadata BuildWorkflowMetadata(int objectId, IDictionary<string, string> entries)
        {
            Metadata metadata = new Metadata
            {
                Value = new Dictionary<string, object>()
            };
            metadata.Name = "workflow";
            metadata.ObjectId = objectId;
            metadata.ObjectType = ObjectType.DocumentClass;

            // A missing run workflow options entry leaves Value as an empty dictionary.
            if (entries.TryGetValue("run workflow options", out string workflow))
            {
                Metadata workflowOptions = CreateMetadata("run workflow options", workflow, objectId);
                JContainer tempWorkflow = (JContainer)workflowOptions.Value["run workflow options"];

                AddToMetadata(metadata, "workflow server", (JContainer)tempWorkflow["RunWorkflowOptions"], "WorkflowServer");
                AddToMetadata(metadata, "workflow name", (JContainer)tempWorkflow["RunWorkflowOptions"], "Workflow");
                AddToMetadata(metadata, "workflow web service", (JContainer)tempWorkflow["RunWorkflowOptions"], "WebService");
            }

            return metadata;
        }

        /// <summary>
        /// Insert meta data to the document class xml node.
        /// </summary>
        /// <param name="documentClassElement"> The actual element of the document class.</param>
        /// <param name="entries"> A collection of entries.</param>
        public static void InsertMetadata(XElement documentClassElement, IDictionary<string, Metadata> entries, bool isLegacy = false)
        {
            XElement currentNode = documentClassElement.FirstNode as XElement;
            bool isEnabled = bool.Parse(documentClassElement.Attribute("Enabled").Value);

            XElement sendingDocumentOptions = CreateXElementFromMetadata("sending document options", entries, exceptionList);
            XElement updatePageOptions = CreateXElementFromMetadata("update page options", entries, exceptionList);
            XElement metaDataUpdateOptions = CreateXElementFromMetadata("metadata update options", entries, exceptionList);
            XElement runWorkflowOptions = CreateXElementFromMetadata("run workflow options", entries, exceptionList);
            XElement reviewerOptions = CreateXElementFromMetadata("review options", entries, exceptionList);
            XElement documentAccessRightsOptions = CreateXElementFromMetadata("document access rights options", entries, exceptionList);
            XElement connectionProfile = CreateXElementFromMetadata("connection profile", entries, exceptionList);
            XElement documentProperties = CreateXElementFromMetadata("document properties", entries, exceptionList);

            // In legacy mode the connection profile becomes a Profile wrapper and document
            // properties a QFDocumentProperties node; the other nodes stay as built.
            if (isLegacy)
            {
                sendingDocumentOptions = ConvertFromQF10SendingDocumentOptionsNode(sendingDocumentOptions);
                updatePageOptions = ConvertFromQF10UpdatePageOptionsNode(updatePageOptions);
                metaDataUpdateOptions = ConvertFromQF10MetadataUpdateOptionsNode(metaDataUpdateOptions);
                runWorkflowOptions = ConvertFromQF10RunWorkflowOptionsNode(runWorkflowOptions);
                documentAccessRightsOptions = ConvertFromQF10DocumentAccessRightsOptionsNode(documentAccessRightsOptions);
                reviewerOptions = ConvertFromQF10ReviewerOptionsNode(reviewerOptions);
                connectionProfile = ConvertFromQF10ConnectionProfileNode(connectionProfile);
                documentProperties = ConvertFromQF10QFDocumentPropertiesNode(documentProperties);
            }

            while (currentNode != null)
            {
                if (currentNode.Name == "Count")
                {
                    // Each AddAfterSelf inserts directly after Count and pushes earlier insertions
                    // down. The final order is therefore the reverse of the calls: sending
                    // document options, update page options, metadata update options, run workflow
                    // options, review options, document access rights, connection profile.
                    currentNode.AddAfterSelf(connectionProfile);
                    currentNode.AddAfterSelf(documentAccessRightsOptions);
                    currentNode.AddAfterSelf(reviewerOptions);
                    currentNode.AddAfterSelf(runWorkflowOptions);
                    currentNode.AddAfterSelf(metaDataUpdateOptions);
                    currentNode.AddAfterSelf(updatePageOptions);
                    currentNode.AddAfterSelf(sendingDocumentOptions);
                }
                else if (currentNode.Name == "SampleImages")
                {
                    // Document properties go in before SampleImages through the base helper.
                    AddNodeBeforeNode(currentNode, documentProperties);
                }

                currentNode = currentNode.NextNode as XElement;
            }
        }

        /// <summary>
        /// Converts a document class element from the current layout to the legacy one in place.
        /// Each current metadata node found is detached, converted and reinserted after Count, and
        /// document properties go back before SampleImages. Absent nodes are skipped. Needs an
        /// Enabled attribute holding true or false, or bool.Parse throws.
        /// </summary>
        public static void ReplaceMetadata(XElement documentClassElement)
        {
            XElement currentNode = documentClassElement.FirstNode as XElement;
            bool isEnabled = bool.Parse(documentClassElement.Attribute("Enabled").Value);

            XElement sendingDocumentOptions = documentClassElement.Element("SendingDocumentOptions");
            XElement updatePageOptions = documentClassElement.Element("UpdatePageOptions");
            XElement metaDataUpdateOptions = documentClassElement.Element("MetadataUpdateOptions");
            XElement reviewerOptions = documentClassElement.Element("ReviewerOptions");
            XElement documentAccessRightsOptions = documentClassElement.Element("DocumentAccessRightsOptions");
            XElement runWorkflowOptions = documentClassElement.Element("RunWorkflowOptions");
            XElement connectionProfile = documentClassElement.Element("{http:\\obnevio\\quickfields\\connection}ConnectionProfile");
            XElement documentProperties = documentClassElement.Element("DocumentProperties");

            if (sendingDocumentOptions != null)
            {
                // Detached before conversion so reinsertion does not leave a duplicate. The walk
                // below starts again from the first node left after the removals.
                sendingDocumentOptions.Remove();
                sendingDocumentOptions = ConvertFromQF10SendingDocumentOptionsNode(sendingDocumentOptions);
            }

            if (updatePageOptions != null)
            {
                updatePageOptions.Remove();
                updatePageOptions = ConvertFromQF10UpdatePageOptionsNode(updatePageOptions);
            }

            if (metaDataUpdateOptions != null)
            {
                metaDataUpdateOptions.Remove();
                metaDataUpdateOptions = ConvertFromQF10MetadataUpdateOptionsNode(metaDataUpdateOptions);
            }

            if (runWorkflowOptions != null)
            {
                runWorkflowOptions.Remove();
                runWorkflowOptions = ConvertFromQF10RunWorkflowOptionsNode(runWorkflowOptions);
            }

            if (documentAccessRightsOptions != null)
            {
                documentAccessRightsOptions.Remove();
                documentAccessRightsOptions = ConvertFromQF10DocumentAccessRightsOptionsNode(documentAccessRightsOptions);
            }

            if (reviewerOptions != null)
            {
                reviewerOptions.Remove();
                reviewerOptions = ConvertFromQF10ReviewerOptionsNode(reviewerOptions);
            }

            if (connectionProfile != null)
            {
                connectionProfile.Remove();
                connectionProfile = ConvertFromQF10ConnectionProfileNode(connectionProfile);
            }

            if (documentProperties != null)
            {
                documentProperties.Remove();
                documentProperties = ConvertFromQF10QFDocumentPropertiesNode(documentProperties);
            }

            currentNode = documentClassElement.FirstNode as XElement;
            while (currentNode != null)
            {
                if (currentNode.Name == "Count")
                {
                    // Access rights go in together with an Enabled element carrying the document
                    // class attribute value, followed by the Profile-wrapped connection profile.
                    // The connection profile is placed only here, so it is reinserted only when
                    // access rights options exist.
                    if (documentAccessRightsOptions != null)
                    {
                        List<XElement> documentSecurity = new List<XElement>();
                        documentSecurity.Add(documentAccessRightsOptions);
                        documentSecurity.Add(new XElement("Enabled", isEnabled));
                        if (connectionProfile != null)
                        {
                            documentSecurity.Add(connectionProfile);
                        }

                        // A list passed to AddAfterSelf keeps its own order. With every node
                        // present, the final order after Count is: sending document options,
                        // update page options, metadata update options, run workflow options,
                        // reviewer options, access rights, Enabled, Profile.
                        currentNode.AddAfterSelf(documentSecurity);
                    }

                    if (reviewerOptions != null)
                    {
                        currentNode.AddAfterSelf(reviewerOptions);
                    }

                    if (runWorkflowOptions != null)
                    {
                        currentNode.AddAfterSelf(runWorkflowOptions);
                    }

                    if (metaDataUpdateOptions != null)
                    {
                        currentNode.AddAfterSelf(metaDataUpdateOptions);
                    }

                    if (updatePageOptions != null)
                    {
                        currentNode.AddAfterSelf(updatePageOptions);
                    }

                    if (sendingDocumentOptions != null)
                    {
                        currentNode.AddAfterSelf(sendingDocumentOptions);
                    }
                }
                else if (currentNode.Name == "SampleImages" && !(documentProperties is null))
                {
                    AddNodeBeforeNode(currentNode, documentProperties);
                }

                // Nodes just inserted after Count are visited next by the walk but match neither
                // name, so they are passed over.
                currentNode = currentNode.NextNode as XElement;
            }
        }

        /// <summary>
        /// Collects FieldProperties elements from every TemplateProperties under Templates, then
        /// from the repository-level Fields node. defaultField ends as the DefaultField of the last
        /// template that has one, so templates with A then B give B; it stays empty if none has
        /// one.
        /// </summary>
        public static List<XElement> GetFieldDefinitions(XElement repositoryInfoNode, out string defaultField)
        {
            defaultField = string.Empty;
            string namespaceName = string.Empty;
            List<XElement> fieldDefinitions = new List<XElement>();
            XElement templateListNode = repositoryInfoNode.Element("Templates");
            if (templateListNode != null)
            {
                foreach (XElement templateNode in templateListNode.Elements("{Obnevio.BatchProcessor.ComponentModel}TemplateProperties"))
                {
                    // The namespace of the last template seen is reused for the repository-level
                    // Fields; with no templates the empty namespace is used.
                    namespaceName = templateNode.Name.NamespaceName;
                    var templateFieldsNode = templateNode.Element(XName.Get("Fields", namespaceName));
                    var defaultFieldAttribute = templateFieldsNode.Attribute("DefaultField");
                    if (defaultFieldAttribute != null)
                    {
                        defaultField = defaultFieldAttribute.Value;
                    }

                    fieldDefinitions.AddRange(LoadFieldElements(templateFieldsNode, namespaceName));
                }
            }

            XElement fieldsNode = repositoryInfoNode.Element("Fields");
            if (fieldsNode != null)
            {
                fieldDefinitions.AddRange(LoadFieldElements(fieldsNode, namespaceName));
            }

            return fieldDefinitions;
        }

        /// <summary>
        /// Returns the FieldProperties elements found anywhere under fieldsNode, edited in place in
        /// the caller's tree. The Name child's text is copied into a Name attribute, and the Name
        /// and ListValues children are detached. A null or empty node gives an empty list.
        /// </summary>
        private static IEnumerable<XElement> LoadFieldElements(XElement fieldsNode, string namespaceName)
        {
            // xpath of where to find fields: //BP:Fields/BP:FieldProperties/BP:Name
            List<XElement> returnResult = new List<XElement>();
            if (fieldsNode != null && !fieldsNode.IsEmpty)
            {
                List<XElement> previousElements = new List<XElement>();
                // Removals are queued and done after the loop, so the Descendants enumeration does
                // not change while it runs.
                foreach (var fieldPropertyNode in fieldsNode.Descendants(XName.Get("FieldProperties", namespaceName)))
                {
                    var lisValuesNode = fieldPropertyNode.Element(XName.Get("ListValues", namespaceName));
                    var fieldNameNode = fieldPropertyNode.Element(XName.Get("Name", namespaceName));

                    if (lisValuesNode != null)
                    {
                        previousElements.Add(lisValuesNode);
                    }

                    if (fieldNameNode != null)
                    {
                        fieldPropertyNode.SetAttributeValue("Name", fieldNameNode.Value);
                        previousElements.Add(fieldNameNode);
                    }

                    returnResult.Add(fieldPropertyNode);
                }

                // Extensions.Remove on the list detaches each queued node from its parent.
                previousElements.Remove();
            }

            return returnResult;
        }

        /// <summary>
        /// Wraps the base JSON builder and sets the document class object type.
        /// </summary>
        private static Metadata CreateMetadataFromJson(string name, string value, int objectId)
        {
            Metadata metadata = InternalCreateMetadataFromJson(name, value, objectId);

            metadata.ObjectType = ObjectType.DocumentClass;

            return metadata;
        }

        /// <summary>
        /// XML counterpart, used by CreateMetadata(XElement) and CreateDocumentPropertiesMetadata;
        /// it also sets the document class object type.
        /// </summary>
        private static Metadata CreateMetadataFromXML(XElement element, IDictionary<string, string> list, int objectId)
        {
            Metadata metadata = InternalCreateMetadataFromXML(element, list, objectId);

            metadata.ObjectType = ObjectType.DocumentClass;

            return metadata;
        }
    }
}
