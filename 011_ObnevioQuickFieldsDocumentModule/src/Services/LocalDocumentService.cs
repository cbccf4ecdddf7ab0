/*
 * Keeps each document as a binary-serialized .qfd file in its batch's documents directory, next to
 * the annotation, image, text and location files of its pages. The constructor ties the service to
 * the event aggregator. Created and updated documents are written to disk, and stored documents
 * are deleted. A completed save or delete is announced with its own event. Loading runs on a
 * worker thread and walks every directory the batch service gives for a configuration. It reads
 * each file back through a binder that admits only listed types, repairs document-class links, and
 * publishes each document in turn between start and end events.
 */
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.ViewModels;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;
using System.Windows;

namespace Obnevio.QuickFields.DocumentModule.Services
{
    [SuppressMessage("Microsoft.MSInternal", "CA903:InternalNamespaceShouldNotContainPublicTypes", Justification = "Instantiated at runtime")]
    public class LocalDocumentService : ILocalDocumentService
    {
        public LocalDocumentService(IEventAggregator aggregator, IBatchService batchManager, IConfigurationService configService)
        {
            this.eventAggregator = aggregator;
            // A stored document's .qfd file and page files are removed from disk, and the true or
            // false result of the removal is discarded by this subscription.
            this.eventAggregator.GetEvent<DocumentStoredEvent>().Subscribe(d => this.RemoveDocument(d));
            this.eventAggregator.GetEvent<DocumentCreatedEvent>().Subscribe(args => this.AddDocument(args.Document));
            // Only updates flagged NeedsSave reach the disk; other updates cause no write.
            this.eventAggregator.GetEvent<DocumentUpdatedEvent>().Subscribe(d => { if (d.NeedsSave) { this.UpdateDocument(d.Document); } });
            // Fetched once so the load loop can publish each document without looking the event up
            // again for every file.
            this.loadEvent = eventAggregator.GetEvent<DocumentLoadedEvent>();
            this.configService = configService;

            this.batchManager = batchManager;
            this.ClipboardData = new ObservableCollectionEx<object>();
        }

        /// <summary>
        /// Loads documents in the background.
        /// </summary>
        public void LoadDocumentsAsync(string applicationConfigurationID)
        {
            // Start the background thread to load document data.
            Task.Run(() => LoadDocuments(applicationConfigurationID));
        }

        /// <summary>
        /// Creating a document writes it at once; exceptions from the write are not caught here.
        /// </summary>
        public void AddDocument(Document document)
        {
            SaveDocument(document);
        }

