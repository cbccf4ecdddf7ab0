/*
 * Sets up the client's services in one Unity container for a processing test and records what the
 * processing publishes. The constructor registers the services, starts the processing module and
 * only then loads a workspace holding the given configuration items. Tests then drive a run with
 * StartScanning, ScanPages and StopScanning, block in WaitForCompletion, and read the Created,
 * Updated, Log and Completed fields that the event handlers fill. Each client works under its own
 * temporary Root folder, while the session variables folder is one static path shared by every
 * client.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio.QuickFields.Configuration;
using IApplicationLicense = Obnevio.QuickFields.Connection.IApplicationLicense;
using Obnevio.QuickFields.DocumentModule.Services;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.Services;
using Unity;
using Unity.Lifetime;
using Xunit;

namespace Obnevio.QuickFields.Tests.Processing
{
    /// <summary>
    /// Does the program's part for the processing tests: registers the client's services as the
    /// bootstrapper does, starts the processing module, opens a workspace with the given processing
    /// configurations, and plays the scanner (scan events with pages named Page_N for the runtime's
    /// test engine). Tests start behind the licence check (a licence the test hands in).
    /// </summary>
    internal sealed class ProcessingClient
    {
        /// <summary>
        /// A fresh folder for each client, so one test's batches and settings never meet another's.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "qf-processing-tests", Guid.NewGuid().ToString("N"));
        public readonly UnityContainer Container = new UnityContainer();
        public readonly EventAggregator Events = new EventAggregator();
        public readonly List<Document> Created = new List<Document>();
        public readonly List<Document> Updated = new List<Document>();
        public readonly List<LogMessage> Log = new List<LogMessage>();
        public ProcessingCompletedEventArgs Completed;
        /// <summary>
        /// Set by the ProcessingCompletedEvent handler and reset by WaitForCompletion, so each wait
        /// needs its own completion event.
        /// </summary>
        private readonly ManualResetEventSlim completed = new ManualResetEventSlim();

        static ProcessingClient()
        {
            // Static, so every client in the run reads and writes session variables in this one
            // folder, outside any client's Root; a session's saved count is found there by its
            // context ID.
            SessionConfiguration.SessionVariablesDirectory = Path.Combine(Path.GetTempPath(), "qf-processing-tests", "Variables");
        }

        /// <summary>
        /// Serves exactly the passed configurations and registers storage and post-processing
        /// services that throw when called, so a test built this way fails as soon as processing
        /// calls either of them.
        /// </summary>
        public ProcessingClient(params ConfigurationData[] processing)
            : this(new Configurations(processing), processing.Select(p => p.Configuration), c =>
            {
                c.RegisterInstance<IStorageService>(new NoStorage());
                c.RegisterInstance<IDocumentProcessingService>(new NoPostProcessing());
            })
        {
        }

        /// <summary>
        /// Opens the items of the given configuration service; register adds the storage and post-processing
        /// services (the processing module registers its queue when none is).
        /// </summary>
        public ProcessingClient(IConfigurationService configurations, IEnumerable<ConfigurationItem> items, Action<UnityContainer> register)
        {
            // Created first, because the batch manager and the options service are both pointed at
            // it.
            Directory.CreateDirectory(Root);
            Batches = new BatchManager(Events) { RootDirectory = Root };
            Container.RegisterInstance<IEventAggregator>(Events);
            Container.RegisterInstance<IBatchService>(Batches);
            Container.RegisterInstance<IConfigurationService>(configurations);
            Container.RegisterInstance<ILicenseService>(new LicenseBehindCheck());
            // The caller's registrations come after the core services and before the module
            // initializes, so what it registers is already in the container when the module checks
            // for a queue.
            register(Container);
            // ContainerControlledLifetimeManager keeps one instance per container, so the service
            // the module resolves is the same one the workspace is set on at the end.
            Container.RegisterType<IApplicationManagementService, ApplicationManagementService>(new ContainerControlledLifetimeManager());
            Options = new OptionsService(new DirectoryService { SettingsDirectory = Root });
            // The process configuration service and the account service both read these options; a
            // test sets the server address through Options before signing in.
            Container.RegisterInstance<IProcessConfigurationService>(new QuickFieldsServerService(Options));
            Container.RegisterType<IAccountService, AccountService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IFieldValidationService, FieldValidationService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IDocumentValidationService, DocumentValidationService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<ILocalDocumentService, LocalDocumentService>(new ContainerControlledLifetimeManager());
            // Resolving these two now builds their single instances before the module starts,
            // rather than on first use.
            Container.Resolve<IDocumentValidationService>();
            Container.Resolve<ILocalDocumentService>();
            new ProcessingModule.ProcessingModule(Container).Initialize();

            // Passing true keeps a strong reference to each lambda; the lists are locked because
            // the handlers run on whichever thread publishes the event.
            Events.GetEvent<DocumentCreatedEvent>().Subscribe(a => { lock (Created) Created.Add(a.Document); }, true);
            Events.GetEvent<DocumentUpdatedEvent>().Subscribe(a => { lock (Updated) Updated.Add(a.Document); }, true);
            Events.GetEvent<LogMessageEvent>().Subscribe(a => { lock (Log) Log.Add(a.Message); }, true);
            // Completed is assigned before the signal is set, so a test returning from
            // WaitForCompletion sees the arguments of that completion.
            Events.GetEvent<ProcessingCompletedEvent>().Subscribe(a => { Completed = a; completed.Set(); }, true);

            var workspace = new WorkspaceConfiguration();
            workspace.SetProcessConfigurationItems(items);
            Container.Resolve<IApplicationManagementService>().SetCurrentApplicationConfiguration(workspace, false);
        }

        public BatchManager Batches { get; private set; }

        /// <summary>The options the account service reads the server address from.</summary>
        public OptionsService Options { get; private set; }

        public IProcessingService Processing => Container.Resolve<IProcessingService>();

        /// <summary>
        /// Builds a document class whose identification and page processes each hold one process
        /// named Test. Customer starts at "1001", while Total is a required number with no value,
        /// which gives the one validation error the tests expect. Revision processes stay null
        /// unless passed.
        /// </summary>
        public static DocumentClassConfiguration Class(string name, string revisionProcesses = null)
        {
            // Each call gets a new GUID as its ID, so two classes with the same name are still two
            // configuration items.
            var config = new DocumentClassConfiguration(new ConfigurationItem(name, null, Guid.NewGuid().ToString(), ConfigurationType.DocumentClass, null, DateTime.UtcNow))
            {
                IdentificationProcesses = "<Processes><Process Name=\"Test\">x</Process></Processes>",
                PageProcesses = "<Processes><Process Name=\"Test\">x</Process></Processes>",
                RevisionProcesses = revisionProcesses
            };
            config.DocumentProperties.DocumentName = name + " document";
            config.DocumentProperties.FolderPath = @"\Scans\" + name;
            config.DocumentProperties.Fields.Add(new FieldDesign { Field = new Field("Customer", "1001") });
            config.DocumentProperties.Fields.Add(new FieldDesign { Field = new Field("Total", null), Type = FieldType.Number, Required = true });
            return config;
        }

        /// <summary>
        /// A page as the scan engine delivers it, with an image file in the batch's output folder.
        /// </summary>
        public Page NewPage(int number)
        {
            // The image file holds a single byte and is named scanN.tif, while the page ID is
            // Page_N; later output files, such as Page_5.txt, take their names from the ID.
            string image = Path.Combine(Batches.OutputDirectory, "scan" + number + ".tif");
            File.WriteAllBytes(image, new byte[] { 1 });
            return new Page { ID = "Page_" + number, BatchID = Batches.CurrentBatchID, ImageFile = image, PageNumber = number };
        }

        public void StartScanning()
        {
            Processing.Start();
            // The processing service is started before the scanning-started event is published for
            // the current batch.
            Events.GetEvent<ScanningStartedEvent>().Publish(Batches.CurrentBatchID);
        }

        public void ScanPages(params int[] numbers)
        {
            foreach (int number in numbers)
            {
                Events.GetEvent<PageScannedEvent>().Publish(NewPage(number));
            }
        }

        public void StopScanning()
        {
            Events.GetEvent<ScanningStoppedEvent>().Publish(null);
        }

        public void WaitForCompletion()
        {
            // Fails the test if no completion arrives within 60 seconds; the reset makes a second
            // wait, as after reprocessing, wait for a new completion.
            Assert.True(completed.Wait(TimeSpan.FromSeconds(60)), "Processing did not complete.");
            completed.Reset();
        }

        /// <summary>
        /// Documents as "Class:Name:[N of the pages Page_N]", ordered by their first page.
        /// </summary>
        public string[] Describe(IEnumerable<Document> documents)
        {
            // Sorts by the first page's ID as a string, so Page_10 would come before Page_2;
            // Substring(5) strips "Page_", turning Page_12 into 12. A document with no pages
            // throws in First.
            return documents.OrderBy(d => d.Pages.First().ID)
                .Select(d => d.DocumentClass + ":" + d.Name + ":[" + string.Join(",", d.Pages.Select(p => p.ID.Substring(5))) + "]").ToArray();
        }

        public Document LoadStored(Document document)
        {
            // Stored documents are read back with BinaryFormatter from ID.qfd in the documents
            // directory of the document's batch.
            string file = Path.Combine(Batches.GetDocumentsDirectory(document.BatchID), document.ID + ".qfd");
            using (Stream stream = File.OpenRead(file))
            {
                return (Document)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(stream);
            }
        }

        private sealed class Configurations : IConfigurationService
        {
            private readonly ConfigurationData[] data;

            public Configurations(ConfigurationData[] data)
            {
                this.data = data;
            }

            /// <summary>
            /// Items are filtered by type on each call, so a session and a document class passed
            /// together are listed separately.
            /// </summary>
            public Task<IList<ConfigurationItem>> GetConfigurationItemsAsync(ConfigurationType type) =>
                Task.FromResult<IList<ConfigurationItem>>(data.Select(d => d.Configuration).Where(c => c.ConfigurationType == type).ToList());

            /// <summary>
            /// First throws when none of the passed data holds this item; items are matched with
            /// ==.
            /// </summary>
            public Task<ConfigurationData> GetConfigurationDataAsync(ConfigurationItem item) => Task.FromResult(data.First(d => d.Configuration == item));

            public Task<byte[]> GetItemSampleImageThumbanil(ConfigurationItem item) => Task.FromResult<byte[]>(null);

            public Task<bool> IsDocumentClassesModified() => Task.FromResult(false);

            public Task<bool> IsSessionsModified() => Task.FromResult(false);
        }

        /// <summary>
        /// The licence as it is after the program's licence check passed: a demo licence, so the
        /// demo's item limit stays in force.
        /// </summary>
        private sealed class LicenseBehindCheck : ILicenseService, IApplicationLicense
        {
            /// <summary>
            /// Returns itself as the application licence: valid, not expired, with no features, no
            /// connections and no database count; Validate does nothing.
            /// </summary>
            public IApplicationLicense GetApplicationLicense() => this;
            public bool IsDemoLicense => true;
            public bool IsExpired => false;
            public bool IsValid => true;
            public bool IsGracePeriod => false;
            public int GraceDaysLeft => 0;
            public int? Databases => null;
            public IEnumerable<string> Connections => new string[0];
            public bool HasFeature(string feature) => false;
            public void Validate() { }
        }

        private sealed class NoStorage : IStorageService
        {
            public event EventHandler<CredentialsRequestedArgs> CredentialsRequested;
            /// <summary>
            /// Both members throw, so any call to the storage service fails the run;
            /// CredentialsRequested is never raised.
            /// </summary>
            public void Store(Document document) => throw new InvalidOperationException("Local storage expected.");
            public Task StoreAll(IEnumerable<Document> documents) => throw new InvalidOperationException("Local storage expected.");
        }

        private sealed class NoPostProcessing : IDocumentProcessingService
        {
            public void AddToPostProcessingQueue(DocumentClassConfiguration config, Document document) => throw new InvalidOperationException("No post-processes expected.");
            public Document RunPostProcesses(DocumentClassConfiguration config, Document document) => throw new InvalidOperationException("No post-processes expected.");
        }
    }
}
