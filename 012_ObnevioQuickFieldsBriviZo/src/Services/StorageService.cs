/*
 * Stores captured documents in the repository of their document class and reports each outcome as
 * an event instead of throwing it. A class's configuration arrives through
 * ConfigurationDataLoadedEvent, which fills the class table and registers the class's connection
 * profile with the connection manager. Store and StoreAll first resolve one connection factory per
 * class, raising CredentialsRequested where a login is needed. StoreDocument then opens a
 * connection for each document, runs post-processes if the class asks for them, writes the
 * document and publishes the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.RepositoryAccess.Storage;

namespace Obnevio.QuickFields.BriviZo.Services
{
    /// <summary>
    /// Stores captured documents in the repository of their document class's connection: each document goes
    /// through DocumentStorer, then DocumentStoredEvent, or StoreDocumentErrorEvent with the error, is published.
    /// A connection that needs credentials raises CredentialsRequested (on the caller's thread) first. Each loaded
    /// document class registers its connection profile, and a class that runs its post-processes at store has them
    /// run (through the post-processing service) before its documents are stored.
    /// </summary>
    public class StorageService : IStorageService
    {
        private readonly BriviZoManager connectionManager;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Factory for the post-processing service, called only when a document's class runs
        /// post-processes at store; when it is null, documents are stored as captured.
        /// </summary>
        private readonly Func<IDocumentProcessingService> postProcessing;
        /// <summary>
        /// Loaded document classes by name, compared case-insensitively; a later load of the same
        /// name replaces the earlier entry.
        /// </summary>
        private readonly Dictionary<string, DocumentClassConfiguration> documentClasses = new Dictionary<string, DocumentClassConfiguration>(StringComparer.OrdinalIgnoreCase);

        public StorageService(IBriviZoManager connectionManager, IEventAggregator eventAggregator, Func<IDocumentProcessingService> postProcessing = null)
        {
            this.connectionManager = connectionManager as BriviZoManager;
            this.eventAggregator = eventAggregator;
            this.postProcessing = postProcessing;
            Options = new CreateDocumentOptions
            {
                AutoRename = true,
                StorePages = true,
                StorePageImage = true,
                StorePageText = true,
                StorePageAnnotations = true,
                SingleValueFieldOverwriteExceptions = new List<CreateDocumentOptions.FieldOverwriteException>(),
                MultiValueFieldOverwriteExceptions = new List<CreateDocumentOptions.FieldOverwriteException>(),
            };
            // The true keeps a strong reference to the handler, so the subscription does not
            // depend on anything else holding this service.
            eventAggregator.GetEvent<ConfigurationDataLoadedEvent>().Subscribe(AddDocumentClasses, true);
        }

        public event EventHandler<CredentialsRequestedArgs> CredentialsRequested;

        /// <summary>
        /// How documents are written: new documents, renamed when the folder holds one of the same name.
        /// </summary>
        public CreateDocumentOptions Options { get; private set; }

        public void Store(Document document)
        {
            // A fresh cache for each call, so every Store resolves its connection again and a
            // class that needs credentials raises CredentialsRequested each time.
            Func<RepositoryAccess.BriviZo> connection = GetConnection(document, new Dictionary<string, Func<RepositoryAccess.BriviZo>>());
            StoreDocument(document, connection);
        }

        public async Task StoreAll(IEnumerable<Document> documents)
        {
            var connections = new Dictionary<string, Func<RepositoryAccess.BriviZo>>(StringComparer.OrdinalIgnoreCase);
            // ToList resolves all connections, and so all credential prompts, on the caller's
            // thread before storing starts; the shared case-insensitive cache prompts once per
            // class, e.g. 'Invoice' and 'invoice' share one prompt.
            var work = documents.Select(d => new KeyValuePair<Document, Func<RepositoryAccess.BriviZo>>(d, GetConnection(d, connections))).ToList();
            await Task.Run(() =>
            {
                // Documents are stored one after another on a pool thread; StoreDocument catches
                // each failure, so a failed document does not stop the rest.
                foreach (var item in work)
                {
                    StoreDocument(item.Key, item.Value);
                }
            });
        }

        /// <summary>
        /// Opens a connection for the document's class (once per class): the registered connection, or the one the
        /// CredentialsRequested handler gives. Null when there is none, or the user cancelled.
        /// </summary>
        private Func<RepositoryAccess.BriviZo> GetConnection(Document document, Dictionary<string, Func<RepositoryAccess.BriviZo>> connections)
        {
            // A document without a class uses the empty key, so it can still be cached.
            string documentClass = document.DocumentClass ?? string.Empty;
            Func<RepositoryAccess.BriviZo> connection;
            if (connections.TryGetValue(documentClass, out connection))
            {
                return connection;
            }

            connection = null;
            if (connectionManager.HasDocumentClassConnection(documentClass))
            {
                string connectionID = connectionManager.GetDocumentClassConnectionID(documentClass);
                if (connectionManager.RequiresCredentials(connectionID))
                {
                    ConnectionInfo info = connectionManager.GetConnectionInfo(connectionID);
                    // No password, and requestCredentials set: the handler receives the server,
                    // repository and user as a plain connection string and returns the completed
                    // one.
                    var parts = new ConnectionStringParts(info.Server, info.Repository, info.User, null, useSSL: info.UseSSL, requestCredentials: true);
                    var args = new CredentialsRequestedArgs(parts.ToSecureString().ConvertSecureStringToString());
                    CredentialsRequested?.Invoke(this, args);
                    if (!args.Cancel && args.SecureConnectionResult != null)
                    {
                        string connectionString = args.SecureConnectionResult.ConvertSecureStringToString();
                        // The factory captures the entered string and opens a new connection from
                        // it on each call.
                        connection = () => RepositoryAccess.BriviZo.CreateConnection(connectionString);
                    }
                }
                else
                {
                    connection = () => connectionManager.GetConnection(connectionID);
                }
            }
            // A null result is cached too, so after a cancelled prompt the class is not asked
            // again in this batch and each of its documents fails in StoreDocument.
            connections[documentClass] = connection;
            return connection;
        }

        /// <summary>
        /// Keeps the loaded document classes (a session's all) and registers the connection of each that has a profile.
        /// </summary>
        private void AddDocumentClasses(ConfigurationDataLoadedEventArgs args)
        {
            // Data is either a whole session, whose classes all apply, or a single document class;
            // anything else yields only a null entry, which the filter drops.
            var classes = (args.Data as SessionConfiguration)?.DocumentClasses ?? new List<DocumentClassConfiguration> { args.Data as DocumentClassConfiguration };
            foreach (DocumentClassConfiguration documentClass in classes.Where(c => c != null))
            {
                documentClasses[documentClass.Name] = documentClass;
                if (documentClass.ConnectionProfile != null)
                {
                    // Keyed by the class name and the profile's session key.
                    connectionManager.AddConnection(documentClass.ConnectionProfile.ToSecureString(), documentClass.Name, documentClass.ConnectionProfile.SessionKey);
                }
            }
        }

        private void StoreDocument(Document document, Func<RepositoryAccess.BriviZo> connection)
        {
            try
            {
                // Thrown rather than returned so the missing connection reaches subscribers as a
                // StoreDocumentErrorEvent.
                if (connection == null)
                {
                    throw new InvalidOperationException(string.Format("The document class '{0}' has no repository connection.", document.DocumentClass));
                }
                DocumentClassConfiguration documentClass;
                // Post-processes run only when a factory was given and the class is loaded here,
                // has post-processes and runs them at store; the processed copy is stored, but
                // both events carry the original document.
                Document stored = postProcessing != null && documentClasses.TryGetValue(document.DocumentClass, out documentClass)
                    && documentClass.HasPostProcesses && documentClass.RunPostProcessesAtStore ? postProcessing().RunPostProcesses(documentClass, document) : document;
                // Each document gets its own connection, disposed after the write.
                using (RepositoryAccess.BriviZo lfConn = connection())
                {
                    // GetResult blocks until the asynchronous store ends and rethrows its
                    // exception unwrapped, so the catch below sees the real error.
                    new DocumentStorer(Options, lfConn).Store(new DocumentDataRetriever(stored)).GetAwaiter().GetResult();
                }
                eventAggregator.GetEvent<DocumentStoredEvent>().Publish(document);
            }
            catch (Exception ex)
            {
                // This catch does not rethrow, so callers learn of the failure only through the
                // published event.
                ex.HandleStorageException();
                eventAggregator.GetEvent<StoreDocumentErrorEvent>().Publish(new StoreDocumentErrorArgs(document, ex));
            }
        }
    }
}
