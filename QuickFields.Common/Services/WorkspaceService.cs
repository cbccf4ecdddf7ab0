/*
 * Stores each workspace as an XML file named after its ID in the workspaces folder and rebuilds
 * WorkspaceConfiguration objects from those files. Read and Write are a matched pair: item
 * attributes on the root, the Temporary flag, engine properties with assembly-qualified type
 * names, the storage method, the processing items and an optional DataContract layout. Listing
 * reads every file and splits the results by the Temporary flag. Session and document class items
 * have no file; they open as a new unsaved workspace wrapping the item.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml.Linq;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Enums;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;

namespace Obnevio.QuickFields.Services
{
    /// <summary>
    /// Keeps workspaces as one XML file each (&lt;ID&gt;.xml) in the workspaces folder: the name,
    /// the engine and its properties, the storage method, the processing configurations (sessions
    /// or document classes) and the layout. A temporary workspace is only written when it is kept
    /// because its batch holds documents; the saved ones are the user's workspaces.
    /// </summary>
    public class WorkspaceService : IWorkspaceService
    {
        private readonly IDirectoryService directoryService;

        public WorkspaceService(IDirectoryService directoryService)
        {
            this.directoryService = directoryService;
        }

        public Task<IList<ConfigurationItem>> GetAllWorkspacesAsync()
        {
            // Every file is read in full on a worker thread, and one unreadable file makes the
            // whole task fail.
            return Task.Run(() => (IList<ConfigurationItem>)ReadAll().Where(w => !w.IsTemporary).Select(w => w.Configuration).ToList());
        }

        public Task<IList<ConfigurationItem>> GetBatchWorkspacesAsync()
        {
            // Temporary workspaces are the ones kept for their batches.
            return Task.Run(() => (IList<ConfigurationItem>)ReadAll().Where(w => w.IsTemporary).Select(w => w.Configuration).ToList());
        }

        public WorkspaceConfiguration LoadWorkspaceConfiguration(ConfigurationItem item)
        {
            // An existing DataLocation comes first, so a workspace opened from elsewhere is read
            // from its own path; otherwise the file is found by ID.
            string file = !string.IsNullOrEmpty(item.DataLocation) && File.Exists(item.DataLocation) ? item.DataLocation : GetFile(item.ID);
            return Read(file);
        }

        /// <summary>
        /// Always writes to the ID-based file in the workspaces folder, updating the item's
        /// DataLocation and LastModified first, so a workspace opened from another path is saved
        /// here and not back to that path.
        /// </summary>
        public void SaveWorkspaceConfiguration(WorkspaceConfiguration configuration, bool isBatchWorkspace = false)
        {
            Directory.CreateDirectory(directoryService.WorkspacesDirectory);
            ConfigurationItem item = configuration.Configuration;
            item.DataLocation = GetFile(configuration.ID);
            item.LastModified = DateTime.UtcNow;
            if (isBatchWorkspace)
            {
                // A false flag leaves the item's current type unchanged.
                item.ConfigurationType = ConfigurationType.BatchWorkspace;
            }
            Write(configuration, item.DataLocation);
        }

        /// <summary>
        /// A new workspace that stays temporary until the user saves it; with an ID it takes over
        /// that ID (the batches of a configuration that is gone).
        /// </summary>
        public WorkspaceConfiguration CreateTemporaryWorkspaceConfiguration(string id = null)
        {
            // A new GUID is used when no ID is given; the file path is set up front, but nothing
            // is written.
            id = id ?? Guid.NewGuid().ToString();
            var item = new ConfigurationItem(string.Empty, string.Empty, id, ConfigurationType.Workspace, GetFile(id), DateTime.UtcNow);
            return new WorkspaceConfiguration(item) { IsTemporary = true };
        }

        /// <summary>
        /// Workspaces and batches are read from their file (and stamped as accessed now); a session
        /// or document class opens in a new workspace that processes with it.
        /// </summary>
        public WorkspaceConfiguration CreateWorkspaceConfiguration(ConfigurationItem item)
        {
            if (item.ConfigurationType == ConfigurationType.Session || item.ConfigurationType == ConfigurationType.DocumentClass)
            {
                var workspace = new WorkspaceConfiguration(item);
                // The item becomes the workspace's single processing configuration, and nothing is
                // written to disk.
                workspace.SetProcessConfigurationItems(new[] { item });
                return workspace;
            }
            WorkspaceConfiguration configuration = LoadWorkspaceConfiguration(item);
            // Opening a stored workspace rewrites its file to record LastAccessed.
            configuration.Configuration.LastAccessed = DateTime.UtcNow;
            Write(configuration, configuration.Configuration.DataLocation);
            return configuration;
        }

        /// <summary>
        /// The saved workspace with that ID, or null when there is none.
        /// </summary>
        public WorkspaceConfiguration CreateWorkspaceConfigurationFromID(string id)
        {
            string file = GetFile(id);
            // The file is read for its item and then read again through
            // CreateWorkspaceConfiguration, which also stamps LastAccessed.
            return File.Exists(file) ? CreateWorkspaceConfiguration(Read(file).Configuration) : null;
        }

        /// <summary>
        /// The workspace in the given file, or null when the file is no workspace.
        /// </summary>
        public WorkspaceConfiguration CreateWorkspaceConfigurationFromPath(string path)
        {
            try
            {
                // Any failure, such as a missing file, malformed XML or an unknown enum name,
                // yields null.
                WorkspaceConfiguration configuration = Read(Path.GetFullPath(path));
                configuration.Configuration.DataLocation = Path.GetFullPath(path);
                return configuration;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void DeleteWorkspace(ConfigurationItem item)
        {
            // The path is resolved through LoadWorkspaceConfiguration, so the file must read as a
            // workspace; the path deleted is the one it was read from.
            File.Delete(LoadWorkspaceConfiguration(item).Configuration.DataLocation);
        }

        private string GetFile(string id)
        {
            return Path.Combine(directoryService.WorkspacesDirectory, id + ".xml");
        }

        private IEnumerable<WorkspaceConfiguration> ReadAll()
        {
            // A missing folder means there are no workspaces, not an error.
            if (!Directory.Exists(directoryService.WorkspacesDirectory))
            {
                return Enumerable.Empty<WorkspaceConfiguration>();
            }
            // ToList reads every file right away.
            return Directory.GetFiles(directoryService.WorkspacesDirectory, "*.xml").Select(Read).ToList();
        }

        private static WorkspaceConfiguration Read(string file)
        {
            // The Temporary attribute and the Engine, StorageMethod and ProcessingConfigurations
            // elements must be present, or reading throws.
            XElement root = XElement.Load(file);
            var item = ReadItem(root);
            // DataLocation becomes the path actually read, replacing the stored attribute.
            item.DataLocation = file;
            var configuration = new WorkspaceConfiguration(item) { IsTemporary = (bool)root.Attribute("Temporary") };
            XElement engine = root.Element("Engine");
            configuration.Engine.Type = (ScannerType)Enum.Parse(typeof(ScannerType), (string)engine.Attribute("Type"));
            foreach (XElement property in engine.Elements("Property"))
            {
                // Each property is rebuilt from its type name and invariant text, e.g.
                // System.Int32 with "300" gives the int 300; enums are parsed by name.
                Type type = Type.GetType((string)property.Attribute("Type"));
                configuration.Engine.Properties[(string)property.Attribute("Name")] = type.IsEnum
                    ? Enum.Parse(type, property.Value)
                    : Convert.ChangeType(property.Value, type, CultureInfo.InvariantCulture);
            }
            configuration.StorageMethod.Type = (StorageMethod.StorageType)Enum.Parse(typeof(StorageMethod.StorageType), (string)root.Element("StorageMethod").Attribute("Type"));
            configuration.SetProcessConfigurationItems(root.Element("ProcessingConfigurations").Elements("Item").Select(ReadItem));
            XElement layout = root.Element("Layout");
            if (layout != null)
            {
                // Only the first child of Layout is read, the single element that Write places
                // there.
                using (var reader = layout.Elements().First().CreateReader())
                {
                    configuration.LayoutInformation = (LayoutInformation)new DataContractSerializer(typeof(LayoutInformation)).ReadObject(reader);
                }
            }
            return configuration;
        }

        private static void Write(WorkspaceConfiguration configuration, string file)
        {
            // The root carries the item's attributes, and Temporary is added after them.
            XElement root = WriteItem("Workspace", configuration.Configuration);
            root.Add(new XAttribute("Temporary", configuration.IsTemporary));
            // Null engine properties are left out, since they have no type to record, and they are
            // absent after reading.
            root.Add(new XElement("Engine", new XAttribute("Type", configuration.Engine.Type),
                configuration.Engine.Properties.Where(p => p.Value != null).Select(p => new XElement("Property",
                    new XAttribute("Name", p.Key),
                    new XAttribute("Type", p.Value.GetType().AssemblyQualifiedName),
                    Convert.ToString(p.Value, CultureInfo.InvariantCulture)))));
            root.Add(new XElement("StorageMethod", new XAttribute("Type", configuration.StorageMethod.Type)));
            root.Add(new XElement("ProcessingConfigurations", configuration.GetProcessingConfigurationItems().Select(i => WriteItem("Item", i))));
            if (configuration.LayoutInformation != null)
            {
                // The layout is serialized into a separate XDocument, and its root is then placed
                // under Layout.
                var layout = new XDocument();
                using (var writer = layout.CreateWriter())
                {
                    new DataContractSerializer(typeof(LayoutInformation)).WriteObject(writer, configuration.LayoutInformation);
                }
                root.Add(new XElement("Layout", layout.Root));
            }
            // Saving replaces any existing file.
            root.Save(file);
        }

        private static XElement WriteItem(string name, ConfigurationItem item)
        {
            // Null name, description and location are written as empty strings, so they read back
            // as "" and not null; LastAccessed is left out when unset.
            return new XElement(name,
                new XAttribute("ID", item.ID),
                new XAttribute("Name", item.Name ?? string.Empty),
                new XAttribute("Description", item.Description ?? string.Empty),
                new XAttribute("Type", item.ConfigurationType),
                new XAttribute("DataLocation", item.DataLocation ?? string.Empty),
                new XAttribute("LastModified", item.LastModified),
                item.LastAccessed.HasValue ? new XAttribute("LastAccessed", item.LastAccessed.Value) : null);
        }

        private static ConfigurationItem ReadItem(XElement element)
        {
            // Both dates are turned into UTC after parsing, so callers always get UTC values.
            return new ConfigurationItem(
                (string)element.Attribute("Name"),
                (string)element.Attribute("Description"),
                (string)element.Attribute("ID"),
                (ConfigurationType)Enum.Parse(typeof(ConfigurationType), (string)element.Attribute("Type")),
                (string)element.Attribute("DataLocation"),
                ((DateTime)element.Attribute("LastModified")).ToUniversalTime())
            {
                LastAccessed = ((DateTime?)element.Attribute("LastAccessed"))?.ToUniversalTime()
            };
        }
    }
}
