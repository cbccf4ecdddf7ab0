using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Obnevio.QuickFields.Configuration
{
    /// <summary>
    /// What the client has open (a workspace, a session, a batch): the processing configurations
    /// (sessions or document classes) its documents are processed with.
    /// </summary>
    public class ApplicationConfiguration : ConfigurationData
    {
        private readonly List<ConfigurationItem> processingConfigurationItems = new List<ConfigurationItem>();

        public ApplicationConfiguration(ConfigurationItem configuration)
            : base(configuration)
        {
            Engine = new EngineConfiguration();
        }

        /// <summary>
        /// The capture engine the documents are scanned with.
        /// </summary>
        public EngineConfiguration Engine { get; set; }

        public ReadOnlyCollection<ConfigurationItem> GetProcessingConfigurationItems()
        {
            return processingConfigurationItems.AsReadOnly();
        }

        public void SetProcessConfigurationItems(IEnumerable<ConfigurationItem> items)
        {
            processingConfigurationItems.Clear();
            processingConfigurationItems.AddRange(items);
        }
    }
}

namespace Obnevio.QuickFields.Configuration
{
    /// <summary>
    /// A workspace: processing configurations plus how documents are stored. A new one gets its
    /// own ID and stays temporary until saved.
    /// </summary>
    public class WorkspaceConfiguration : ApplicationConfiguration
    {
        private readonly string id = System.Guid.NewGuid().ToString();

        public WorkspaceConfiguration()
            : base(null)
        {
            IsTemporary = true;
            StorageMethod = new StorageMethod();
        }

        public WorkspaceConfiguration(ConfigurationItem configuration)
            : base(configuration)
        {
            StorageMethod = new StorageMethod();
        }

        public override string ID => Configuration?.ID ?? id;

        public bool IsTemporary { get; set; }

        public StorageMethod StorageMethod { get; set; }
    }
}
