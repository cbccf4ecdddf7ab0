/*
 * Holds the connection state shared by one selection of documents and announces every change
 * through the event aggregator instead of .NET events. Setting Documents, ConnectionIDStatus or
 * AllowEditingUnidentifiedDocuments publishes DocumentsChangedEvent,
 * ConnectionIDStatusChangedEvent or a PropertyChangedEvent carrying the property name.
 * GetConnectionIDAsync turns a document class into a connection ID. It reuses a connection the
 * manager already holds. Otherwise it loads the document class configuration, builds a connection
 * string from its connection profile, wraps it in a SecureString and registers a new connection.
 * GetCommonDocumentClass tells callers whether a set of documents shares one class, compared
 * ignoring case.
 */
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.BriviZo;
using Obnevio.QuickFields.Models;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security;
using System.Threading.Tasks;

namespace Obnevio.QuickFields.DocumentModule.ViewModels
{

    public class SharedMetadataConnectionInfo
    {
        private readonly IConfigurationService configurationService;
        private readonly IEventAggregator eventAggregator;
        private readonly IBriviZoManager connectionManager;
        /// <summary>
        /// Starts false, so editing of unidentified documents stays off until the owner sets it.
        /// </summary>
        private bool allowEditingUnidentifiedDocuments;
        private ReadOnlyCollection<Document> documents;
        /// <summary>
        /// Because the status starts at NoConnections, a first assignment of NoConnections
        /// publishes nothing.
        /// </summary>
        private ConnectionIDStatus status = ConnectionIDStatus.NoConnections;

        public SharedMetadataConnectionInfo(IConfigurationService configurationService, IEventAggregator eventAggregator,
                                            IBriviZoManager connectionManager)
        {
            this.configurationService = configurationService;
            this.eventAggregator = eventAggregator;
            this.connectionManager = connectionManager;
        }

        public string ConnectionID { get; set; }
        public ReadOnlyCollection<Document> Documents
        {
            get
            {
                return this.documents;
            }
            set
            {
                // Compares by reference, so reassigning the same collection instance publishes
                // nothing. A new instance with identical contents still publishes, and going from
                // null to null does not.
                if (!object.ReferenceEquals(this.documents, value))
                {
                    var oldDocuments = this.documents;
                    this.documents = value;
                    this.OnDocumentsChanged(oldDocuments, this.documents);
                }
            }
        }

        public ConnectionIDStatus ConnectionIDStatus
        {
            get
            {
                return this.status;
            }
            set
            {
                // Loading is republished even when it is already the current status, so
                // subscribers see each new lookup start. For example, Loading then Loading
                // publishes with old and new both Loading, while NoConnections then NoConnections
                // publishes nothing.
                if (this.status != value || value == ConnectionIDStatus.Loading)
                {
                    var oldStatus = this.status;
                    this.status = value;
                    this.OnConnectionStatusChanged(oldStatus, this.status);
                }
            }
        }

        public bool AllowEditingUnidentifiedDocuments 
        {
            get
            {
                return this.allowEditingUnidentifiedDocuments;
            }
            set
            {
                // Publishes only on a real change, so repeated assignments of the same flag cause
                // no event.
                if( this.allowEditingUnidentifiedDocuments != value )
                {
                    this.allowEditingUnidentifiedDocuments = value;
                    this.OnPropertyChanged("AllowEditingUnidentifiedDocuments");
                }
            }
        }

        public void OnConnectionStatusChanged(ConnectionIDStatus oldStatus, ConnectionIDStatus newStatus)
        {
            // The payload carries this instance as Source, so a subscriber can tell which shared
            // info raised the change.
            this.eventAggregator.GetEvent<ConnectionIDStatusChangedEvent>().Publish(new ConnectionIDStatusChangedEventData(this, oldStatus, newStatus));
        }

