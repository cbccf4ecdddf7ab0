using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.LegacyConverter;
using SessionClient;

namespace PublishExample
{
    /// <summary>
    /// The caller's part: start the server stand-in, publish Invoices.qfx with its Invoice.dcx, list the server's
    /// sessions, download the session back into the local cache and print the paths.
    /// Usage: PublishExample.exe [port]   (without a port a free one is used)
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            using (var server = new QuickFieldsServer.Server(args.Length > 0 ? int.Parse(args[0]) : 0))
            {
                server.Start();
                string url = server.BaseUri.AbsoluteUri;
                Console.WriteLine("Server: " + url);

                // The session file names its document class file relative to the working folder.
                Environment.CurrentDirectory = folder;
                Obnevio.QuickFields.LegacyConverter.ComponentModel.Session published;
                var results = new Publisher(url).PublishSessions(Path.Combine(folder, "Invoices.qfx"), true, new HashSet<string> { "Invoice" }, "Published by the example", true, out published);
                foreach (PublishResult result in results)
                    Console.WriteLine("Published {0} '{1}': {2} {3}", result.ObjectType, result.ObjectName, result.Status, result.Message);
                if (published == null || published.Id == 0)
                    return 1;

                Console.WriteLine("Sessions on the server:");
                foreach (var session in new HttpConnector(server.BaseUri).GetSessions())
                    Console.WriteLine("  {0} {1} (version {2})", session.Id, session.Name, session.Version);

                string sessionFile = new Downloader(url).DownloadSession(published.Id);
                Console.WriteLine("Session file: " + sessionFile);
                foreach (XAttribute file in XElement.Load(sessionFile).Descendants().Attributes("FilePath"))
                    Console.WriteLine("{0} file: {1}", file.Parent.Name, file.Value);
            }
            return 0;
        }
    }
}
