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
            Engine = new ScanEngineConfiguration();
        }

        /// <summary>The capture engine the configuration's pages come from.</summary>
        public ScanEngineConfiguration Engine { get; set; }

        /// <summary>The configuration's own pane layout (null: the user's layout is used).</summary>
        public Models.LayoutInformation LayoutInformation { get; set; }

        /// <summary>
        /// Raised by RefreshConfiguration: whoever opened this configuration loads its processing
        /// configurations again.
        /// </summary>
        public event System.EventHandler RefreshRequested;

        /// <summary>
        /// Reloads the saved processing configurations (after they were modified on the server).
        /// </summary>
        public void RefreshConfiguration()
        {
            RefreshRequested?.Invoke(this, System.EventArgs.Empty);
        }

        public ReadOnlyCollection<ConfigurationItem> GetProcessingConfigurationItems()
        {
            return processingConfigurationItems.AsReadOnly();
        }

        /// <summary>
        /// Replaces the processing configurations; on the open configuration their data is loaded
        /// again, as on opening (a scan item or class chosen on the toolbar).
        /// </summary>
        public void SetProcessConfigurationItems(IEnumerable<ConfigurationItem> items)
        {
            processingConfigurationItems.Clear();
            processingConfigurationItems.AddRange(items);
            RefreshConfiguration();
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
