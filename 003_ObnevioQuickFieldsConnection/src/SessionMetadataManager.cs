/*
 * Moves a session's metadata nodes between XML and Metadata objects, and between the legacy
 * QF9-named element layout and the current one. Reading goes through CreateMetadata, which in
 * legacy mode reshapes EngineManager into its Engine node and rewrites unidentified document
 * settings in place before handing off to the MetadataManager base helpers. Writing goes through
 * InsertMetadata or ReplaceMetadata, which build or detach the six metadata elements, optionally
 * convert them back to the legacy shape, and place them around the session's PreProcesses and
 * DocumentClasses or QFClassManager nodes. BuildMetadata and AddMetadataChangeToEntries work on a
 * name-to-JSON dictionary instead of XML. All state is static: fixed name tables plus the template
 * id and timestamp restored on conversion to legacy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Obnevio.QuickFields.Connection.Models.Application;

namespace Obnevio.QuickFields.Connection
{
    public class SessionMetadataManager : MetadataManager
    {
        /// <summary>
        /// Constant Timestamp written into template nodes by ConvertFromQF10TemplateNode;
        /// ConvertFromQF9TemplateNode drops that node again when reading, so the value never
        /// reaches Metadata.
        /// </summary>
        private static string arbitraryTimestamp = "41612.7215281944";
        /// <summary>
        /// Id written into template nodes on conversion to the legacy shape; it equals the "-1"
        /// that ConvertFromQF9TemplateNode tests, so a template converted to legacy and read back
        /// has its Name cleared.
        /// </summary>
        private static int templateId = -1;

        /// <summary>
        /// This is the list of metadata name pairs.Item1 is the names in QF9.Item2 is the names in QF10.This list is for all metadata in document class.
        /// </summary>
        private static readonly Dictionary<string, string> metadataList = new Dictionary<string, string>()
        {
            {"StorageMethod", "storage method"},
            {"EngineManager", "engine manager"},
            {"UnidentifiedDocumentSettings", "unidentified document settings"},
            {"GeneralSettings", "general settings"},
            {"slideshow", "slide show"},
            {"security", "security"},
        };

        /// <summary>
        /// This is the list of metadata name pairs.Item1 is the names in QF9.Item2 is the names in QF10.This list is for metadata in session.
        /// </summary>
        private static readonly Dictionary<string, string> newMetadataList = new Dictionary<string, string>()
        {
            {"StorageMethod", "storage method"},
            {"Engine", "engine"},
            {"UnidentifiedDocumentSettings", "unidentified document settings"},
            {"GeneralSettings", "general settings"},
            {"slideshow", "slide show"},
            {"security", "security"},
        };

        /// <summary>
        /// Passed to the base class as the exception set for validity checks and element building;
        /// it holds four of the six entry names, leaving out storage method and engine.
        /// </summary>
        private static HashSet<string> exceptionList = new HashSet<string>()
        {
            "unidentified document settings",
            "security",
            "slide show",
            "general settings",
        };

        /// <summary>
        /// Node names IsRemove reports, matched by the base class's CheckIsRemove.
        /// </summary>
        private static readonly HashSet<string> removeList = new HashSet<string>()
        {
            "Id",
            "AutoSavePath",
            "QFClassManager",
            "Settings"
        };

        /// <summary>
        /// This is the metadata list for display
        /// </summary>
        private static readonly Dictionary<string, List<string>> displayMetadataList = new Dictionary<string, List<string>>()
        {
            {"storage method", new List<string>(){"storage method"}},
            {"engine", new List<string>(){"engine"}},
            {"unidentified document settings", new List<string>(){"unidentified document settings"}},
        };

        /// <summary>
        /// Legacy mode tests names against metadataList, where the engine node is EngineManager;
        /// otherwise it tests against newMetadataList, where it is Engine. That pair is the only
        /// difference between the two tables.
        /// </summary>
        public static bool IsMetadata(string nodeName, bool isLegacy = false)
        {
            if (isLegacy)
            {
                return CheckIsMetadata(nodeName, metadataList);
            }
            else
            {
                return CheckIsMetadata(nodeName, newMetadataList);
            }
        }

        public static bool IsRemove(string nodeName)
        {
            return CheckIsRemove(nodeName, removeList);
        }

        /// <summary>
        /// Validation uses only the current name table; there is no legacy variant.
        /// </summary>
        public static bool IsValid(IDictionary<string, Metadata> entries)
        {
            return CheckIsValid(entries, newMetadataList, exceptionList);
        }

        /// <summary>
        /// Only storage method, engine and unidentified document settings have entries in
        /// displayMetadataList.
        /// </summary>
        public static IList<string> GetEntryNames(string metadataName)
        {
            return InternalGetEntryNames(metadataName, displayMetadataList);
        }

        /// <summary>
        /// Returns the shared static dictionary itself, so changes made through it affect every
        /// later lookup in this class.
        /// </summary>
        public static IDictionary<string, string> GetMetadataList()
        {
            return newMetadataList;
        }

        private static Metadata CreateMetadata(string name, string value, int objectId)
        {
            return CreateMetadataFromJson(name, value, objectId);
        }

        public static Metadata CreateMetadata(XElement element, bool isLegacy = false, int objectId = 0)
        {
            if (element == null)
            {
                throw new ArgumentNullException();
            }

            // Legacy elements are reshaped into the current layout first, so the final call always
            // uses newMetadataList: EngineManager becomes its inner Engine element, unidentified
            // document settings are rewritten in place, storage method passes through, slideshow,
            // GeneralSettings and security are accepted unchanged, and any other name throws.
            // Without isLegacy no name check happens here.
            if (isLegacy)
            {
                if (element.Name == "StorageMethod")
                {
                    element = ConvertFromQF9StorageMethodNode(element);
                }
                else if (element.Name == "EngineManager")
                {
                    element = ConvertFromQF9EngineManagerNode(element);
                }
                else if (element.Name == "UnidentifiedDocumentSettings")
                {
                    element = ConvertFromQF9UnidentifiedDocumentSettingsNode(element);
                }
                else if (element.Name != "slideshow" &&
                        element.Name != "GeneralSettings" &&
                        element.Name != "security")
                {
                    throw new Exception(string.Format(Resource.XMLElementNotMetadata, element.Name.ToString()));
                }
            }

            return CreateMetadataFromXML(element, newMetadataList, objectId);
        }

        /// <summary>
        /// Works in place on element and returns it. A missing Document child throws, while a
        /// missing template or connection child comes back null from its converter.
        /// </summary>
        private static XElement ConvertFromQF9UnidentifiedDocumentSettingsNode(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            XElement documentElement = element.Element("Document");
            if (documentElement == null)
            {
                throw new Exception(String.Format(Resource.MissingXMLSubElement, "Document", "UnidentifiedDocumentSettings"));
            }

            // The template and connection converters only collect nodes to drop;
            // nodesToRemove.Remove() detaches them in one pass after every converter has run.
            List<XElement> nodesToRemove = new List<XElement>();

            // This is the element whose content will be used to populate template metadata information
            XElement templateElement = documentElement.Element("{Obnevio.BatchProcessor.ComponentModel}TemplateProperties");

            XElement volumeElement = documentElement.Element("{Obnevio.BatchProcessor.ComponentModel}VolumeProperties");

            XElement connectionElement = documentElement.Element("{http:\\obnevio\\quickfields\\connection}ConnectionProfile");

            templateElement = ConvertFromQF9TemplateNode(templateElement, nodesToRemove);
            volumeElement = ConvertFromQF9VolumeNode(volumeElement);
            ConvertFromQF9ConnectionNode(connectionElement, nodesToRemove);

            nodesToRemove.Remove();

            return element;
        }
        private static XElement ConvertFromQF9ConnectionNode(XElement connectionElement, List<XElement> nodesToRemove)
        {
            if (connectionElement == null)
            {
                return null;
            }

            // The profile is deep-copied before DecryptConnectionNode runs, and the copy is
            // renamed EncryptedMessage and appended inside the profile, so the converted profile
            // carries its earlier content as a child; ConvertFromQF10ConnectionNode later restores
            // the profile from that child.
            XElement encryptedConnectionElement = new XElement(connectionElement);
            encryptedConnectionElement.Name = "{http:\\obnevio\\quickfields\\connection}EncryptedMessage";

            DecryptConnectionNode(connectionElement, nodesToRemove);

            connectionElement.Add(encryptedConnectionElement);

            return connectionElement;
        }

        /// <summary>
        /// Turns an EngineManager node into its Engine child, which is returned while still
        /// attached to EngineManager. Engine and its PropertyBag must exist or an exception is
        /// thrown; ProgID and all PropertyBag attributes are dropped.
        /// </summary>
        private static XElement ConvertFromQF9EngineManagerNode(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            XElement engineElement = element.Element("Engine");
            if (engineElement == null)
            {
                throw new Exception(String.Format(Resource.MissingXMLSubElement, "Engine", "EngineManager"));
            }

            XAttribute progIdElement = engineElement.Attribute("ProgID");
            if (progIdElement != null)
            {
                progIdElement.Remove();
            }

            XElement propertyBagElement = engineElement.Element("PropertyBag");
            if (propertyBagElement == null)
            {
                throw new Exception(String.Format(Resource.MissingXMLSubElement, "PropertyBag", "Engine"));
            }
            propertyBagElement.RemoveAttributes();

            XElement fieldElement = element.Element("FieldCriteriaCollection");
            XElement tagElement = element.Element("TagCriteriaCollection");
            XElement postProcessingElement = element.Element("PostProcessingGroupCollection");

            // The three criteria collections still belong to EngineManager, so Add attaches copies
            // of them under Engine; a missing collection is null, which Add ignores.
            // ConvertFromQF10EngineNode moves them back out.
            engineElement.Add(fieldElement);
            engineElement.Add(tagElement);
            engineElement.Add(postProcessingElement);

            // Name is rewritten from EngineManager's Type attribute; both attributes must exist,
            // and an unrecognized type yields an empty name.
            engineElement.Attribute("Name").Value = GetEngineName(element.Attribute("Type").Value);

            return engineElement;
        }

        /// <summary>
        /// Case-insensitive prefix matching lets an assembly-qualified Type string, such as one
        /// made by BuildTypeString, still match its proxy class name; this inverts
        /// GetEngineTypeString, and no match gives an empty string.
        /// </summary>
        private static string GetEngineName(string type)
        {
            if (type.StartsWith("Obnevio.QuickFields.Processes.Proxies.CaptureEngineProxy", StringComparison.InvariantCultureIgnoreCase))
            {
                return Util.ConvertEnumToString(ScanEngineType.CaptureEngine);
            }
            else if (type.StartsWith("Obnevio.BatchProcessor.Processes.Proxies.UniversalCaptureProxy", StringComparison.InvariantCultureIgnoreCase))
            {
                return Util.ConvertEnumToString(ScanEngineType.UniversalCapture);
            }
            else if (type.StartsWith("Obnevio.BatchProcessor.Processes.Proxies.ScanConnectProxy", StringComparison.InvariantCultureIgnoreCase))
            {
                return Util.ConvertEnumToString(ScanEngineType.ScanConnect);
            }
            else if (type.StartsWith("Obnevio.BatchProcessor.Processes.Proxies.TWAINProxy", StringComparison.InvariantCultureIgnoreCase))
            {
                return Util.ConvertEnumToString(ScanEngineType.LFTwain);
            }
            else if (type.StartsWith("Obnevio.BatchProcessor.Processes.Proxies.WIAProxy", StringComparison.InvariantCultureIgnoreCase))
            {
                return Util.ConvertEnumToString(ScanEngineType.WIAScan);
            }
            else if (type.StartsWith("Obnevio.BatchProcessor.Processes.Proxies.KofaxProxy", StringComparison.InvariantCultureIgnoreCase))
            {
                return Util.ConvertEnumToString(ScanEngineType.Kofax);
            }

            return string.Empty;
        }

        /// <summary>
        /// Identity conversion: the storage method node is returned unchanged, as it is by the QF10
        /// counterpart.
        /// </summary>
        private static XElement ConvertFromQF9StorageMethodNode(XElement element)
        {
            return element;
        }

        /// <summary>
        /// Reverses the QF9 conversion in place: the template gets its dropped nodes back, and the
        /// connection profile is restored from its saved copy or encrypted.
        /// </summary>
        private static XElement ConvertFromQF10UnidentifiedDocumentSettingsNode(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            XElement documentElement = element.Element("Document");
            if (documentElement == null)
            {
                throw new Exception(String.Format(Resource.MissingXMLSubElement, "Document", "UnidentifiedDocumentSettings"));
            }

            List<XElement> nodesToRemove = new List<XElement>();

            // This is the element whose content will be used to populate template metadata information
            XElement templateElement = documentElement.Element("{Obnevio.BatchProcessor.ComponentModel}TemplateProperties");
            XElement volumeElement = documentElement.Element("{Obnevio.BatchProcessor.ComponentModel}VolumeProperties");
            XElement connectionElement = documentElement.Element("{http:\\obnevio\\quickfields\\connection}ConnectionProfile");

            
            templateElement = ConvertFromQF10TemplateNode(templateElement);
            ConvertFromQF10ConnectionNode(connectionElement);

            nodesToRemove.Remove();

            return element;
        }

        private static XElement ConvertFromQF10ConnectionNode(XElement connectionElement)
        {
            if (connectionElement == null)
            {
                return null;
            }

            XElement encryptedConnectionElement = connectionElement.Element("{http:\\obnevio\\quickfields\\connection}EncryptedMessage");

            // When the EncryptedMessage child left by ConvertFromQF9ConnectionNode is present,
            // RemoveAll clears the profile's children and attributes, that child included, and the
            // child's own children and attributes are added back, returning the profile to its
            // earlier content. Without that child, EncryptConnectionNode handles the profile
            // instead.
            if (encryptedConnectionElement == null)
            {
                EncryptConnectionNode(connectionElement);
            }
            else
            {
                encryptedConnectionElement.Name = "{http:\\obnevio\\quickfields\\connection}ConnectionProfile";

                connectionElement.RemoveAll();

                foreach (XElement element in encryptedConnectionElement.Elements())
                {
                    connectionElement.Add(element);
                }

                foreach (XAttribute att in encryptedConnectionElement.Attributes())
                {
                    connectionElement.Add(att);
                }
            }

            return connectionElement;
        }

        /// <summary>
        /// Rebuilds the legacy EngineManager wrapper around an Engine element. Type gets an
        /// assembly-qualified proxy type name and the Engine gets the matching ProgID, both derived
        /// from the Name attribute, which must name one of the six engine types because
        /// BuildTypeString cannot take the null GetEngineTypeString returns otherwise.
        /// </summary>
        private static XElement ConvertFromQF10EngineNode(XElement element)
        {
            if (element == null)
            {
                return element;
            }

            XElement converted = new XElement("EngineManager");
            ScanEngineType scanEngineType = Util.ConvertStringToEnum<ScanEngineType>(element.Attribute("Name").Value, StringComparison.InvariantCultureIgnoreCase);
            converted.SetAttributeValue("Type", BuildTypeString(GetEngineTypeString(scanEngineType)));
            element.SetAttributeValue("ProgID", GetProgId(scanEngineType));

            // When element has no parent, as after the Remove in ReplaceMetadata, Add attaches
            // this same instance, so the collections found below are detached from Engine and
            // moved up beside it under EngineManager.
            converted.Add(element);

            XElement fieldExtractionCriteria = element.Element("FieldCriteriaCollection");
            XElement tagCriteria = element.Element("TagCriteriaCollection");
            XElement postProcessingDocuments = element.Element("PostProcessingGroupCollection");

            if (fieldExtractionCriteria != null)
            {
                fieldExtractionCriteria.Remove();
                converted.Add(fieldExtractionCriteria);
            }

            if (tagCriteria != null)
            {
                tagCriteria.Remove();
                converted.Add(tagCriteria);
            }

            if (postProcessingDocuments != null)
            {
                postProcessingDocuments.Remove();
                converted.Add(postProcessingDocuments);
            }

            return converted;
        }

        private static XElement ConvertFromQF10StorageMethodNode(XElement element)
        {
            return element;
        }

        /// <summary>
        /// Id and Name children must exist, since their Value is read directly. Nodes are only
        /// listed here and are detached by the caller later.
        /// </summary>
        private static XElement ConvertFromQF9TemplateNode(XElement templateElement, IList<XElement> nodesToRemove)
        {
            if (templateElement == null)
            {
                return null;
            }

            if (templateElement.Element("{Obnevio.BatchProcessor.ComponentModel}Id").Value == "-1")
            {
                templateElement.Element("{Obnevio.BatchProcessor.ComponentModel}Name").Value = string.Empty;
            }

            // user info, doesn't belong in scan volume and doesn't appear to be needed by SDK.
            nodesToRemove.Add(templateElement.Element("{Obnevio.BatchProcessor.ComponentModel}repository"));
            nodesToRemove.Add(templateElement.Element("{Obnevio.BatchProcessor.ComponentModel}user"));

            // Irrelevant for session
            nodesToRemove.Add(templateElement.Element("{Obnevio.BatchProcessor.ComponentModel}Id"));
            nodesToRemove.Add(templateElement.Element("{Obnevio.BatchProcessor.ComponentModel}Timestamp"));

            return templateElement;
        }

        /// <summary>
        /// The restored nodes are appended at the end of the template, with empty repository and
        /// user, Id set to templateId and the fixed timestamp; for example a template read with Id
        /// 5 comes back with Id -1, so a later legacy read clears its Name.
        /// </summary>
        private static XElement ConvertFromQF10TemplateNode(XElement templateElement)
        {
            if (templateElement == null)
            {
                return null;
            }

            // add back nodes that were removed in 9->10 conversion
            templateElement.Add(new XElement("{Obnevio.BatchProcessor.ComponentModel}repository"));
            templateElement.Add(new XElement("{Obnevio.BatchProcessor.ComponentModel}Id", templateId));
            templateElement.Add(new XElement("{Obnevio.BatchProcessor.ComponentModel}user"));
            templateElement.Add(new XElement("{Obnevio.BatchProcessor.ComponentModel}Timestamp", arbitraryTimestamp));

            return templateElement;
        }

        /// <summary>
        /// entries maps a metadata name to JSON text. A present entry is parsed into a string-keyed
        /// dictionary and built by the base class, while an absent one still yields a Metadata with
        /// null Value, so callers never get null back; either way ObjectType is Session.
        /// </summary>
        public static Metadata BuildMetadata(int objectId, string metadataName, IDictionary<string, string> entries)
        {
            string value;
            if (entries.TryGetValue(metadataName, out value))
            {
                Dictionary<string, object> json = QFServiceSerializer.DeserializeFromJson<Dictionary<string, object>>(value);
                Metadata metadata = InternalBuildMetadata(objectId, metadataName, json, null, false);
                metadata.ObjectType = ObjectType.Session;
                return metadata;
            }
            return new Metadata
            {
                Value = null,
                ObjectType = ObjectType.Session,
                Name = metadataName,
                ObjectId = objectId
            };
        }

        /// <summary>
        /// Read-modify-write on the JSON entry: it is parsed, handed with metadata to
        /// InternalModifyMetadata, and re-serialized over the same key. A name missing from entries
        /// leaves entries unchanged.
        /// </summary>
        public static void AddMetadataChangeToEntries(Metadata metadata, IDictionary<string, string> entries)
        {
            string value;
            if (entries.TryGetValue(metadata.Name, out value))
            {
                Dictionary<string, object> entry = QFServiceSerializer.DeserializeFromJson<Dictionary<string, object>>(value);
                InternalModifyMetadata(metadata, entry, null);
                entries[metadata.Name] = QFServiceSerializer.SerializeToJson(entry);
            }
        }

        /// <summary>
        /// this is the method to used to persist metadata.
        /// </summary>
        /// <param name="sessionElement"></param>
        /// <param name="entries"></param>
        public static void InsertMetadata(XElement sessionElement, IDictionary<string, Metadata> entries, bool isLegacy = false)
        {
            // The walk follows element siblings only: it starts at the first child and ends at the
            // first node that is not an XElement, such as a comment, so a session whose first
            // child is not an element gets nothing inserted.
            XElement node = sessionElement.FirstNode as XElement;

            // Elements are built from the current names, the values of newMetadataList such as
            // "storage method", with exceptionList passed through to the base class.
            XElement storageMethodE = MetadataManager.CreateXElementFromMetadata(newMetadataList["StorageMethod"], entries, exceptionList);
            XElement engineE = MetadataManager.CreateXElementFromMetadata(newMetadataList["Engine"], entries, exceptionList);
            XElement securityE = MetadataManager.CreateXElementFromMetadata(newMetadataList["security"], entries, exceptionList);
            XElement slideshowE = MetadataManager.CreateXElementFromMetadata(newMetadataList["slideshow"], entries, exceptionList);
            XElement generalSettingsE = MetadataManager.CreateXElementFromMetadata(newMetadataList["GeneralSettings"], entries, exceptionList);
            XElement unidentifiedE = MetadataManager.CreateXElementFromMetadata(newMetadataList["UnidentifiedDocumentSettings"], entries, exceptionList);

            // Legacy output converts only storage method, engine and unidentified document
            // settings; security, slideshow and general settings are written as built.
            if (isLegacy)
            {
                storageMethodE = ConvertFromQF10StorageMethodNode(storageMethodE);
                engineE = ConvertFromQF10EngineNode(engineE);
                unidentifiedE = ConvertFromQF10UnidentifiedDocumentSettingsNode(unidentifiedE);
            }

            while (node != null)
            {
                // Each call anchors on PreProcesses in this order; security, slideshow and general
                // settings are skipped when null, while storage method and engine are passed as
                // they are.
                if (node.Name == "PreProcesses")
                {
                    if (securityE != null)
                    {
                        MetadataManager.AddNodeBeforeNode(node, securityE);
                    }
                    MetadataManager.AddNodeBeforeNode(node, storageMethodE);
                    if (slideshowE != null)
                    {
                        MetadataManager.AddNodeBeforeNode(node, slideshowE);
                    }

                    if (generalSettingsE != null)
                    {
                        MetadataManager.AddNodeBeforeNode(node, generalSettingsE);
                    }
                    MetadataManager.AddNodeBeforeNode(node, engineE);
                }
                else if (node.Name == "DocumentClasses" || node.Name == "QFClassManager") {
                    MetadataManager.AddNodeAfterNode(node, unidentifiedE);
                }

                node = node.NextNode as XElement;
            }
        }

        /// <summary>
        /// Converts a session that already holds current-layout metadata elements to the legacy
        /// layout: each one found is detached, storage method, engine and unidentified document
        /// settings are converted, and all are put back at the same anchors InsertMetadata uses;
        /// absent ones stay absent.
        /// </summary>
        public static void ReplaceMetadata(XElement sessionElement)
        {
            XElement node = sessionElement.FirstNode as XElement;

            XElement storageMethodE = sessionElement.Element("StorageMethod");
            XElement engineE = sessionElement.Element("Engine");
            XElement securityE = sessionElement.Element("security");
            XElement slideshowE = sessionElement.Element("slideshow");
            XElement generalSettingsE = sessionElement.Element("GeneralSettings");
            XElement unidentifiedE = sessionElement.Element("UnidentifiedDocumentSettings");

            // Detaching first hands the converters parentless elements, so
            // ConvertFromQF10EngineNode wraps the very same Engine instance.
            if (storageMethodE != null)
            {
                storageMethodE.Remove();
                storageMethodE = ConvertFromQF10StorageMethodNode(storageMethodE);
            }
            if (engineE != null)
            {
                engineE.Remove();
                engineE = ConvertFromQF10EngineNode(engineE);
            }
            if (unidentifiedE != null)
            {
                unidentifiedE.Remove();
                unidentifiedE = ConvertFromQF10UnidentifiedDocumentSettingsNode(unidentifiedE);
            }

            if (securityE != null)
            {
                securityE.Remove();
            }
            if (slideshowE != null)
            {
                slideshowE.Remove();
            }
            if (generalSettingsE != null)
            {
                generalSettingsE.Remove();
            }

            // Re-read after the removals: the first child found earlier may have been one of the
            // detached elements, whose NextNode is now null and would end the walk at once.
            node = sessionElement.FirstNode as XElement;
            while (node != null)
            {
                if (node.Name == "PreProcesses")
                {
                    if (securityE != null)
                    {
                        MetadataManager.AddNodeBeforeNode(node, securityE);
                    }
                    if (storageMethodE != null)
                    {
                        MetadataManager.AddNodeBeforeNode(node, storageMethodE);
                    }
                    if (slideshowE != null)
                    {
                        MetadataManager.AddNodeBeforeNode(node, slideshowE);
                    }

                    if (generalSettingsE != null)
                    {
                        MetadataManager.AddNodeBeforeNode(node, generalSettingsE);
                    }
                    if (engineE != null)
                    {
                        MetadataManager.AddNodeBeforeNode(node, engineE);
                    }
                }

                else if (node.Name == "DocumentClasses" || node.Name == "QFClassManager")
                {
                    if (unidentifiedE != null)
                    {
                        MetadataManager.AddNodeAfterNode(node, unidentifiedE);
                    }
                }

                node = node.NextNode as XElement;
            }
        }

        /// <summary>
        /// Both wrappers stamp ObjectType Session onto what the base class builds.
        /// </summary>
        private static Metadata CreateMetadataFromJson(string name, string value, int objectId)
        {
            Metadata metadata = InternalCreateMetadataFromJson(name, value, objectId);
            metadata.ObjectType = ObjectType.Session;
            return metadata;
        }

        private static Metadata CreateMetadataFromXML(XElement element, IDictionary<string, string> list, int objectId)
        {
            Metadata metadata = InternalCreateMetadataFromXML(element, list, objectId);
            metadata.ObjectType = ObjectType.Session;
            return metadata;
        }

        /// <summary>
        /// ProgID per engine type, written onto the Engine element by ConvertFromQF10EngineNode;
        /// other values give null, and SetAttributeValue with null removes the attribute.
        /// </summary>
        private static string GetProgId(ScanEngineType engineType)
        {
            switch (engineType)
            {
                case ScanEngineType.CaptureEngine:
                    return "LFCE.BPEngineEx.1";
                case ScanEngineType.UniversalCapture:
                    return "FileScan81.BPEngineEx.1";
                case ScanEngineType.ScanConnect:
                    return "ScanConnect81.BPEngineEx.1";
                case ScanEngineType.LFTwain:
                    return "LFTwain81.BPEngineEx.1";
                case ScanEngineType.WIAScan:
                    return "WIAScan81.BPEngineEx.1";
                case ScanEngineType.Kofax:
                    return "LFKofax81.BPEngineEx.1";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Inverse of the prefixes in GetEngineName; unmatched types give null, which
        /// BuildTypeString cannot take.
        /// </summary>
        private static string GetEngineTypeString(ScanEngineType engineType)
        {
            switch (engineType)
            {
                case ScanEngineType.CaptureEngine:
                    return "Obnevio.QuickFields.Processes.Proxies.CaptureEngineProxy";
                case ScanEngineType.UniversalCapture:
                    return "Obnevio.BatchProcessor.Processes.Proxies.UniversalCaptureProxy";
                case ScanEngineType.ScanConnect:
                    return "Obnevio.BatchProcessor.Processes.Proxies.ScanConnectProxy";
                case ScanEngineType.LFTwain:
                    return "Obnevio.BatchProcessor.Processes.Proxies.TWAINProxy";
                case ScanEngineType.WIAScan:
                    return "Obnevio.BatchProcessor.Processes.Proxies.WIAProxy";
                case ScanEngineType.Kofax:
                    return "Obnevio.BatchProcessor.Processes.Proxies.KofaxProxy";
                default:
                    return null;
            }
        }

        private static string BuildTypeString(string type)
        {
            const string delimeter = ", ";
            StringBuilder identifier = new StringBuilder();
            int index = type.IndexOf("Proxies");
            identifier.Append(type);
            identifier.Append(delimeter);
            identifier.Append(type.Substring(0, index - 1));
            identifier.Append(delimeter);
            identifier.Append("Version=8.1.0.0");
            identifier.Append(delimeter);
            identifier.Append("Culture=neutral");
            identifier.Append(delimeter);
            if (type.IndexOf("Batch") >= 0)
            {
                identifier.Append("PublicKeyToken=35de22b2ae3b724a");
            }
            else
            {
                identifier.Append("PublicKeyToken=null");
            }

            return identifier.ToString();
        }
    }
}