        /// <summary>
        /// Publishes the DocumentsChanged event
        /// </summary>
        /// <param name="oldDocuments">The old set of documents</param>
        /// <param name="newDocuments">The new set of documents</param>
        public void OnDocumentsChanged(ReadOnlyCollection<Document> oldDocuments, ReadOnlyCollection<Document> newDocuments)
        {
            this.eventAggregator.GetEvent<DocumentsChangedEvent>().Publish(new DocumentsChangedEventData(oldDocuments, newDocuments));
        }

        /// <summary>
        /// Returns null when no configuration item matches the name, when its data is not a
        /// DocumentClassConfiguration, or when it has no DocumentProperties.
        /// </summary>
        public async Task<DocumentProperties> GetDocumentClassPropertiesAsync(string documentClassName)
        {
            // Load Document Class Connection asynchronously
            ConfigurationItem docClassConfigItem = (await this.configurationService.GetConfigurationItemsAsync(ConfigurationType.DocumentClass))
                                      .FirstOrDefault(i => i.Name == documentClassName);
            // The match uses ==, so the name comparison is case-sensitive and the first matching
            // item wins.
            if (docClassConfigItem != null)
            {
                // The as cast yields null for any other configuration type, which the next check
                // turns into a null result.
                DocumentClassConfiguration docClassConfigData = await this.configurationService.GetConfigurationDataAsync(docClassConfigItem) as DocumentClassConfiguration;
                if (docClassConfigData != null && docClassConfigData.DocumentProperties != null)
                {
                    return docClassConfigData.DocumentProperties;
                }
            }

            return null;
        }

        /// <summary>
        /// The first non-null class becomes the reference, and any later mismatch ignoring case
        /// sets the flag and returns an empty string. Null or empty input returns null with the
        /// flag false. For example, Invoice and INVOICE give Invoice and false; Invoice and Order
        /// give an empty string and true.
        /// </summary>
        public string GetCommonDocumentClass(IEnumerable<Document> documents, out bool multipleDocClasses)
        {
            string srcDocClass = null;
            multipleDocClasses = false;

            if (documents != null)
            {
                foreach (var doc in documents)
                {
                    // Leading documents with a null class are skipped, because srcDocClass stays
                    // null until a non-null class appears. So null then A gives A and false, but A
                    // then null gives an empty string and true, since A.Equals(null) is false.
                    if (srcDocClass == null)
                    {
                        srcDocClass = doc.DocumentClass;
                    }
                    else if (!(srcDocClass.Equals(doc.DocumentClass, StringComparison.OrdinalIgnoreCase)))
                    {
                        multipleDocClasses = true;
                        srcDocClass = string.Empty;
                        break;
                    }
                }
            }

            return srcDocClass;
        }

        /// <summary>
        /// Get the connection ID for source Connections based on the Document Class 
        /// </summary>
        /// <returns>connection ID string</returns>
        public async Task<string> GetConnectionIDAsync(string docClass)
        {
            // An existing connection for the class is reused without any configuration lookup.
            if (this.connectionManager.HasDocumentClassConnection(docClass))
            {
                return this.connectionManager.GetDocumentClassConnectionID(docClass);
            }
            else
            {
                // Item1 is the secure connection string and Item2 the session key; both come from
                // the same connection profile.
                var docResult = await GetDocumentClassConnectionString(docClass);
                SecureString docClassConnString = docResult.Item1;
                string sessionKey = docResult.Item2;

                if (docClassConnString != null)
                {
                    // The returned ID is whatever the manager assigns to the newly registered
                    // connection.
                    return this.connectionManager.AddConnection(connectionString: docClassConnString, documentClassName: docClass, connectionToken: sessionKey);
                }
                else
                {
                    // DocumentMetadataViewModel treats this empty result as ConnectionNotFound.
                    return string.Empty;
                }
            }
        }

