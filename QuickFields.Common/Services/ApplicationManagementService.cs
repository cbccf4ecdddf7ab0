using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.Interfaces;

namespace Obnevio.QuickFields.Services
{
    /// <summary>
    /// Holds the application configuration the client has open, and the data of its processing
    /// configurations (loaded through the configuration service when it is opened).
    /// </summary>
    public class ApplicationManagementService : IApplicationManagementService
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IConfigurationService configurationService;
        private ApplicationConfiguration current;
        private List<ConfigurationData> processingConfiguration = new List<ConfigurationData>();

        public ApplicationManagementService(IEventAggregator eventAggregator, IConfigurationService configurationService)
        {
            this.eventAggregator = eventAggregator;
            this.configurationService = configurationService;
        }

        public ApplicationConfiguration GetCurrentApplicationConfiguration()
        {
            return current;
        }

        /// <summary>
        /// Opens a configuration (null closes the current one): the previous one is closed, the
        /// processing configurations are loaded and announced, then the configuration is announced
        /// as open. A save (isSave) only replaces the current object.
        /// </summary>
        public void SetCurrentApplicationConfiguration(ApplicationConfiguration configuration, bool isSave)
        {
            if (isSave)
            {
                // The saved object stays the open configuration: its changes load as before.
                current.RefreshRequested -= OnRefreshRequested;
                current = configuration;
                current.RefreshRequested += OnRefreshRequested;
                return;
            }

            if (current != null)
            {
                current.RefreshRequested -= OnRefreshRequested;
                eventAggregator.GetEvent<CloseApplicationConfigurationEvent>().Publish(current as WorkspaceConfiguration);
            }

            current = configuration;
            LoadProcessingConfiguration(configuration);

            if (configuration != null)
            {
                configuration.RefreshRequested += OnRefreshRequested;
                eventAggregator.GetEvent<OpenApplicationConfigurationEvent>().Publish(new OpenApplicationConfigurationEventArgs(configuration));
            }
        }

        private void OnRefreshRequested(object sender, EventArgs e)
        {
            if (sender == current)
            {
                LoadProcessingConfiguration(current);
            }
        }

        /// <summary>
        /// Loads the processing configurations of the configuration and announces each, then all.
        /// </summary>
        private void LoadProcessingConfiguration(ApplicationConfiguration configuration)
        {
            processingConfiguration = new List<ConfigurationData>();
            if (configuration != null)
            {
                foreach (ConfigurationItem item in configuration.GetProcessingConfigurationItems())
                {
                    ConfigurationData data = Task.Run(() => configurationService.GetConfigurationDataAsync(item)).Result;
                    processingConfiguration.Add(data);
                    eventAggregator.GetEvent<ConfigurationDataLoadedEvent>().Publish(new ConfigurationDataLoadedEventArgs(data));
                }
            }
            eventAggregator.GetEvent<ProcessingConfigurationsUpdatedEvent>().Publish(null);
        }

        public IEnumerable<ConfigurationData> GetCurrentProcessingConfiguration()
        {
            return processingConfiguration.ToList();
        }

        /// <summary>
        /// Whether the sessions or document classes in use changed on the server since they were loaded.
        /// </summary>
        public async Task<bool> IsProcessingConfigurationModified()
        {
            bool usesSessions = processingConfiguration.Any(c => c is SessionConfiguration);
            bool usesClasses = processingConfiguration.Any(c => c is DocumentClassConfiguration) || usesSessions;
            return (usesSessions && await configurationService.IsSessionsModified())
                || (usesClasses && await configurationService.IsDocumentClassesModified());
        }
    }
}
