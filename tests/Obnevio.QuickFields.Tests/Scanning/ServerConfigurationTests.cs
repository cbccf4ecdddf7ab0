/*
 * Runs QuickFieldsServerService and ConfigurationService against an in-process
 * QuickFieldsServer.Server started per test. The constructor starts the server and builds the
 * options service, the server service (whose Address follows the ServerAddress option) and a
 * configuration service with a licence that passes. Tests point the option at the server, publish
 * sessions, classes, metadata and samples through an HttpConnector, then read them back through
 * the services or the account page. The last test loads a published class into a ProcessingClient,
 * scans, post-processes and stores into a TestRepository. Dispose stops the server before deleting
 * the temporary folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Obnevio.QuickFields.BriviZo.Services;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Connection.Models.Rest;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.ProcessingModule.Services;
using Obnevio.QuickFields.Services;
using Obnevio.QuickFields.Tests.Processing;
using Obnevio.QuickFields.Tests.Repository;
using Obnevio.RepositoryAccess.Store;
using Unity;
using Unity.Lifetime;
using Xunit;
using Document = Obnevio.QuickFields.Models.Document;

namespace Obnevio.QuickFields.Tests.Scanning
{
    /// <summary>
    /// The server service and the configuration service against the server stand-in:
    /// a published session with two document classes becomes configurations with runtime process XML
    /// and the settings of their metadata; a published class runs through the program to the repository.
    /// </summary>
    public class ServerConfigurationTests : IDisposable
    {
        /// <summary>
        /// Process definitions in the server's XML, reused as identification, page, end and post
        /// processes. The configuration service turns their Type into the runtime ProgID attributes
        /// asserted below.
        /// </summary>
        private const string Deskew = "<Process Name='Straighten' Type='Deskew'><SkewDetection><DetectionType>Text</DetectionType></SkewDetection></Process>";
        private const string Removal = "<Process Name='Drop blanks' Type='Page Removal'><PageRange>1-3</PageRange><PageRemovalCriteria><Criteria>Size</Criteria><SizeCriteria>500</SizeCriteria></PageRemovalCriteria></Process>";
        private readonly QuickFieldsServer.Server server = new QuickFieldsServer.Server(0);
        private readonly string root = Path.Combine(Path.GetTempPath(), "qf-scanning-" + Guid.NewGuid().ToString("N"));
        private readonly OptionsService options;
        private readonly QuickFieldsServerService serverService;
        private readonly ConfigurationService configurationService;

        public ServerConfigurationTests()
        {
            server.Start();
            var directories = new DirectoryService { SettingsDirectory = Path.Combine(root, "Settings"), WorkspacesDirectory = Path.Combine(root, "Workspaces") };
            options = new OptionsService(directories);
            // The server service keeps no address of its own: it reads ServerAddress from the
            // options, as the first test shows.
            serverService = new QuickFieldsServerService(options);
            // LicenseBehindCheck makes the configuration service behave as if the program's
            // licence check had passed.
            configurationService = new ConfigurationService(serverService, new WorkspaceService(directories), new LicenseBehindCheck());
        }

        public void Dispose()
        {
            server.Dispose();
            try { Directory.Delete(root, true); } catch (IOException) { }
        }

        /// <summary>
        /// Builds a DocumentClass element with a fixed DocumentLength of 2 and Count of 0; callers
        /// patch attributes with Replace. EndProcesses' Enabled comes from concatenating a bool, so
        /// an empty end gives Enabled='False' and a non-empty one Enabled='True'.
        /// </summary>
        private static string ClassData(string name, string identifications, string pages, string end, string post) =>
            "<DocumentClass Enabled='True'><Name>" + name + "</Name><Description>" + name + " class</Description><DocumentLength>2</DocumentLength><Count>0</Count>" +
            "<Identifications Enabled='True'>" + identifications + "</Identifications><ImageProcesses Enabled='True'>" + pages + "</ImageProcesses>" +
            "<EndProcesses Enabled='" + (end.Length > 0) + "'>" + end + "</EndProcesses><PostProcesses Enabled='True' RunOnStore='False'>" + post + "</PostProcesses></DocumentClass>";

        [Fact]
        public void TheServerAddressIsTestedAndKeptInTheOptions()
        {
            // With no address configured, the address is empty and listing sessions yields nothing
            // rather than failing.
            Assert.Equal(string.Empty, serverService.Address);
            Assert.Empty(configurationService.GetConfigurationItemsAsync(ConfigurationType.Session).Result);
            // TestConnection only accepts the server's base address; a path below it does not
            // count as a server.
            Assert.False(serverService.TestConnection(server.BaseUri.AbsoluteUri + "/sessions/0").Result);
            Assert.True(serverService.TestConnection(server.BaseUri.AbsoluteUri).Result);

            options.SetOption("QuickFieldsServer", "ServerAddress", server.BaseUri.AbsoluteUri);
            Assert.Equal(server.BaseUri.AbsoluteUri, serverService.Address);
        }

        [Fact]
        public void TheAccountPageAppliesATestedServerAddress()
        {
            var events = new Microsoft.Practices.Prism.PubSubEvents.EventAggregator();
            string announced = null;
            // The second argument keeps the handler strongly referenced, so the announcement is
            // still captured after this scope.
            events.GetEvent<Obnevio.QuickFields.Events.QuickFieldsServerChangedEvent>().Subscribe(a => announced = a, true);
            var account = new Obnevio.QuickFields.Scanning.ViewModels.StartPageAccountViewModel(new AccountService(serverService), serverService, events, options);

            // An address that is no server is not taken over.
            account.QuickFieldsServer = server.BaseUri.AbsoluteUri + "/sessions/0/";
            account.ApplyQuickFieldsServerCommand.Execute(null);
            // The empty continuation waits for the test even if its task faulted, without
            // rethrowing the fault here.
            account.TestConnectionTask.Task.ContinueWith(t => { }).Wait();
            Assert.Equal(Obnevio.QuickFields.Scanning.Resources.ConnectionFailed, account.TestConnectionResult);
            // A failed test leaves the current server address unchanged: still empty.
            Assert.Equal(string.Empty, account.CurrentQuickFieldsServer);

            // The server's API address (a trailing slash dropped) is kept in the options and announced.
            account.QuickFieldsServer = server.BaseUri.AbsoluteUri + "/";
            account.ApplyQuickFieldsServerCommand.Execute(null);
            // The announcement arrives asynchronously after the connection test, so it is polled
            // for up to 10 seconds.
            Assert.True(SpinWait.SpinUntil(() => announced != null, 10000));
            Assert.Equal(Obnevio.QuickFields.Scanning.Resources.ConnectionSuccess, account.TestConnectionResult);
            Assert.Equal(server.BaseUri.AbsoluteUri, options.GetOption<string>("QuickFieldsServer", "ServerAddress"));
            Assert.Equal(server.BaseUri.AbsoluteUri, account.CurrentQuickFieldsServer);
            Assert.Equal(server.BaseUri.AbsoluteUri, announced);
        }

        // The account page signs in against the server: as the server's user with the right password,
        // as nobody with a wrong one, and with the Windows account for Windows sign-in.
        [Fact]
        public void TheAccountPageSignsInAsTheServersUser()
        {
            // Registers a server account with a password for the password sign-in below.
            server.AddUser("anna", "secret");
            options.SetOption("QuickFieldsServer", "ServerAddress", server.BaseUri.AbsoluteUri);
            var account = new Obnevio.QuickFields.Scanning.ViewModels.StartPageAccountViewModel(new AccountService(serverService), serverService, new Microsoft.Practices.Prism.PubSubEvents.EventAggregator(), options)
            {
                IsWindowsAuthentication = false,
                UserName = "anna",
                Password = Util.ConvertStringToSecureString("secret")
            };
            account.LoginCommand.Execute(null);
            // ChangeUserTask completes with whether the sign-in succeeded.
            Assert.True(account.ChangeUserTask.Task.Result);
            Assert.Equal("anna", account.CurrentUserName);

            account.Password = Util.ConvertStringToSecureString("wrong");
            account.LoginCommand.Execute(null);
            // A wrong password yields false and leaves the page signed out.
            Assert.False(account.ChangeUserTask.Task.Result);
            Assert.False(account.IsLoggedIn);

            // The current Windows user is added without a password; Windows sign-in then succeeds
            // under Environment.UserName.
            server.AddUser(Environment.UserName, null);
            account.IsWindowsAuthentication = true;
            account.LoginCommand.Execute(null);
            Assert.True(account.ChangeUserTask.Task.Result);
            Assert.Equal(Environment.UserName, account.CurrentUserName);
        }

        [Fact]
        public void ASessionWithTwoDocumentClassesBecomesConfigurationsWithProcessXml()
        {
            options.SetOption("QuickFieldsServer", "ServerAddress", server.BaseUri.AbsoluteUri);
            HttpConnector connector = serverService.CreateConnector();
            Session session = connector.PostSession("<Session><Name>Mail</Name><Description>Front desk</Description><PreProcesses Enabled='True'>" + Deskew + "</PreProcesses></Session>", false);
            // Invoice: Deskew identifies it, Removal is its page and end process but its end
            // processes are switched off, and Deskew is its post-process. The class is also marked
            // to use the first token, and its Count is raised to 1.
            DocumentClass invoice = connector.PostDocumentClass(session, ClassData("Invoice", Deskew, Removal, Removal, Deskew).Replace("EndProcesses Enabled='True'", "EndProcesses Enabled='False'")
                .Replace("<DocumentClass Enabled='True'>", "<DocumentClass Enabled='True' UserFirstToken='True'>").Replace("<Count>0", "<Count>1"), false);
            // Letter: no identification and no post-process; its end processes stay enabled.
            DocumentClass letter = connector.PostDocumentClass(session, ClassData("Letter", string.Empty, Deskew, Removal, string.Empty), false);
            // The session gets an immediate storage method. Invoice gets a version comment and one
            // required reviewer, which is what later makes RequiresReview true.
            PostMetadata(metadata => connector.PostSessionMetadata(session, metadata), "<StorageMethod Type='Immediate' />");
            PostMetadata(metadata => connector.PostDocumentClassMetadata(invoice, metadata), "<SendingDocumentOptions><VersionComment>Scanned</VersionComment></SendingDocumentOptions>",
                "<ReviewerOptions RequireAll='true'><Reviewers><Reviewer Id='4'><Name>anna</Name></Reviewer></Reviewers></ReviewerOptions>");
            // Only Invoice gets a sample, with data and a thumbnail, so only its thumbnail lookup
            // returns bytes and Letter's returns null.
            Sample sample = connector.PostDocumentClassSampleWithoutData(invoice, new Sample { Name = "page", ItemType = "Sample Image", PageNumber = 1, Extension = ".png" });
            connector.PostDocumentClassSampleData(sample, new byte[] { 1, 2, 3 });
            connector.PutDocumentClassSampleThumbnailData(sample, new byte[] { 7 });

            ConfigurationItem sessionItem = configurationService.GetConfigurationItemsAsync(ConfigurationType.Session).Result.Single();
            // The session's configuration ID is "Session_" followed by the server's session ID.
            Assert.Equal(new[] { "Mail", "Front desk", "Session_" + session.Id }, new[] { sessionItem.Name, sessionItem.Description, sessionItem.ID });
            var classItems = configurationService.GetConfigurationItemsAsync(ConfigurationType.DocumentClass).Result;
            Assert.Equal(new[] { "Invoice", "Letter" }, classItems.Select(i => i.Name).OrderBy(n => n));
            Assert.Equal(new byte[] { 7 }, configurationService.GetItemSampleImageThumbanil(classItems.First(i => i.Name == "Invoice")).Result);
            Assert.Null(configurationService.GetItemSampleImageThumbanil(classItems.First(i => i.Name == "Letter")).Result);

            var configuration = (SessionConfiguration)configurationService.GetConfigurationDataAsync(sessionItem).Result;
            // The session's pre-processes come back as runtime XML whose single Process carries
            // the Deskew ProgID.
            Assert.Equal("BPDeskew10.BPProcessEx.1", (string)XElement.Parse(configuration.PreProcesses).Descendants("Process").Single().Attribute("ProgID"));
            Assert.Equal(new[] { "Invoice", "Letter" }, configuration.DocumentClasses.Select(d => d.Name));
            Assert.Equal(StorageMethod.StorageType.Immediate, configuration.StorageMethod.Type);

            DocumentClassConfiguration invoiceConfig = configuration.DocumentClasses[0];
            Assert.Equal(2, invoiceConfig.DocumentPageLength);
            Assert.Contains("BPDeskew10.BPProcessEx.1", invoiceConfig.IdentificationProcesses);
            Assert.Contains("BPPageRemoval10.BPProcessEx.1", invoiceConfig.PageProcesses);
            Assert.True(invoiceConfig.DocumentClassCharacteristics.HasPageRemoval);
            // Its last-page processes are switched off.
            Assert.False(invoiceConfig.HasEndPageIdentification);
            // Only one Process carries a ProgID, so the disabled end processes were not appended
            // to the page processes.
            Assert.Equal(1, XElement.Parse(invoiceConfig.PageProcesses).Descendants("Process").Count(p => p.Attribute("ProgID") != null));
            // UserFirstToken maps to UseFirstTokenForFields, Count 1 to UsesCount, and the
            // reviewer metadata to RequiresReview.
            Assert.True(invoiceConfig.UseFirstTokenForFields && invoiceConfig.UsesCount && invoiceConfig.RequiresReview);
            Assert.Equal("anna", invoiceConfig.ReviewOptions.Reviewers.Single(r => r.IsRequired).UserName);
            Assert.Equal("Scanned", invoiceConfig.SendingDocumentOptions.VersionComment);
            Assert.True(invoiceConfig.HasPostProcesses);
            Assert.Contains("BPDeskew10.BPProcessEx.1", invoiceConfig.DocumentProcessses);

            // The last-page processes run after the page processes; a class without post-processes has none.
            DocumentClassConfiguration letterConfig = configuration.DocumentClasses[1];
            // An empty identification list gives null, not an empty process document.
            Assert.Null(letterConfig.IdentificationProcesses);
            Assert.True(letterConfig.HasEndPageIdentification);
            // With end processes enabled, the Removal end process is appended after the Deskew
            // page process.
            Assert.Equal(new[] { "BPDeskew10.BPProcessEx.1", "BPPageRemoval10.BPProcessEx.1" },
                XElement.Parse(letterConfig.PageProcesses).Descendants("Process").Select(p => (string)p.Attribute("ProgID")).Where(p => p != null));
            Assert.False(letterConfig.HasPostProcesses || letterConfig.UsesCount || letterConfig.RequiresReview);
            Assert.Null(letterConfig.DocumentProcessses);

            // A document class opened alone is read the same way.
            var alone = (DocumentClassConfiguration)configurationService.GetConfigurationDataAsync(classItems.First(i => i.Name == "Letter")).Result;
            Assert.Equal(letterConfig.PageProcesses, alone.PageProcesses);
        }

        [Fact]
        public void ChangesOnTheServerAreSeenByPolling()
        {
            options.SetOption("QuickFieldsServer", "ServerAddress", server.BaseUri.AbsoluteUri);
            // Nothing listed yet: nothing to refresh.
            Assert.False(configurationService.IsSessionsModified().Result);
            configurationService.GetConfigurationItemsAsync(ConfigurationType.Session).Wait();
            configurationService.GetConfigurationItemsAsync(ConfigurationType.DocumentClass).Wait();
            Assert.False(configurationService.IsSessionsModified().Result);
            Assert.False(configurationService.IsDocumentClassesModified().Result);

            // The pause puts the new session's publication in time after the listings taken above,
            // before polling again.
            Thread.Sleep(1100);
            serverService.CreateConnector().PostSession("<Session><Name>New</Name></Session>", false);
            // Only a session was posted, so sessions report a change while document classes do
            // not.
            Assert.True(configurationService.IsSessionsModified().Result);
            Assert.False(configurationService.IsDocumentClassesModified().Result);
            Assert.Equal("New", serverService.GetSessionsAsync().Result.Single().Name);
        }

        // From the server: a class published with document properties, a connection profile (a repository user
        // without a password), a lookup field process and a post-process is loaded by the program; its documents are
        // named and filed as the properties say, run the lookup, run the post-process once (on the queue) and store.
        [Fact]
        public void APublishedClassYieldsDocumentsStoredInItsRepository()
        {
            // The repository holds a user with an empty password, the fields Customer and
            // CustomerName, and a Customers template.
            var repo = new TestRepository();
            repo.Store.Data.Users.Add(new UserRecord { Name = "scanner", Password = string.Empty });
            repo.Store.Data.Fields.AddRange(new[] { "Customer", "CustomerName" }.Select(f => new FieldRecord { Id = repo.Store.NextId(), Name = f, Type = QuickFields.Connection.FieldType.String }));
            repo.Store.Data.Templates.Add(new TemplateRecord { Id = repo.Store.NextId(), Name = "Customers", Fields = { "Customer", "CustomerName", "City" } });
            repo.Store.Commit();
            options.SetOption("QuickFieldsServer", "ServerAddress", server.BaseUri.AbsoluteUri);
            HttpConnector connector = serverService.CreateConnector();
            // Deskew serves as identification, page and post process with no end processes. The
            // revision processes are appended inside the class element to give the lookup.
            DocumentClass invoice = connector.PostDocumentClass(ClassData("TestInvoice", Deskew, Deskew, string.Empty, Deskew)
                .Replace("</DocumentClass>", XElement.Parse(FieldProcessingTests.RevisionProcesses()) + "</DocumentClass>"), false);
            // The document properties name and file the documents and set the template, the
            // required field, the Customer value and a tag. The connection profile points at the
            // test repository with the user who has no password.
            PostMetadata(metadata => connector.PostDocumentClassMetadata(invoice, metadata),
                "<DocumentProperties><DocumentName>Customer invoice</DocumentName><FolderPath>\\Invoices\\Scanned</FolderPath><Volume Id='1'>DEFAULT</Volume>" +
                "<FieldProperties><Template>Customers<TemplateRequiredFields><Field>Customer</Field></TemplateRequiredFields></Template><Fields Count='1' DefaultField=''>" +
                "<Field Name='Customer' Type='String' IsMultiValued='false' Rank='1' IsIndependent='false'><Values><Value>1001</Value></Values></Field></Fields></FieldProperties>" +
                "<Tags><Tag Name='Approved' Id='3'><Comment>scanned</Comment></Tag></Tags></DocumentProperties>",
                "<ConnectionProfile xmlns='http:\\obnevio\\quickfields\\connection'><Server>" + TestRepository.Server + "</Server><Repository>" + repo.Name + "</Repository><User>scanner</User></ConnectionProfile>");
            // The configure callback runs inside the client's container setup; it wraps a real
            // DocumentProcessingService built from that container's aggregator and batch service
            // and keeps the wrapper in queue for the assertions.
            HandOver queue = null;
            var client = new ProcessingClient(configurationService, configurationService.GetConfigurationItemsAsync(ConfigurationType.DocumentClass).Result, c =>
            {
                c.RegisterType<IBriviZoManager, BriviZoManager>(new ContainerControlledLifetimeManager());
                c.RegisterType<IStorageService, StorageService>(new ContainerControlledLifetimeManager());
                c.RegisterInstance<IDocumentProcessingService>(queue = new HandOver(new DocumentProcessingService(c.Resolve<Microsoft.Practices.Prism.PubSubEvents.IEventAggregator>(), c.Resolve<IBatchService>())));
            });

            // The loaded class lists its template's required field in lower case.
            var loaded = (DocumentClassConfiguration)client.Container.Resolve<IApplicationManagementService>().GetCurrentProcessingConfiguration().Single();
            Assert.Equal(new[] { "customer" }, loaded.DocumentProperties.Template.RequiredFields);
            Assert.Equal("scanned", loaded.DocumentProperties.Tags.Single(t => t.Name == "Approved").Comment);
            client.StartScanning();
            client.ScanPages(1, 2);
            client.StopScanning();
            // The document reaches Created only after the queue has post-processed it on its own
            // thread, so this polls for up to 60 seconds.
            Assert.True(SpinWait.SpinUntil(() => client.Created.Count == 1, 60000), "The post-processed document was not handed on.");

            // The post-processes (the runtime sets "Page Count" when they run) had not run when the document was
            // queued, and ran there.
            Assert.False(queue.Documents.Single().Pages.Any(p => p.Tokens.ContainsKey("Page Count")));
            Document document = client.Created.Single();
            Assert.All(document.Pages, p => Assert.True(p.Tokens.ContainsKey("Page Count")));
            // Name, path, template and volume come from the class's document properties;
            // CustomerName was filled by the lookup from the Customer value.
            Assert.Equal(new[] { "Customer invoice", @"\Invoices\Scanned", "Customers", "DEFAULT", "Acme" },
                new[] { document.Name, document.Path, document.Template, document.Volume, document.GetFieldValue("CustomerName") });

            // Storing goes through the connection profile's repository, where the field is read
            // back at folder path plus document name.
            client.Container.Resolve<IStorageService>().StoreAll(client.Created).Wait();
            Assert.Equal("Acme", repo.Value(@"\Invoices\Scanned\Customer invoice", "CustomerName"));
        }

        /// <summary>Posts metadata made by 003 from the current layout's XML.</summary>
        private static void PostMetadata(Action<Metadata> post, params string[] xml)
        {
            // Parses each XML string; a StorageMethod element becomes session metadata and any
            // other element document-class metadata. Each result is posted through the given
            // callback with its value as a dictionary, so one call can post several metadata items
            // to the same target.
            foreach (XElement element in xml.Select(XElement.Parse))
            {
                var data = element.Name == "StorageMethod" ? SessionMetadataManager.CreateMetadata(element) : DocumentClassMetadataManager.CreateMetadata(element);
                post(new Metadata { Name = data.Name, Value = (Dictionary<string, object>)data.Value });
            }
        }

        /// <summary>The processing module's post-processing queue, noting the documents handed to it.</summary>
        private sealed class HandOver : IDocumentProcessingService
        {
            /// <summary>
            /// Records each document passed to AddToPostProcessingQueue and then forwards it to the
            /// wrapped service. RunPostProcesses is forwarded without being recorded.
            /// </summary>
            private readonly IDocumentProcessingService queue;
            public readonly List<Document> Documents = new List<Document>();

            public HandOver(IDocumentProcessingService queue)
            {
                this.queue = queue;
            }

            public void AddToPostProcessingQueue(DocumentClassConfiguration config, Document document)
            {
                Documents.Add(document);
                queue.AddToPostProcessingQueue(config, document);
            }

            public Document RunPostProcesses(DocumentClassConfiguration config, Document document) => queue.RunPostProcesses(config, document);
        }

        /// <summary>The licence as it is after the program's licence check passed.</summary>
        internal sealed class LicenseBehindCheck : ILicenseService, IApplicationLicense
        {
            /// <summary>
            /// Reports a valid, unexpired demo licence with no grace period, no features and no
            /// connections, and Validate does nothing, so every licence check passes. The class is
            /// internal so ProgramStartTests can use it too.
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
    }
}
