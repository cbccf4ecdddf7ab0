/*
 * Converts between item data from the connection layer and session XML. The writer methods stream
 * an XElement tree into an XmlWriter and copy most children unchanged. They rewrite each process
 * element's Type attribute by reverse-looking-up the stored value through the shared Dictionary
 * singleton, then rebuilding it with BuildProcessTypeString and BuildTypeString into an
 * assembly-qualified proxy type name; this also changes the input tree in place. The builder
 * methods go the other way, turning SampleData and ScriptData items into SampleImage, SampleEDoc
 * and script Document elements whose RemoteId children carry each item's id. GroupProcessSamples
 * buckets process samples by source name in enumeration order, and ModifyProcessesInfo then pairs
 * each bucket by position with the master-form tags under the matching Process.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Connection.Models.Application;
using SessionClient;
using Dictionary = SessionClient.Dictionary;
using Helper = SessionClient.Helper;
using ItemData = SessionClient.ItemData;
using SampleData = SessionClient.SampleData;
using ScriptData = SessionClient.ScriptData;

namespace Obnevio.QuickFields.LegacyConverter
{
    internal static class SessionMakerUtility
    {
        /// <summary>
        /// Writes the session to a file at path. The root element is opened by name and its
        /// children are walked by hand so that PreProcesses and QFClassManager can be rewritten on
        /// the way. Every other child is copied verbatim.
        /// </summary>
        internal static void WriteSessionXElementToFile(XElement xSession, String path)
        {
            // The output is indented UTF-8 with no XML declaration. ConformanceLevel.Auto lets the
            // writer accept the fragment-style output that the manual start and end calls produce.
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.Encoding = Encoding.UTF8;
            settings.OmitXmlDeclaration = true;
            settings.ConformanceLevel = ConformanceLevel.Auto;
            using (XmlWriter writer = XmlWriter.Create(path, settings))
            {
                // Only the root's name is written here; the root element's attributes are not
                // copied.
                writer.WriteStartElement(xSession.Name.ToString());
                // The FirstNode/NextNode walk with "as XElement" stops at the first child that is
                // not an element, such as a comment or a text node, because the cast then yields
                // null.
                for (XElement element = xSession.FirstNode as XElement; element != null;
                     element = element.NextNode as XElement)
                {
                    if (element.Name == "PreProcesses")
                    {
                        // PreProcesses is reopened with its own attributes so that its children
                        // can be handled one by one: sample entries go through WriteXSampleToXml,
                        // and every other child is treated as a pre-process whose Type is
                        // rewritten.
                        writer.WriteStartElement("PreProcesses");
                        foreach (XAttribute attribute in element.Attributes())
                        {
                            writer.WriteAttributeString(attribute.Name.ToString(), attribute.Value.ToString());
                        }

                        for (XElement subElement = element.FirstNode as XElement; subElement != null;
                             subElement = subElement.NextNode as XElement)
                        {
                            if (subElement.Name == "SampleImage" || subElement.Name == "SampleEDoc")
                            {
                                //xSampleImage
                                WriteXSampleToXml(writer, subElement);
                            }
                            else
                            {
                                // preprocess
                                XAttribute type = subElement.Attribute("Type");
                                // Each pre-process must have a Type attribute, or type.Value
                                // throws a NullReferenceException. The reverse lookup maps the
                                // stored type value back to a process name, and
                                // BuildProcessTypeString turns that name into a full proxy type
                                // string.
                                string processName = Dictionary.Instance.ReverseLookUpPreProcessType(type.Value);
                                // This assignment changes the caller's XElement as well as the
                                // written output, so the source tree keeps the rebuilt type string
                                // afterwards.
                                type.Value = BuildProcessTypeString(processName, "");
                                subElement.WriteTo(writer);
                            }
                        }

                        writer.WriteEndElement();
                    }
                    else if (element.Name == "QFClassManager")
                    {
                        writer.WriteStartElement("QFClassManager");
                        foreach (XAttribute attribute in element.Attributes())
                        {
                            writer.WriteAttributeString(attribute.Name.ToString(), attribute.Value.ToString());
                        }

                        // For each document class, only what Helper.WriteStartElement emits is
                        // written, plus a FilePath attribute. This loop writes none of the class's
                        // own child elements.
                        for (XElement subElement = element.FirstNode as XElement; subElement != null;
                             subElement = subElement.NextNode as XElement)
                        {
                            // Document Class
                            Helper.WriteStartElement(subElement, writer);
                            writer.WriteAttributeString("FilePath", "C:\test");
                            writer.WriteEndElement();
                        }

                        writer.WriteEndElement();
                    }
                    else
                    {
                        // Any other session child, such as scripts or settings, is copied
                        // unchanged with all of its descendants.
                        element.WriteTo(writer);
                    }
                }

                // Closes the root element opened by name at the start of the method. The using
                // block then flushes and closes the file.
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes one document class. SampleImages entries are routed through WriteXSampleToXml.
        /// Process lists get their Type attributes rebuilt: Identifications and EndProcesses use
        /// the identification lookup, while ImageProcesses and PostProcesses use the image lookup.
        /// All other children are copied verbatim.
        /// </summary>
        internal static void WriteXDocumentClassToXml(XmlWriter writer, XElement xDocumentClass)
        {
            Helper.WriteStartElement(xDocumentClass, writer);
            foreach (XElement subElement in xDocumentClass.Elements())
            {
                // Element names are compared as full strings, so a namespaced element would not
                // match these branches and would fall through to the verbatim copy.
                if (subElement.Name.ToString().Equals("SampleImages"))
                {
                    Helper.WriteStartElement(subElement, writer);
                    foreach (XElement node in subElement.Elements())
                    {
                        if (node.Name.ToString().Equals("SampleImage"))
                        {
                            //xSampleImage
                            WriteXSampleToXml(writer, node);
                        }
                        else
                        {
                            node.WriteTo(writer);
                        }
                    }

                    Helper.WriteEndElement(subElement, writer);
                }
                else if (subElement.Name.ToString().Equals("Identifications") ||
                         subElement.Name.ToString().Equals("EndProcesses"))
                {
                    Helper.WriteStartElement(subElement, writer);
                    foreach (XElement node in subElement.Elements())
                    {
                        // Every child of these lists must carry a Type attribute, or type.Value
                        // throws. Unlike WriteToLegacyDocumentClass, this method leaves nested
                        // LocalProcesses types untouched.
                        XAttribute type = node.Attribute("Type");
                        string processName = Dictionary.Instance.ReverseLookUpIdentificationProcessType(type.Value);
                        type.Value = BuildProcessTypeString(processName, "");
                        node.WriteTo(writer);
                    }

                    Helper.WriteEndElement(subElement, writer);
                }
                else if (subElement.Name.ToString().Equals("ImageProcesses") ||
                         subElement.Name.ToString().Equals("PostProcesses"))
                {
                    Helper.WriteStartElement(subElement, writer);
                    foreach (XElement node in subElement.Elements())
                    {
                        // An empty name is passed here, so only the looked-up process name decides
                        // whether the batch proxy prefix is used.
                        XAttribute type = node.Attribute("Type");
                        string processName = Dictionary.Instance.ReverseLookUpImageProcessType(type.Value);
                        type.Value = BuildProcessTypeString(processName, "");
                        node.WriteTo(writer);
                    }

                    Helper.WriteEndElement(subElement, writer);
                }
                else
                {
                    subElement.WriteTo(writer);
                }
            }

            Helper.WriteEndElement(xDocumentClass, writer);
        }

        /// <summary>
        /// Re-emits a sample element by delegating its start and end tags to Helper and copying
        /// each child element unchanged in document order.
        /// </summary>
        internal static void WriteXSampleToXml(XmlWriter writer, XElement xSample)
        {
            Helper.WriteStartElement(xSample, writer);
            foreach (XElement subElement in xSample.Elements())
            {
                subElement.WriteTo(writer);
            }

            Helper.WriteEndElement(xSample, writer);
        }

        /// <summary>
        /// Copies each REST metadata entry into an application Metadata under the same key. The
        /// cast throws InvalidCastException when an entry's Value is not a Dictionary&lt;string,
        /// object&gt;. An empty input gives an empty dictionary.
        /// </summary>
        internal static IDictionary<string, Metadata> ConvertMetadata(
            IDictionary<string, Obnevio.QuickFields.Connection.Models.Rest.Metadata> metadata)
        {
            Dictionary<string, Metadata> metadataDict = new Dictionary<string, Metadata>();
            foreach (var item in metadata)
            {
                Metadata newMetadata = new Metadata()
                {
                    Name = item.Value.Name,
                    Value = (Dictionary<string, object>)item.Value.Value,
                };
                metadataDict.Add(item.Key, newMetadata);
            }

            return metadataDict;
        }

        /// <summary>
        /// Stamps the process samples onto the master-form tags of each matching Process. Processes
        /// whose Name has no bucket in processSamples are left untouched. Every Process child must
        /// have a Name attribute, or the lookup throws.
        /// </summary>
        internal static void ModifyProcessesInfo(XElement parent,
            IDictionary<string, List<ItemData>> processSamples)
        {
            foreach (XElement process in parent.Elements("Process"))
            {
                string name = process.Attribute("Name").Value;
                if (processSamples.ContainsKey(name))
                {
                    int counter = 0;
                    // Descendants() returns elements in document order, so the n-th MasterForm or
                    // MasterPdfForm is matched with the n-th sample in the bucket. That order
                    // comes from GroupProcessSamples.
                    var masterForms = process.Descendants().Where(c => c.Name == "MasterForm" || c.Name == "MasterPdfForm");
                    foreach (XElement element in masterForms)
                    {
                        // More tags than samples: for example, with 3 tags and 2 samples, the
                        // third tag has counter 2, which is greater than or equal to Count 2, so
                        // this throws before indexing past the list.
                        if (counter >= processSamples[name].Count)
                        {
                            throw new Exception(Resource.MoreMasterFormTagsThanMasterFormDataError);
                        }

                        SampleData sampleData = processSamples[name][counter] as SampleData;
                        if (element.Name == "MasterForm")
                        {
                            // A MasterForm needs an Image child and a MasterPdfForm needs a
                            // PdfFile child, or Element(...) returns null and the call throws. The
                            // FilePath points at the sample's cached file.
                            element.Element("Image").SetAttributeValue("FilePath", sampleData.CacheFile);
                        }
                        else // MasterPdfForm 
                        {
                            element.Element("PdfFile").SetAttributeValue("FilePath", sampleData.CacheFile);
                        }

                        // AddFirst puts RemoteId ahead of the form's existing children.
                        element.AddFirst(new XElement("RemoteId", sampleData.GetId().ToString()));
                        counter++;
                    }

                    // After the loop, counter equals the number of tags. For example, 2 tags with
                    // 3 samples leaves counter at 2, which is not equal to Count 3, so this
                    // throws. Only an exact one-to-one match passes.
                    if (counter != processSamples[name].Count)
                    {
                        // if master form data is more than the MasterForm tags in the parent -> that might cause errors at runtime
                        throw new Exception(Resource.MoreMasterFormDataThanMasterFormTagsError);
                    }
                }
            }
        }

        /// <summary>
        /// Buckets the items whose type string equals the ProcessSample type, keyed by GetSource().
        /// Items keep the order in which they were enumerated, which ModifyProcessesInfo relies on
        /// for positional matching. Every other item type is skipped.
        /// </summary>
        internal static IDictionary<string, List<ItemData>> GroupProcessSamples(
            IEnumerable<ItemData> itemDataRepo)
        {
            Dictionary<string, List<ItemData>> processSamples = new Dictionary<string, List<ItemData>>();
            foreach (ItemData itemData in itemDataRepo)
            {
                if (itemData.GetItemType() ==
                    Dictionary.Instance.LookUpItemType(ItemType.ProcessSample))
                {
                    SampleData sample = itemData as SampleData;
                    string processName = sample.GetSource();
                    string masterFormName = sample.GetName();
                    itemData.SetName(masterFormName);
                    // The first sample for a source creates its list, and later samples are
                    // appended. For example, samples A, B and C from sources P, Q and P give P:
                    // [A, C] and Q: [B].
                    if (processSamples.ContainsKey(processName))
                    {
                        processSamples[processName].Add(itemData);
                    }
                    else
                    {
                        processSamples.Add(processName, new List<ItemData> { itemData });
                    }
                }
            }

            return processSamples;
        }

        /// <summary>
        /// Walks the repository by index and builds a script Document element for each item that is
        /// a ScriptData. All other item kinds are skipped, so a repository without scripts yields
        /// an empty list.
        /// </summary>
        private static List<XElement> BuildSessionScriptXElements(ItemDataRepository itemDataRepo)
        {
            List<XElement> xScripts = new List<XElement>();
            for (int i = 0; i < itemDataRepo.Count; i++)
            {
                ItemData itemData = itemDataRepo.GetItemData(i);

                if (itemData is ScriptData)
                {
                    ScriptData scriptData = (ScriptData)itemData;
                    xScripts.Add(CreateXScriptDocument(scriptData));
                }
            }

            return xScripts;
        }

        /// <summary>
        /// Builds a script Document element. The Code child holds the compressed script content and
        /// records the cache file path, the compressed size and the raw size as attributes.
        /// </summary>
        internal static XElement CreateXScriptDocument(ScriptData scriptData)
        {
            XElement xCode = new XElement("Code", scriptData.GetCompressedData());
            xCode.SetAttributeValue("FilePath", scriptData.CacheFile);
            xCode.SetAttributeValue("CompressedSize", scriptData.GetCompressedSize().ToString());
            xCode.SetAttributeValue("RawSize", scriptData.GetRawSize().ToString());

            // The Document holds, in order, RemoteId (the script's id), a fixed assembly-qualified
            // Type name, an empty ImportExport element, and Code.
            XElement xDoc =
                new XElement("Document",
                    CreateRemoteIdElement(scriptData.GetId()),
                    // Unknown why SessionManager needs to specify the DoX type
                    new XElement("Type",
                        "Obnevio.QuickFields.Scripting.QFScript, Obnevio.QuickFields.Base, Version=8.1.0.0, Culture=neutral, PublicKeyToken=null"),
                    new XElement("ImportExport"),
                    xCode);

            xDoc.SetAttributeValue("Name", scriptData.GetPath());
            // A fresh Guid is generated on every call, so building the same script twice gives two
            // different Key values.
            xDoc.SetAttributeValue("Key", Guid.NewGuid());
            // The value is lowercased so the attribute reads "true" or "false" rather than the
            // "True" or "False" that bool.ToString gives.
            xDoc.SetAttributeValue("Enabled", scriptData.GetEnabled().ToString().ToLower());
            xDoc.SetAttributeValue("Open", "false");

            return xDoc;
        }

        /// <summary>
        /// replaces xsampleImage node with a new node
        /// </summary>
        /// <param name="xSampleImage"></param>
        /// <param name="sampleData"></param>
        /// <param name="isDocClass"></param>
        /// <param name="isImage"></param>
        /// <param name="isText"></param>
        /// <param name="isLocations"></param>
        internal static void ReplaceXNode(XElement xSampleImage, SampleData sampleData, bool isDocClass,
            ref bool isImage, ref bool isText, ref bool isLocations)
        {
            // The ref flags record which of the three parts (image, text, locations) this sample
            // element has already received across repeated calls. A second item of the same kind
            // throws. For example, an image followed by text sets isImage and then isText, and a
            // further image throws InvalidImageData. Item types other than these three leave the
            // element and the flags unchanged.
            Dictionary dict = Dictionary.Instance;
            // image
            if (sampleData.GetItemType() ==
                dict.LookUpItemType(ItemType.SampleImage))
            {
                if (isImage)
                {
                    throw new Exception(Resource.InvalidImageData);
                }

                isImage = true;
                XElement imageNode = new XElement("Image");
                imageNode.SetAttributeValue("FilePath", sampleData.CacheFile);
                // This relies on the Image and RemoteId children already existing, as in the
                // layout built by CreateXSampleImage; a missing child makes Element(...) return
                // null and the call throw.
                xSampleImage.Element("Image").ReplaceWith(imageNode);
                xSampleImage.Element("RemoteId").Value = sampleData.GetId().ToString();
            }
            // text
            else if (sampleData.GetItemType() ==
                     dict.LookUpItemType(ItemType.SampleText))
            {
                if (isText)
                {
                    throw new Exception(Resource.InvalidTextData);
                }

                isText = true;
                XElement textNode = new XElement("Text");
                textNode.SetAttributeValue("FilePath", sampleData.CacheFile);
                // Text data updates the Text child and TextRemoteId, mirroring the image branch.
                // The new element is copied once more before it replaces the old one.
                xSampleImage.Element("Text").ReplaceWith(new XElement(textNode));
                xSampleImage.Element("TextRemoteId").Value = sampleData.GetId().ToString();
            }
            // locations
            else if (sampleData.GetItemType() ==
                     dict.LookUpItemType(ItemType.Locations))
            {
                if (isLocations)
                {
                    throw new Exception(Resource.InvalidLocationData);
                }

                isLocations = true;
                XElement locationsNode = new XElement("Locations");
                locationsNode.SetAttributeValue("FilePath", sampleData.CacheFile);
                // Locations data updates the Locations child and LocRemoteId in the same way.
                xSampleImage.Element("Locations").ReplaceWith(new XElement(locationsNode));
                xSampleImage.Element("LocRemoteId").Value = sampleData.GetId().ToString();
            }
        }

        /// <summary>
        /// builds the QF/BP string into a process Type string
        /// </summary>
        /// <param name="type"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private static string BuildProcessTypeString(String type, string name = "")
        {
            // The batch proxy namespace is chosen when either the looked-up type or the optional
            // name is a batch process. Callers in the image-process paths pass the original Type
            // value as name, so a batch marker in the stored value also counts. Otherwise the
            // regular proxy namespace is used.
            if (Dictionary.Instance.IsBatchProcess(type) ||
                (!String.IsNullOrEmpty(name) && Dictionary.Instance.IsBatchProcess(name)))
            {
                return BuildTypeString("Obnevio.BatchProcessor.Processes.Proxies." + type);
            }
            return BuildTypeString("Obnevio.QuickFields.Processes.Proxies." + type);
        }

        /// <summary>
        /// Assembles an assembly-qualified name from the full type name. The parts are, in order,
        /// the type, the assembly derived from the namespace, the version, the culture and the
        /// public key token, joined by ", ".
        /// </summary>
        private static string BuildTypeString(String type)
        {
            string c = ", ";
            StringBuilder typeString = new StringBuilder();
            int proxyIndex = type.IndexOf("Proxies");
            typeString.Append(type);
            typeString.Append(c);
            // Cuts just before "Proxies" and drops the separating dot, so the namespace prefix
            // becomes the assembly name. For example, "Obnevio.QuickFields.Processes.Proxies.X"
            // yields the assembly "Obnevio.QuickFields.Processes". If "Proxies" is absent,
            // proxyIndex is -1 and Substring throws ArgumentOutOfRangeException.
            typeString.Append(type.Substring(0, proxyIndex - 1));
            typeString.Append(c);
            typeString.Append("Version=8.1.0.0");
            typeString.Append(c);
            typeString.Append("Culture=neutral");
            typeString.Append(c);
            // The token is chosen by whether "Batch" appears anywhere in the full type name, which
            // matches the batch namespace prefix added by BuildProcessTypeString.
            if (type.IndexOf("Batch") >= 0)
            {
                typeString.Append("PublicKeyToken=35de22b2ae3b724a");
            }
            else
            {
                typeString.Append("PublicKeyToken=null");
            }

            return typeString.ToString();
        }

        /// <summary>
        /// This writes the DocumentClass into the given XMLWriter which will be written to the new File
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="xDocumentClass"></param>
        internal static void WriteToLegacyDocumentClass(XmlWriter writer, XElement xDocumentClass)
        {
            Helper.WriteStartElement(xDocumentClass, writer);
            foreach (XElement subElement in xDocumentClass.Elements())
            {
                if (subElement.Name.ToString().Equals("SampleImages"))
                {
                    Helper.WriteStartElement(subElement, writer);
                    // Samples in this variant are written verbatim and are not routed through
                    // WriteXSampleToXml.
                    foreach (XElement node in subElement.Elements())
                    {
                        // Panelized Outcomes must be saved, but there should not be new Panelized Outcomes
                        node.WriteTo(writer);
                    }

                    Helper.WriteEndElement(subElement, writer);
                }
                else if (subElement.Name.ToString().Equals("Identifications") ||
                         subElement.Name.ToString().Equals("EndProcesses"))
                {
                    Helper.WriteStartElement(subElement, writer);
                    foreach (XElement node in subElement.Elements())
                    {
                        XAttribute type = node.Attribute("Type");
                        string processName = Dictionary.Instance.ReverseLookUpIdentificationProcessType(type.Value);
                        type.Value = BuildProcessTypeString(processName, "");
                        // Nested LocalProcesses/Process entries get their Type rebuilt with the
                        // same identification lookup as their parent, so both levels end up with
                        // full type strings. An absent LocalProcesses element is skipped.
                        XElement localProcesses = node.Element("LocalProcesses");
                        if (localProcesses != null)
                        {
                            foreach (XElement local in localProcesses.Elements("Process"))
                            {
                                XAttribute localType = local.Attribute("Type");
                                string localProcessName =
                                    Dictionary.Instance.ReverseLookUpIdentificationProcessType(localType.Value);
                                localType.Value = BuildProcessTypeString(localProcessName, "");
                            }
                        }

                        node.WriteTo(writer);
                    }

                    Helper.WriteEndElement(subElement, writer);
                }
                else if (subElement.Name.ToString().Equals("ImageProcesses") ||
                         subElement.Name.ToString().Equals("PostProcesses"))
                {
                    Helper.WriteStartElement(subElement, writer);
                    foreach (XElement node in subElement.Elements())
                    {
                        XAttribute type = node.Attribute("Type");
                        string processName = Dictionary.Instance.ReverseLookUpImageProcessType(type.Value);
                        // Here the original Type value is also passed as name, so either the
                        // looked-up name or the stored value can select the batch namespace. The
                        // nested local processes below follow the same rule.
                        type.Value = BuildProcessTypeString(processName, type.Value);
                        XElement localProcesses = node.Element("LocalProcesses");
                        if (localProcesses != null)
                        {
                            foreach (XElement local in localProcesses.Elements("Process"))
                            {
                                XAttribute localType = local.Attribute("Type");
                                string localProcessName =
                                    Dictionary.Instance.ReverseLookUpImageProcessType(localType.Value);
                                localType.Value = BuildProcessTypeString(localProcessName, localType.Value);
                            }
                        }

                        node.WriteTo(writer);
                    }

                    Helper.WriteEndElement(subElement, writer);
                }
                else
                {
                    subElement.WriteTo(writer);
                }
            }

            Helper.WriteEndElement(xDocumentClass, writer);
        }

        /// <summary>
        /// This writes the session into the given XMLWriter which will be saved as the session file locally
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="xSession"></param>
        /// <param name="isReadOnly"></param>
        internal static void WriteToLegacySession(XmlWriter writer, XElement xSession, bool isReadOnly)
        {
            writer.WriteStartElement(xSession.Name.ToString());
            // ViewOnly is written as the first root attribute. The invariant-culture bool
            // formatting gives "True" or "False". The source root's attributes are not copied.
            writer.WriteAttributeString("ViewOnly", isReadOnly.ToString(CultureInfo.InvariantCulture));
            for (XElement element = xSession.FirstNode as XElement; element != null;
                 element = element.NextNode as XElement)
            {
                if (element.Name == "PreProcesses")
                {
                    writer.WriteStartElement("PreProcesses");
                    foreach (XAttribute attribute in element.Attributes())
                    {
                        writer.WriteAttributeString(attribute.Name.ToString(), attribute.Value.ToString());
                    }

                    for (XElement subElement = element.FirstNode as XElement; subElement != null;
                         subElement = subElement.NextNode as XElement)
                    {
                        // Sample entries under PreProcesses are copied as they are. Each other
                        // child is a pre-process whose own Type and any LocalProcesses/Process
                        // Types are rebuilt with the pre-process lookup.
                        if (subElement.Name == "SampleImage" || subElement.Name == "SampleEDoc")
                        {
                            //xSampleImage
                            subElement.WriteTo(writer);
                        }
                        else
                        {
                            // preprocess
                            XAttribute type = subElement.Attribute("Type");
                            string processName = Dictionary.Instance.ReverseLookUpPreProcessType(type.Value);
                            type.Value = BuildProcessTypeString(processName, "");
                            XElement localProcesses = subElement.Element("LocalProcesses");
                            if (localProcesses != null)
                            {
                                foreach (XElement local in localProcesses.Elements("Process"))
                                {
                                    XAttribute localType = local.Attribute("Type");
                                    string localProcessName = Dictionary.Instance.ReverseLookUpPreProcessType(localType.Value);
                                    localType.Value = BuildProcessTypeString(localProcessName, "");
                                }
                            }

                            subElement.WriteTo(writer);
                        }
                    }

                    writer.WriteEndElement();
                }
                else if (element.Name == "QFClassManager")
                {
                    writer.WriteStartElement("QFClassManager");
                    foreach (XAttribute attribute in element.Attributes())
                    {
                        writer.WriteAttributeString(attribute.Name.ToString(), attribute.Value.ToString());
                    }

                    // Unlike WriteSessionXElementToFile, each document class is copied whole with
                    // all of its children, so its processes are not rewritten here;
                    // WriteToLegacyDocumentClass is the separate path for that.
                    for (XElement subElement = element.FirstNode as XElement; subElement != null;
                         subElement = subElement.NextNode as XElement)
                    {
                        // Document Class
                        subElement.WriteTo(writer);
                    }

                    writer.WriteEndElement();
                }
                else
                {
                    element.WriteTo(writer);
                }
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Builds the full SampleImage layout for one item. Only the remote id that matches the
        /// item's type gets the item's id, and the others stay at 0. For example, a SampleText item
        /// with id 42 gives RemoteId 0, TextRemoteId 42 and LocRemoteId 0.
        /// </summary>
        internal static XElement CreateXSampleImage(SampleData sampleData)
        {
            // The type string is parsed case-insensitively. A string that matches no ItemType is
            // handled by Util.ConvertStringToEnum.
            ItemType sampleItemType = Util.ConvertStringToEnum<ItemType>(sampleData.GetItemType(), StringComparison.InvariantCultureIgnoreCase);
            int imageRemoteId = 0;
            int textRemoteId = 0;
            int locRemoteId = 0;
            // determines the remoteId of each nested node
            if (sampleItemType == ItemType.SampleImage)
            {
                imageRemoteId = sampleData.GetId();
            }
            else if (sampleItemType == ItemType.SampleText)
            {
                textRemoteId = sampleData.GetId();
            }
            else if (sampleItemType == ItemType.Locations)
            {
                locRemoteId = sampleData.GetId();
            }
            // The single FilePath attribute goes only on the child that matches the item's type.
            // The other children get null content and stay empty, ready for ReplaceXNode to fill
            // in later items of the other kinds.
            XAttribute[] path = new XAttribute[] { new XAttribute("FilePath", sampleData.CacheFile) };
            return new XElement("SampleImage",
                CreateRemoteIdElement(imageRemoteId),
                CreateTextRemoteIdElement(textRemoteId),
                CreateLocRemoteIdElement(locRemoteId),
                new XElement("Extension", sampleData.GetExtension()),
                new XElement("Image", (sampleItemType == ItemType.SampleImage) ? path : null),
                new XElement("Id", sampleData.GetPageNumber()),
                new XElement("Name", sampleData.GetName()),
                new XElement("Text", (sampleItemType == ItemType.SampleText) ? path : null),
                new XElement("Locations", (sampleItemType == ItemType.Locations) ? path : null)
            );
        }

        /// <summary>
        /// SampleEDoc items get a reduced layout with RemoteId, Extension, Name and an inner
        /// SampleEDoc element carrying the cache FilePath. Every other type falls back to the
        /// SampleImage layout.
        /// </summary>
        internal static XElement CreateXSample(SampleData sampleData)
        {
            ItemType sampleItemType = Util.ConvertStringToEnum<ItemType>(sampleData.GetItemType(), StringComparison.InvariantCultureIgnoreCase);
            if (sampleItemType == ItemType.SampleEDoc)
            {
                XElement xSample = new XElement("SampleEDoc");
                xSample.SetAttributeValue("FilePath", sampleData.CacheFile);
                return new XElement("SampleEDoc",
                    SessionMakerUtility.CreateRemoteIdElement(sampleData.GetId()),
                    new XElement("Extension", sampleData.GetExtension()),
                    new XElement("Name", sampleData.GetName()),
                    xSample);
            }
            return CreateXSampleImage(sampleData);
        }

        /// <summary>
        /// These three helpers wrap an id in the RemoteId, TextRemoteId or LocRemoteId element. A
        /// value of 0 is used where no item of that kind has been assigned.
        /// </summary>
        internal static XElement CreateRemoteIdElement(int remoteId)
        {
            return new XElement("RemoteId", remoteId);
        }

        internal static XElement CreateTextRemoteIdElement(int textRemoteId)
        {
            return new XElement("TextRemoteId", textRemoteId);
        }

        internal static XElement CreateLocRemoteIdElement(int locRemoteId)
        {
            return new XElement("LocRemoteId", locRemoteId);
        }
    }
}