        // Returns a (SecureString, string) pair with the secure Document Class connection string and the session key
        private async Task<(SecureString, string)> GetDocumentClassConnectionString(string documentClass)
        {
            SecureString docClassConnString = null;

            try
            {
                // Load Document Class Connection asynchronously
                if (!string.IsNullOrEmpty(documentClass))
                {
                    ConfigurationItem docClassConfigItem = (await this.configurationService.GetConfigurationItemsAsync(ConfigurationType.DocumentClass))
                                          .FirstOrDefault(i => i.Name == documentClass);
                    if (docClassConfigItem != null)
                    {
                        DocumentClassConfiguration docClassConfigData = await this.configurationService.GetConfigurationDataAsync(docClassConfigItem) as DocumentClassConfiguration;
                        if (docClassConfigData != null && docClassConfigData.ConnectionProfile != null)
                        {
                            // The plain connection string is converted to a SecureString at once,
                            // and only the secure form leaves this method.
                            string connectionString = LFUtil.BuildLFConnectionString(docClassConfigData.ConnectionProfile);
                            docClassConnString = Util.ConvertStringToSecureString(connectionString);

                            // Success returns the secure string together with the profile's
                            // session key.
                            return (docClassConnString, docClassConfigData.ConnectionProfile.SessionKey);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception while loading configuration goes to the application handler and
                // then falls through to the final return.
                ex.HandleApplicationException();
            }

            // Reached on every failure path; GetConnectionIDAsync reads the null connection string
            // as no connection.
            return (docClassConnString, null);
        }

        /// <summary>
        /// Publish the PropertyChanged event
        /// </summary>
        /// <param name="property">The property that was changed</param>
        private void OnPropertyChanged(string property)
        {
            // The payload is only the property name, so subscribers must read the new value from
            // this instance.
            this.eventAggregator.GetEvent<PropertyChangedEvent>().Publish(property);
        }


        /// <summary>
        /// Event args for the ConnectionIDStatusChanged event
        /// </summary>
        internal class ConnectionIDStatusChangedEventData
        {
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="source">The SharedMetadataConnectionInfo that is the source of the event</param>
            /// <param name="oldStatus">The old status</param>
            /// <param name="newStatus">The new status</param>
            public ConnectionIDStatusChangedEventData(SharedMetadataConnectionInfo source, ConnectionIDStatus oldStatus, ConnectionIDStatus newStatus)
            {
                this.Source = source;
                this.OldStatus = oldStatus;
                this.NewStatus = newStatus;
            }

            /// <summary>
            /// Get the source of the event
            /// </summary>
            public SharedMetadataConnectionInfo Source
            {
                get;
                private set;
            }

            /// <summary>
            /// Get the old connection ID status
            /// </summary>
            public ConnectionIDStatus OldStatus
            {
                get;
                private set;
            }

            /// <summary>
            /// Get the new connection ID status
            /// </summary>
            public ConnectionIDStatus NewStatus
            {
                get;
                private set;
            }
        }


        /// <summary>
        /// Event args for the DocumentsChanged event
        /// </summary>
        internal class DocumentsChangedEventData
        {
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="oldDocuments">The old documents</param>
            /// <param name="newDocuments">The new documents</param>
            public DocumentsChangedEventData(ReadOnlyCollection<Document> oldDocuments, ReadOnlyCollection<Document> newDocuments)
            {
                // Both references are stored as passed and either may be null, for example when a
                // selection is first set or cleared.
                this.OldDocuments = oldDocuments;
                this.NewDocuments = newDocuments;
            }

            /// <summary>
            /// Get the old documents
            /// </summary>
            public ReadOnlyCollection<Document> OldDocuments
            {
                get;
                private set;
            }

            /// <summary>
            /// Get the new documents
            /// </summary>
            public ReadOnlyCollection<Document> NewDocuments
            {
                get;
                private set;
            }
        }

        /// <summary>
        /// Represents an event published when the connection ID status in SharedMetadataConnectionInfo changes
        /// </summary>
        internal class ConnectionIDStatusChangedEvent : PubSubEvent<ConnectionIDStatusChangedEventData>
        {
        }

        /// <summary>
        /// Represents an event published when a property is changed
        /// </summary>
        internal class PropertyChangedEvent : PubSubEvent<string>
        {
        }

        /// <summary>
        /// Represents an event published when the selected documents change
        /// </summary>
        internal class DocumentsChangedEvent : PubSubEvent<DocumentsChangedEventData>
        {
        }
    }



}
