/*
 * Downloads sessions and document classes from a server and reads session data and the root item
 * back from it. The constructor only stores the address string. Every method builds a fresh
 * HttpConnector from that address and hands the work to SessionDownloader or to the connector. No
 * connection or other state is kept between calls.
 */
using System;
using System.Collections.Generic;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Connection.Models.Rest;

namespace Obnevio.QuickFields.LegacyConverter
{
    public class Downloader
    {
        private string Uri { get; set; }

        public Downloader(string uri)
        {
            Uri = uri;
        }

        public string DownloadSession(int id, string suggestedFilename = null, IEnumerable<int> publishedDocumentClasses = null)
        {
            // The address is parsed only here, when the connector is built, so an invalid address
            // throws UriFormatException at call time rather than in the constructor.
            return SessionDownloader.CreateSessionFile(new HttpConnector(new System.Uri(Uri), true, true, false), id, suggestedFilename, publishedDocumentClasses);
        }

        public string DownloadSession(string sessionUri, string suggestedFilename = null)
        {
            // Passes null for the published document classes, which the int overload lets its
            // caller supply.
            return SessionDownloader.CreateSessionFile(new HttpConnector(new System.Uri(Uri), true, true, false), sessionUri, suggestedFilename, null);
        }

        public string DownloadDocumentClass(int documentClassId, string suggestedFilename = null, int index = 1)
        {
            // Note the argument order: index is passed before suggestedFilename, the reverse of
            // this method's parameters.
            return SessionDownloader.CreateDocumentClassFile(new HttpConnector(new System.Uri(Uri), true, true, false), documentClassId, index, suggestedFilename);
        }

        public Session GetSession(int sessionId)
        {
            var httpConnector = new HttpConnector(new System.Uri(Uri), true, true, false);
            // Only Id is set on this stub; the rest of the returned Session comes from the
            // connector.
            var session = new Session() { Id = sessionId };
            return httpConnector.GetSession(session);
        }

        public RootItem GetRootItem()
        {
            var httpConnector = new HttpConnector(new System.Uri(Uri), true, true, false);
            return httpConnector.GetRootItem();
        }
    }
}
