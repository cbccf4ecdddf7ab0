/*
 * Lists and opens the configurations the client can process, drawing on two sources: a server
 * reached through a new HttpConnector per call, and the workspace service for workspaces and kept
 * batches. GetConfigurationItemsAsync turns server sessions and document classes into items whose
 * ID carries a "Session_" or "DocumentClass_" prefix and whose DataLocation is the object's
 * hypermedia link. GetConfigurationDataAsync later finds the server object again by matching that
 * link. Each listing records a UTC time per kind, and the two modified checks only contact the
 * server once a listing has set that time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Connection.Utilities;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using RestDocumentClass = Obnevio.QuickFields.Connection.Models.Rest.DocumentClass;
using RestMetadata = Obnevio.QuickFields.Connection.Models.Rest.Metadata;
using RestSession = Obnevio.QuickFields.Connection.Models.Rest.Session;

namespace Obnevio.QuickFields.Services
{
    /// <summary>
    /// The configurations the client can open: sessions and document classes from the Quick Fields
    /// server, workspaces and kept batches from the workspace service. A server item's data (the
    /// XML the designer published, with its process sections) becomes a session or document class
    /// configuration with runtime process XML (003's ProcessConverter, under the client's licence),
    /// and the item's metadata (by the names 003's metadata managers give it) fills the rest.
    /// </summary>
    public class ConfigurationService : IConfigurationService
    {
        /// <summary>
        /// Supplies the server address and the connectors; the listing and modified checks test
        /// Address before asking for a connector, while the open paths ask for one directly.
        /// </summary>
        private readonly IProcessConfigurationService serverService;
        private readonly IWorkspaceService workspaceService;
        /// <summary>
        /// Consulted on every process conversion, so each converted section is produced under the
        /// application licence.
        /// </summary>
        private readonly ILicenseService licenseService;
        /// <summary>
        /// Set to the UTC time of each session listing from a configured server and null until
        /// then, which makes IsSessionsModified return false without a server call.
        /// </summary>
        private DateTime? sessionsLoaded;
        /// <summary>
        /// Set to the UTC time of each document class listing and null until then, which makes
        /// IsDocumentClassesModified return false without a server call.
        /// </summary>
        private DateTime? documentClassesLoaded;

        public ConfigurationService(IProcessConfigurationService serverService, IWorkspaceService workspaceService, ILicenseService licenseService)
        {
            this.serverService = serverService;
            this.workspaceService = workspaceService;
            this.licenseService = licenseService;
        }

        /// <summary>
        /// Kept batches are listed as batches; without a server there are no sessions or document classes.
        /// </summary>
        public async Task<IList<ConfigurationItem>> GetConfigurationItemsAsync(ConfigurationType configurationType)
        {
            switch (configurationType)
            {
                case ConfigurationType.Workspace:
                    return await workspaceService.GetAllWorkspacesAsync();
                case ConfigurationType.Batch:
                    // Batch workspaces keep their BatchWorkspace type so callers can tell them
                    // apart; any other kept item is labelled Batch. New items are built, so the
                    // workspace service's own items are not changed here.
                    return (await workspaceService.GetBatchWorkspacesAsync()).Select(i => new ConfigurationItem(i.Name, i.Description, i.ID,
                        i.ConfigurationType == ConfigurationType.BatchWorkspace ? i.ConfigurationType : ConfigurationType.Batch, i.DataLocation, i.LastModified)).ToList();
                case ConfigurationType.Session:
                    // With no server address an empty list is returned and the load time stays
                    // unset, so no later modified check contacts the server.
                    if (string.IsNullOrEmpty(serverService.Address))
                    {
                        return new List<ConfigurationItem>();
                    }
                    // Stamped before the request, so the time later passed to
                    // IsSessionsModifiedAsync is never later than the fetch itself.
                    sessionsLoaded = DateTime.UtcNow;
                    // The ID gets a prefix, e.g. id 7 gives "Session_7", which keeps it apart from
                    // "DocumentClass_7". DataLocation holds the hypermedia link used to find the
                    // session again.
                    return (await serverService.GetSessionsAsync()).Select(s => new ConfigurationItem(s.Name, s.Description, "Session_" + s.Id,
                        ConfigurationType.Session, s.Uri.HypermediaLink, s.ModificationDate)).ToList();
                case ConfigurationType.DocumentClass:
                    if (string.IsNullOrEmpty(serverService.Address))
                    {
                        return new List<ConfigurationItem>();
                    }
                    documentClassesLoaded = DateTime.UtcNow;
                    // Each class becomes an item through CreateItem, the same mapping used for the
                    // classes of an opened session.
                    return (await serverService.CreateConnector().GetDocumentClassesAsync()).Select(CreateItem).ToList();
                default:
                    // Any other type, BatchWorkspace included, lists nothing.
                    return new List<ConfigurationItem>();
            }
        }

        /// <summary>
        /// Document classes and sessions are fetched again from the server by matching DataLocation
        /// against each object's hypermedia link; First throws when nothing matches, e.g. an object
        /// removed since the listing. Every other type is loaded from its workspace file.
        /// </summary>
        public async Task<ConfigurationData> GetConfigurationDataAsync(ConfigurationItem item)
        {
            HttpConnector connector;
            switch (item.ConfigurationType)
            {
                case ConfigurationType.DocumentClass:
                    connector = serverService.CreateConnector();
                    return CreateDocumentClassConfiguration(connector, item, await FindDocumentClass(connector, item));
                case ConfigurationType.Session:
                    connector = serverService.CreateConnector();
                    // All sessions are fetched and the one whose link equals the item's
                    // DataLocation is taken.
                    RestSession session = (await connector.GetSessionsAsync()).First(s => s.Uri.HypermediaLink == item.DataLocation);
                    // Only the PreProcesses section of the session data is converted here.
                    XElement data = XElement.Parse(connector.GetSessionData(session));
                    // Filled in by the pre-process conversion, then kept on the configuration as
                    // its pre-processing characteristics.
                    var characteristics = new ProcessingCharacteristics();
                    var configuration = new SessionConfiguration(item)
                    {
                        PreProcesses = ConvertProcesses(data.Element("PreProcesses"), "PreProcesses", characteristics)?.ToString(),
                        PreProcessingCharacteristics = characteristics
                    };
                    StorageMethod.StorageType storageType;
                    // A missing entry, a missing Type attribute or a name StorageType does not
                    // know leaves the configuration's default storage type.
                    if (Enum.TryParse((string)ReadMetadata(connector.GetSessionMetadata(session, "storage method"))?.Attribute("Type"), out storageType))
                    {
                        configuration.StorageMethod.Type = storageType;
                    }
                    // Session variables are loaded by the configuration's ContextID.
                    configuration.SessionVariables.AddRange(SessionConfiguration.LoadSessionVariables(configuration.ContextID));
                    // Each of the session's document classes becomes a full
                    // DocumentClassConfiguration, costing one data request and four metadata
                    // requests per class.
                    foreach (RestDocumentClass documentClass in await connector.GetDocumentClassesBySessionAsync(session))
                    {
                        configuration.DocumentClasses.Add(CreateDocumentClassConfiguration(connector, CreateItem(documentClass), documentClass));
                    }
                    return configuration;
                default:
                    // Workspaces, batches and batch workspaces are read from disk by the workspace
                    // service.
                    return workspaceService.LoadWorkspaceConfiguration(item);
            }
        }

        /// <summary>
        /// The thumbnail of a document class's first sample image (null: the class has none).
        /// </summary>
        public async Task<byte[]> GetItemSampleImageThumbanil(ConfigurationItem item)
        {
            // Only document classes have samples; every other type gets null without a server
            // call.
            if (item.ConfigurationType != ConfigurationType.DocumentClass)
            {
                return null;
            }
            HttpConnector connector = serverService.CreateConnector();
            RestDocumentClass documentClass = await FindDocumentClass(connector, item);
            // Only samples whose ItemType is "Sample Image" count, and the first one found is
            // used.
            var sample = connector.GetSamplesByDocumentClass(documentClass).FirstOrDefault(s => s.ItemType == "Sample Image");
            return sample == null ? null : connector.GetDocumentClassSampleData(sample, true);
        }

        /// <summary>
        /// Whether the server's document classes changed since they were last listed.
        /// </summary>
        public async Task<bool> IsDocumentClassesModified()
        {
            // Without a prior listing or a server address this is false and no request is made;
            // otherwise the server compares against the time of the last listing.
            return documentClassesLoaded.HasValue && !string.IsNullOrEmpty(serverService.Address)
                && await serverService.CreateConnector().IsDocumentClassesModifiedAsync(documentClassesLoaded);
        }

        /// <summary>
        /// Same rule as IsDocumentClassesModified, using the time sessions were last listed.
        /// </summary>
        public async Task<bool> IsSessionsModified()
        {
            return sessionsLoaded.HasValue && !string.IsNullOrEmpty(serverService.Address)
                && await serverService.CreateConnector().IsSessionsModifiedAsync(sessionsLoaded);
        }

        /// <summary>
        /// The ID gets a "DocumentClass_" prefix, and DataLocation holds the hypermedia link that
        /// FindDocumentClass matches on.
        /// </summary>
        private static ConfigurationItem CreateItem(RestDocumentClass documentClass)
        {
            return new ConfigurationItem(documentClass.Name, documentClass.Description, "DocumentClass_" + documentClass.Id,
                ConfigurationType.DocumentClass, documentClass.Uri.HypermediaLink, documentClass.ModificationDate);
        }

        /// <summary>
        /// Fetches all classes and takes the one whose link equals the item's DataLocation; throws
        /// InvalidOperationException when none does.
        /// </summary>
        private static async Task<RestDocumentClass> FindDocumentClass(HttpConnector connector, ConfigurationItem item)
        {
            return (await connector.GetDocumentClassesAsync()).First(d => d.Uri.HypermediaLink == item.DataLocation);
        }

        /// <summary>
        /// The class's sections: Identifications (first page), ImageProcesses with the EndProcesses
        /// (last page, when enabled) after them, PostProcesses, which run after capture, and the
        /// RevisionProcesses (field processes) as they are; its metadata: document properties,
        /// connection profile (no password: one kept in the profile needs a key this build lacks),
        /// review and sending options.
        /// </summary>
        private DocumentClassConfiguration CreateDocumentClassConfiguration(HttpConnector connector, ConfigurationItem item, RestDocumentClass documentClass)
        {
            // A missing DocumentLength element falls back to 0, and a missing UserFirstToken
            // attribute to false.
            XElement data = XElement.Parse(connector.GetDocumentClassData(documentClass));
            var configuration = new DocumentClassConfiguration(item);
            configuration.DocumentPageLength = (int?)data.Element("DocumentLength") ?? 0;
            configuration.UseFirstTokenForFields = (bool?)data.Attribute("UserFirstToken") ?? false;
            // Any non-zero Count counts as use, e.g. 3 gives true, while 0 or no element gives
            // false.
            configuration.UsesCount = ((int?)data.Element("Count") ?? 0) != 0;
            // Identification, page and end processes all write into the same
            // DocumentClassCharacteristics object.
            configuration.IdentificationProcesses = ConvertProcesses(data.Element("Identifications"), "Identifications", configuration.DocumentClassCharacteristics)?.ToString();

            XElement pageProcesses = ConvertProcesses(data.Element("ImageProcesses"), "ImageProcesses", configuration.DocumentClassCharacteristics);
            XElement endProcesses = ConvertProcesses(data.Element("EndProcesses"), "EndProcesses", configuration.DocumentClassCharacteristics);
            // Needs the EndProcesses section marked Enabled="true" and at least one converted
            // Process. An enabled section with no Process children converts to null and gives
            // false.
            configuration.HasEndPageIdentification = (bool?)data.Element("EndProcesses")?.Attribute("Enabled") == true && endProcesses != null && endProcesses.Descendants("Process").Any();
            if (configuration.HasEndPageIdentification)
            {
                // With no page processes, an empty Processes element is created so the end
                // processes still have a parent; otherwise they are appended after the page
                // processes.
                pageProcesses = pageProcesses ?? new XElement("Processes");
                pageProcesses.Add(endProcesses.Elements());
            }
            configuration.PageProcesses = pageProcesses?.ToString();

            // Post-processes convert with a new, separate characteristics object, so they leave
            // the class's characteristics unchanged.
            XElement postProcesses = ConvertProcesses(data.Element("PostProcesses"), "PostProcesses", new ProcessingCharacteristics());
            configuration.HasPostProcesses = postProcesses != null && postProcesses.Descendants("Process").Any();
            // Stays null unless the converted post-processes hold at least one Process.
            configuration.DocumentProcessses = configuration.HasPostProcesses ? postProcesses.ToString() : null;
            configuration.RunPostProcessesAtStore = (bool?)data.Element("PostProcesses")?.Attribute("RunOnStore") ?? false;
            // Revision processes are copied as the raw section XML without conversion, or null
            // when the section is absent.
            configuration.RevisionProcesses = data.Element("RevisionProcesses")?.ToString();

            // ReadMetadata returns null for an absent value, and ReadDocumentProperties then
            // leaves the properties as they are.
            ReadDocumentProperties(ReadMetadata(connector.GetDocumentClassMetadata(documentClass, "document properties")), configuration.DocumentProperties);
            XElement profile = ReadMetadata(connector.GetDocumentClassMetadata(documentClass, "connection profile"));
            if (profile != null)
            {
                // Profile elements are looked up in the root's own namespace, so a namespaced
                // profile still matches.
                XNamespace ns = profile.Name.Namespace;
                // The password part is always null here.
                configuration.ConnectionProfile = new ConnectionStringParts((string)profile.Element(ns + "Server"), (string)profile.Element(ns + "Repository"), (string)profile.Element(ns + "User"), null);
            }
            RestMetadata review = connector.GetDocumentClassMetadata(documentClass, "review options");
            // The value is serialized to JSON and parsed for this class's id. RequiresReview
            // becomes true only when at least one reviewer results, and keeps its default when the
            // entry has no value.
            if (review.Value != null)
            {
                configuration.ReviewOptions.Reviewers.AddRange(DocumentClassMetadataManager.ParseReviewOptionsJson(QFServiceSerializer.SerializeToJson(review.Value), documentClass.Id));
                configuration.RequiresReview = configuration.ReviewOptions.Reviewers.Count > 0;
            }
            // A missing entry or VersionComment element leaves the comment null.
            configuration.SendingDocumentOptions.VersionComment = (string)ReadMetadata(connector.GetDocumentClassMetadata(documentClass, "sending document options"))?.Element("VersionComment");
            return configuration;
        }

        /// <summary>
        /// The DocumentProperties XML of 003's metadata: name, folder, volume, the template (its name
        /// and required fields), the fields with their designs and values, and the tags.
        /// </summary>
        private static void ReadDocumentProperties(XElement data, DocumentProperties properties)
        {
            // No metadata: the properties keep whatever they already hold.
            if (data == null)
            {
                return;
            }
            properties.DocumentName = (string)data.Element("DocumentName");
            properties.FolderPath = (string)data.Element("FolderPath");
            properties.Volume = (string)data.Element("Volume");
            // Only the first text node directly inside Template is taken, so text in child
            // elements such as TemplateRequiredFields is not part of the name.
            properties.Template.Name = data.Elements("FieldProperties").Elements("Template").Nodes().OfType<XText>().FirstOrDefault()?.Value;
            // Required field names are stored lower-cased with invariant rules, e.g. "Invoice No"
            // becomes "invoice no".
            properties.Template.RequiredFields.AddRange(data.Elements("FieldProperties").Elements("Template").Elements("TemplateRequiredFields").Elements().Select(f => f.Value.ToLowerInvariant()));
            foreach (XElement field in data.Elements("FieldProperties").Elements("Fields").Elements("Field"))
            {
                // Every Value is kept as a string. A multi-valued field gets the whole list; a
                // single-valued one gets the first value, or null when there is none.
                List<object> values = field.Elements("Values").Elements("Value").Select(v => (object)v.Value).ToList();
                Configuration.FieldType type;
                FieldVisibility visibility;
                bool isMultiValued = (bool?)field.Attribute("IsMultiValued") ?? false;
                // A missing or unknown Type falls back to None and Visibility to Visible, Rank to
                // 0 and the flags to false; the default field is the one whose Name equals the
                // Fields element's DefaultField attribute.
                properties.Fields.Add(new FieldDesign
                {
                    Field = new Field((string)field.Attribute("Name"), isMultiValued ? values : values.FirstOrDefault()),
                    Type = Enum.TryParse((string)field.Attribute("Type"), out type) ? type : Configuration.FieldType.None,
                    IsMultiValued = isMultiValued,
                    Rank = (int?)field.Attribute("Rank") ?? 0,
                    Required = (bool?)field.Attribute("Required") ?? false,
                    IsIndependent = (bool?)field.Attribute("IsIndependent") ?? false,
                    IsDefaultField = (string)field.Attribute("Name") == (string)field.Parent.Attribute("DefaultField"),
                    Visibility = Enum.TryParse((string)field.Attribute("Visibility"), out visibility) ? visibility : FieldVisibility.Visible,
                    Mask = { Regex = (string)field.Element("Regex"), Error = (string)field.Element("RegexError") }
                });
            }
            // Each Tag gives a name and a comment, and each is null when absent.
            properties.Tags.AddRange(data.Elements("Tags").Elements("Tag").Select(t => new TagDesign { Name = (string)t.Attribute("Name"), Comment = (string)t.Element("Comment") }));
        }

        /// <summary>
        /// A metadata entry as the XML it was made from (null: the item has none).
        /// </summary>
        private static XElement ReadMetadata(RestMetadata metadata)
        {
            // Value is looked up by the entry's own Name. A null Value or a missing key yields
            // null; otherwise the found value is serialized to JSON and converted into an
            // XElement.
            object value = null;
            metadata.Value?.TryGetValue(metadata.Name, out value);
            return value == null ? null : QFServiceSerializer.ConvertJsonToXElement(QFServiceSerializer.SerializeToJson(value));
        }

        private XElement ConvertProcesses(XElement section, string name, ProcessingCharacteristics characteristics)
        {
            // A missing section, or one with no Process elements directly under it, gives null,
            // which callers treat as having no processes.
            if (section == null || !section.Elements("Process").Any())
            {
                return null;
            }
            // The licence is fetched on each conversion and passed on together with the section
            // name and the characteristics to fill.
            return ProcessConverter.ConvertFromUIXmlToRuntimeXml(section, name, characteristics, licenseService.GetApplicationLicense());
        }
    }
}