        /// <summary>
        /// DocumentRemovedEvent is published only when the document's own .qfd file existed and was
        /// deleted; page files that fail to delete don't change the result.
        /// </summary>
        public bool RemoveDocument(Document document)
        {
            if (DeleteDocument(document))
            {
                eventAggregator.GetEvent<DocumentRemovedEvent>().Publish(document);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Overwrites the document's file. The result is true whenever SaveDocument returns, since
        /// a failed write throws instead of returning false.
        /// </summary>
        public bool UpdateDocument(Document document)
        {
            this.SaveDocument(document);
            return true;
        }

        /// <summary>
        /// Get the number of unprocessed documents in all storage locations for the specified application configuration ID.
        /// </summary>
        public int GetDocumentCount(string applicationConfigurationID)
        {
            // Counts every file in each existing directory, whatever its extension. For example,
            // directories holding 3 and 5 files give 8. If the second can't be listed the count is
            // 3, and a missing directory adds nothing.
            int count = 0;
            try
            {
                // Without documents for the configuration the count stays 0 and no directory is
                // touched.
                if (this.batchManager.HasDocuments(applicationConfigurationID))
                {
                    // Check in all storage locations and return the total count of documents.
                    string[] batchDirectories = this.batchManager.GetDocumentDirectories(applicationConfigurationID);

                    foreach (string directory in batchDirectories)
                    {
                        if (Directory.Exists(directory))
                        {
                            string[] files = new string[0];
                            try
                            {
                                files = Directory.GetFiles(directory);
                                count += files.Length;
                            }
                            catch (Exception)
                            {
                                // Unable to enumerate any files in the directory.
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // A failure in the batch service calls is handled here, leaving the count at 0.
                ex.HandleDocumentManagementException();
            }

            return count;
        }

        #region Properties
        public object ClipboardDataSource { get; set; }
        /// <summary>
        /// Created once in the constructor; the private setter means callers change its contents,
        /// not the instance.
        /// </summary>
        public ObservableCollectionEx<object> ClipboardData { get; private set; }
        #endregion Properties

        /// <summary>
        /// Loads all unprocessed documents for the specified application configuration.
        /// </summary>
        private void LoadDocuments(string applicationConfigurationID)
        {
            try
            {
                // Invoke blocks the worker until the UI thread has published the start event, so
                // it is raised before any document is read.
                Application.Current.Dispatcher.Invoke(() => this.eventAggregator.GetEvent<DocumentsLoadingStartEvent>().Publish(null));

                // Get document classes.
                var documentClasses = this.configService.GetConfigurationItemsAsync(ConfigurationType.DocumentClasses).Result;

                // Used to create a case insensitive HashSet
                var documentClassHashSet = new HashSet<string>(documentClasses.Select(dc => dc.Name.ToUpper()));

                // With no documents for the configuration, only the start and end events and the
                // status reset are published.
                if (this.batchManager.HasDocuments(applicationConfigurationID))
                {
                    // Caches, by upper-cased class name, the configuration item found for a class
                    // whose name is not among the configured names, so each such name is searched
                    // for only once per load.
                    var unusedDocumentClasses = new Dictionary<string, ConfigurationItem>();

                    // Published from the worker thread, unlike the start and end events, which go
                    // through the dispatcher.
                    this.eventAggregator.GetEvent<StatusUpdateEvent>().Publish(new StatusUpdateEventArgs(Resources.Status_LoadingDocuments, true));

                    // Process all batch storage locations for the specified sourceConfigurationID.
                    string[] batchDirectories = this.batchManager.GetDocumentDirectories(applicationConfigurationID);

                    // A directory that is missing or can't be listed is skipped without raising
                    // its batch start or end events.
                    foreach (string directory in batchDirectories)
                    {
                        if (Directory.Exists(directory))
                        {
                            string[] documentFiles = new string[0];
                            try
                            {
                                documentFiles = Directory.GetFiles(directory);
                            }
                            catch (Exception)
                            {
                                // Unable to enumerate any document files for this folder.
                                continue;
                            }

                            // Announces how many files this directory holds, which can exceed the
                            // documents published, since empty files yield no document and
                            // inaccessible ones are skipped.
                            this.eventAggregator.GetEvent<BatchLoadingStartEvent>().Publish(new BatchLoadingStartEventArgs(documentFiles.Length));

                            // Holds the first failure other than UnauthorizedAccessException, so
                            // the batch end event still goes out before that failure is raised.
                            Exception publishedException = null;
                            foreach (string documentFile in documentFiles)
                            {
                                try
                                {
                                    Document document = this.LoadDocument(documentFile);

                                    try
                                    {
                                        // Documents without a class configuration are published
                                        // unchanged.
                                        if (document != null && document.DocumentClassConfiguration != null)
                                        {
                                            string documentClass = document.DocumentClass.ToUpper();
                                            // Worked case: a document of class "Invoice" matches
                                            // no configured name, but its configuration ID matches
                                            // a configured item. It gets that item as its
                                            // configuration, which is cached under "INVOICE".
                                            // Later documents of that class in any letter case
                                            // take it from the cache.
                                            if (!documentClassHashSet.Contains(documentClass))
                                            {
                                                if (!unusedDocumentClasses.ContainsKey(documentClass))
                                                {
                                                    var documentClassItem = documentClasses.FirstOrDefault(dc => dc.ID == document.DocumentClassConfiguration.ID);

                                                    // If no item has the ID, nothing is cached, so the
                                                    // search repeats for the next document of that
                                                    // class, and this document keeps its configuration
                                                    // as loaded.
                                                    if (documentClassItem != null)
                                                    {
                                                        unusedDocumentClasses.Add(documentClass, documentClassItem);
                                                        document.DocumentClassConfiguration = documentClassItem;
                                                    }
                                                }
                                                else
                                                {
                                                    document.DocumentClassConfiguration = unusedDocumentClasses[documentClass];
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failure while fixing the class link doesn't stop the
                                        // document from being published.
                                        ex.HandleDocumentManagementException();
                                    }

                                    // An empty file or a non-Document root yields null and is not
                                    // published.
                                    if (document != null)
                                    {
                                        this.loadEvent.Publish(document);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A file that can't be read for lack of access is skipped, and
                                    // the rest of the directory is still read.
                                    if (ex is UnauthorizedAccessException)
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        // Any other failure stops reading this directory.
                                        publishedException = ex;
                                        break;
                                    }
                                }
                            }

                            this.eventAggregator.GetEvent<BatchLoadingEndEvent>().Publish(null);

                            if (publishedException != null)
                            {
                                // Rethrowing hands the failure to the outer catch, which also ends
                                // the load, so directories after this one are not read.
                                throw publishedException;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.HandleDocumentManagementException();
            }
            finally
            {
                // Runs whether or not loading failed, so listeners get the end event and a cleared
                // status either way.
                Application.Current.Dispatcher.Invoke(() => this.eventAggregator.GetEvent<DocumentsLoadingEndEvent>().Publish(null));
                this.eventAggregator.GetEvent<StatusUpdateEvent>().Publish(new StatusUpdateEventArgs());
            }
        }

        private bool DeleteDocument(Document document)
        {
            // With no BatchID the name is empty, so the page files are still deleted but the
            // result is false, because File.Exists on an empty path is false.
            string filename = this.GetDocumentFilename(document);

            // Delete all of the supporting files associated with the document.
            // (This includes all annotation, image and text files.)
            foreach (Page page in document.Pages)
            {
                // Page results are ignored; only the document file decides the return value.
                this.DeletePage(page);
            }

            // Delete the document.
            return File.Exists(filename) && this.DeleteFile(filename);
        }

        /// <summary>
        /// All four files are tried even after a failure, because DeleteFile runs before the ||
        /// reads the flag. The flag turns true on any failure, so the result is true only if all
        /// four deletes succeed.
        /// </summary>
        private bool DeletePage(Page page)
        {
            bool delete = false;

            delete = !this.DeleteFile(page.AnnotationFile) || delete;
            delete = !this.DeleteFile(page.ImageFile) || delete;
            delete = !this.DeleteFile(page.TextFile) || delete;
            delete = !this.DeleteFile(page.LocationFile) || delete;

            return !delete;
        }

        private bool DeleteFile(string filename)
        {
            // A page that has no such file counts as deleted.
            if (string.IsNullOrEmpty(filename))
            {
                return true;
            }
            try
            {
                // File.Delete does not throw when the file is absent from an existing directory,
                // so a file already gone also returns true.
                File.Delete(filename);
                return true;
            }
            catch (Exception ex)
            {
                // The failure is handled here and reported as false rather than passed to the
                // caller.
                ex.HandleDocumentManagementException();
            }

            return false;
        }

        /// <summary>
        /// Loads the specified Document file.
        /// </summary>
        private Document LoadDocument(string documentFile)
        {
            Document doc = null;
            // FileShare.Read lets other readers open the file meanwhile. A missing or locked file
            // throws to the load loop, where only UnauthorizedAccessException is skipped.
            using (Stream stream = new FileStream(documentFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // Obviously the file could not have been deserialized if the stream has no length.
                if (stream.Length > 0)
                {
                    // A type refused by the binder raises SerializationException. The load loop
                    // treats that like any other failure and stops reading the directory.
                    IFormatter formatter = new BinaryFormatter { Binder = new DocumentFileBinder() };
                    // A file whose root object is not a Document gives null, as an empty file
                    // does.
                    doc = formatter.Deserialize(stream) as Document;
                    stream.Close();
                }
            }
            return doc;
        }

        /// <summary>
        /// Creates a file on disk containing the data for the specified <see cref="Document"/>
        /// </summary>
        private void SaveDocument(Document document)
        {
            // An empty name, from a null document or one without a BatchID, makes the FileStream
            // constructor throw, so nothing is written and no saved event is published.
            string targetFileName = GetDocumentFilename(document);

            IFormatter formatter = new BinaryFormatter();
            // FileMode.Create replaces an existing file of the same name, and FileShare.None keeps
            // other opens out until the write ends.
            using (Stream stream = new FileStream(targetFileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                formatter.Serialize(stream, document);
                stream.Close();
            }

            // Published only after the stream is closed, so subscribers see the finished file.
            eventAggregator.GetEvent<DocumentSavedEvent>().Publish(document);
        }

        private string GetDocumentFilename(Document document)
        {
            // Worked case: a document with ID 42 in batch B is stored as 42.qfd in the directory
            // the batch service gives for B. Invariant culture keeps the name's text the same
            // under any locale.
            if (document != null && !string.IsNullOrEmpty(document.BatchID))
            {
                return Path.Combine(
                       this.batchManager.GetDocumentsDirectory(document.BatchID),
                       string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.qfd", document.ID));
            }
            return string.Empty;
        }

        private readonly IEventAggregator eventAggregator;
        private readonly IBatchService batchManager;
        private readonly IConfigurationService configService;
        private readonly DocumentLoadedEvent loadEvent;

        /// <summary>
        /// Lets a document file bring back only the types that <see cref="SaveDocument"/> writes: the document,
        /// its pages, errors and class, and the collections and plain values its tokens hold. A file holding any
        /// other type fails to load, as a damaged file does.
        /// </summary>
        private sealed class DocumentFileBinder : SerializationBinder
        {
            /// <summary>
            /// Generic types are listed by their open definitions, so a closed generic is checked
            /// through its definition and then through each argument.
            /// </summary>
            private static readonly HashSet<Type> AdmittedTypes = new HashSet<Type>
            {
                typeof(Document), typeof(Page), typeof(DocumentError), typeof(ConfigurationItem), typeof(ConfigurationType), typeof(DocumentReviewState),
                typeof(ObservableCollectionEx<>), typeof(ObservableCollection<>), typeof(List<>), typeof(Dictionary<,>), typeof(KeyValuePair<,>), typeof(HashSet<>),
                typeof(object), typeof(string), typeof(bool), typeof(char), typeof(sbyte), typeof(byte), typeof(short), typeof(ushort), typeof(int), typeof(uint),
                typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal), typeof(DateTime), typeof(TimeSpan),
                // The framework's own parts of those collections: their comparers and the observable collection's monitor.
                typeof(string).Assembly.GetType("System.Collections.Generic.GenericEqualityComparer`1"), typeof(string).Assembly.GetType("System.OrdinalComparer"),
                typeof(ObservableCollection<>).GetNestedType("SimpleMonitor", BindingFlags.NonPublic)
            };

            /// <summary>
            /// Resolves the name as written in the stream; a name that doesn't resolve is refused
            /// the same way as one outside the list.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !IsAdmitted(type))
                {
                    throw new SerializationException("A document file may not hold the type " + typeName + ".");
                }
                return type;
            }

            private static bool IsAdmitted(Type type)
            {
                // Worked case: Dictionary<string, List<int>> passes because Dictionary<,>, string,
                // List<> and int are all listed, while List<Uri> fails because Uri is not.
                return type.IsGenericType
                    ? AdmittedTypes.Contains(type.GetGenericTypeDefinition()) && type.GetGenericArguments().All(IsAdmitted)
                    : AdmittedTypes.Contains(type);
            }
        }
    }
}
