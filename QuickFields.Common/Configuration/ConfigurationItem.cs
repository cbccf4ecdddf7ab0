using System;

namespace Obnevio.QuickFields.Configuration
{
    public enum ConfigurationType
    {
        Workspace,
        Session,
        Batch,
        BatchWorkspace,
        StorageMethod,
        DocumentClass,
        DocumentClasses = DocumentClass
    }

    /// <summary>
    /// A configuration the client can open (workspace, session, document class, ...): its name and
    /// where its data is kept. The data itself is a <see cref="ConfigurationData"/>.
    /// </summary>
    [Serializable]
    public class ConfigurationItem
    {
        public ConfigurationItem()
        {
        }

        public ConfigurationItem(string name, string description, string id, ConfigurationType configurationType, string dataLocation, DateTime lastModified)
        {
            Name = name;
            Description = description;
            ID = id;
            ConfigurationType = configurationType;
            DataLocation = dataLocation;
            LastModified = lastModified;
        }

        /// <summary>
        /// An item known by where its data is kept (for example a server link), which is also its ID.
        /// </summary>
        public ConfigurationItem(string name, string description, ConfigurationType configurationType, string dataLocation, DateTime lastModified)
            : this(name, description, dataLocation, configurationType, dataLocation, lastModified)
        {
        }

        public string ID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public ConfigurationType ConfigurationType { get; set; }

        public string DataLocation { get; set; }

        public DateTime LastModified { get; set; }

        public DateTime? LastAccessed { get; set; }
    }
}
