using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.DocumentModule.Services;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.Services;
using Xunit;

namespace Obnevio.QuickFields.Tests.Documents
{
    /// <summary>
    /// Does the program's part for the document module's tests: the UI thread (a synchronization
    /// context that runs what is posted to it at once, in order), the client's services as the
    /// bootstrapper and 011's module register them, an open workspace with the document class
    /// "Invoices", and documents captured into its batch.
    /// </summary>
    internal sealed class DocumentsClient : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "qf-documents-tests", Guid.NewGuid().ToString("N"));
        public readonly EventAggregator Events;
        public readonly BatchManager Batches;
        public readonly Configurations Configuration;
        public readonly ApplicationManagementService Application;
        public readonly DocumentSelectionService Selection;
        public readonly DocumentValidationService Validation;
        public readonly LocalDocumentService Store;
        public readonly MessageLogService MessageLog;
        public readonly DocumentClassConfiguration Invoices;
        public readonly List<DocumentUpdatedEventArgs> Updates = new List<DocumentUpdatedEventArgs>();
        private readonly SynchronizationContext previous = SynchronizationContext.Current;

        public DocumentsClient()
        {
            SynchronizationContext.SetSynchronizationContext(new UiThread());
            Events = new EventAggregator();
            Directory.CreateDirectory(Root);
            Batches = new BatchManager(Events) { RootDirectory = Root };
            Invoices = new DocumentClassConfiguration(new ConfigurationItem("Invoices", null, "invoices", ConfigurationType.DocumentClass, null, DateTime.UtcNow));
            Invoices.DocumentProperties.Fields.Add(new FieldDesign { Field = new Field("Invoice Number", null), Required = true, Type = FieldType.String });
            Configuration = new Configurations(Invoices);
            Application = new ApplicationManagementService(Events, Configuration);
            Selection = new DocumentSelectionService();
            Validation = new DocumentValidationService(Events, Configuration, new FieldValidationService(), Application);
            Store = new LocalDocumentService(Events, Batches, Configuration);
            MessageLog = new MessageLogService(Events);
            Events.GetEvent<DocumentUpdatedEvent>().Subscribe(e => Updates.Add(e), true);

            Workspace = new WorkspaceConfiguration(new ConfigurationItem("Workspace", null, "ws-" + Guid.NewGuid().ToString("N"), ConfigurationType.Workspace, null, DateTime.UtcNow));
            Workspace.SetProcessConfigurationItems(new[] { Invoices.Configuration });
            Application.SetCurrentApplicationConfiguration(Workspace, false);
        }

        public WorkspaceConfiguration Workspace { get; private set; }

        /// <summary>
        /// A document of the Invoices class as processing hands it over, with one page per text and
        /// the given processing messages; it is added to the local store.
        /// </summary>
        public Document Capture(string name, IEnumerable<DocumentError> errors, params string[] pageTexts)
        {
            var document = Document.CreateDocument(Batches.CurrentBatchID, Batches.GenerateBatchItemID());
            document.Name = name;
            document.Path = @"\Invoices";
            document.DocumentClassConfiguration = Invoices.Configuration;
            for (int i = 0; i < pageTexts.Length; i++)
            {
                string image = Path.Combine(Batches.OutputDirectory, document.ID + "_" + i + ".tif");
                File.WriteAllBytes(image, new byte[] { 1 });
                File.WriteAllText(Path.ChangeExtension(image, ".txt"), pageTexts[i]);
                document.Pages.Add(new Page { ID = Batches.GenerateBatchItemID(), BatchID = document.BatchID, ImageFile = image, TextFile = Path.ChangeExtension(image, ".txt"), PageNumber = i + 1 });
            }
            if (errors != null)
            {
                document.Errors.AddRange(errors);
            }
            Events.GetEvent<DocumentCreatedEvent>().Publish(new DocumentCreatedEventArgs(document, false));
            return document;
        }

        public string StoredFile(Document document) => Path.Combine(Batches.GetDocumentsDirectory(document.BatchID), document.ID + ".qfd");

        /// <summary>
        /// The document as the local store holds it.
        /// </summary>
        public Document LoadStored(Document document)
        {
            using (Stream stream = File.OpenRead(StoredFile(document)))
            {
                return (Document)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(stream);
            }
        }

        /// <summary>
        /// The document in the file as the local store loads it at the program's start (that start itself needs WPF).
        /// </summary>
        public Document LoadAtStart(string file)
        {
            return (Document)typeof(LocalDocumentService).GetMethod("LoadDocument", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Store, new object[] { file });
        }

        public static void WaitFor(Func<bool> condition, string what)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(20);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < end, "Timed out waiting for " + what + ".");
                Thread.Sleep(20);
            }
        }

        public void Dispose()
        {
            SynchronizationContext.SetSynchronizationContext(previous);
        }

        /// <summary>
        /// The UI thread of the tests: what is posted to it runs at once on the posting thread.
        /// </summary>
        private sealed class UiThread : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => d(state);

            public override SynchronizationContext CreateCopy() => this;
        }

        /// <summary>
        /// The configurations of the Quick Fields server (here: the given document classes).
        /// </summary>
        internal sealed class Configurations : IConfigurationService
        {
            private readonly List<ConfigurationData> data;

            public Configurations(params ConfigurationData[] data)
            {
                this.data = data.ToList();
            }

            public Task<IList<ConfigurationItem>> GetConfigurationItemsAsync(ConfigurationType type) =>
                Task.FromResult<IList<ConfigurationItem>>(data.Select(d => d.Configuration).Where(c => c.ConfigurationType == type).ToList());

            public Task<ConfigurationData> GetConfigurationDataAsync(ConfigurationItem item) => Task.FromResult(data.FirstOrDefault(d => d.Configuration.Name == item.Name));

            public Task<byte[]> GetItemSampleImageThumbanil(ConfigurationItem item) => Task.FromResult<byte[]>(null);

            public Task<bool> IsDocumentClassesModified() => Task.FromResult(false);

            public Task<bool> IsSessionsModified() => Task.FromResult(false);
        }
    }
}
