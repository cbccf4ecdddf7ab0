using System;
using System.IO;
using System.Xml.Linq;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Connection.Models.Rest;
using Xunit;

namespace Obnevio.QuickFields.Tests.Rest
{
    /// <summary>One server stand-in on a free port of 127.0.0.1 for all Rest tests; the legacy cache goes to a temporary folder.</summary>
    public sealed class RestServerFixture : IDisposable
    {
        public QuickFieldsServer.Server Server { get; }
        public string Url => Server.BaseUri.AbsoluteUri;
        public string DataFolder => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Rest", "Data");
        public string CacheFolder { get; } = Path.Combine(Path.GetTempPath(), "qf-rest-" + Guid.NewGuid().ToString("N"));

        public RestServerFixture()
        {
            // Mono puts LocalApplicationData (the legacy converter's cache) under XDG_DATA_HOME.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", CacheFolder);
            Server = new QuickFieldsServer.Server(0);
            Server.Start();

            // The session names its document class file; here by its full path, so no test changes the working folder.
            Directory.CreateDirectory(CacheFolder);
            XElement session = XElement.Load(Path.Combine(DataFolder, "Invoices.qfx"));
            XAttribute classFile = session.Element("QFClassManager").Element("DocumentClass").Attribute("FilePath");
            classFile.Value = Path.Combine(DataFolder, classFile.Value);
            session.Save(InvoicesFile);
        }

        /// <summary>Data/Invoices.qfx (a session with its Invoice.dcx, a process, a sample and a script).</summary>
        public string InvoicesFile => Path.Combine(CacheFolder, "Invoices.qfx");

        public HttpConnector Connect() => new HttpConnector(Server.BaseUri);

        /// <summary>Posts a session in the legacy XML the server keeps, as 016 does.</summary>
        public Session PostSession(HttpConnector connector, string name, bool resolveNameConflicts = false)
            => connector.PostSession("<Session><Name>" + name + "</Name><Description>d</Description></Session>", resolveNameConflicts);

        public void Dispose()
        {
            Server.Dispose();
            try { Directory.Delete(CacheFolder, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("Rest")]
    public class RestCollection : ICollectionFixture<RestServerFixture> { }
}
