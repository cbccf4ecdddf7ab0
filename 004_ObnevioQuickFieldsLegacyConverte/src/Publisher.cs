/*
 * Publishes local session files to a server and reads and edits server sessions and document
 * classes. Two in-memory lists hold the server's sessions and document classes, and only
 * RetrieveServerObjects fills them. The conflict checks, UnlinkSessionDocumentClass, GetSession,
 * GetDocumentClass and GetSessionDocumentClasses look up ids or names in those lists, so they find
 * nothing until RetrieveServerObjects has run and see stale data until it runs again. Most server
 * calls build a fresh HttpConnector and first call GetRootItem as a reachability check, throwing
 * ConnectionFailedException when it returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.QuickFields.Connection.Exceptions;
using Obnevio.QuickFields.Connection.Models.Rest;
using Obnevio.QuickFields.Connection;
using SessionClient;
using Version = Obnevio.QuickFields.Connection.Models.Rest.Version;

namespace Obnevio.QuickFields.LegacyConverter
{
    public class Publisher
    {
        private string Uri { get; set; }
        /// <summary>
        /// Cache of server sessions. It starts empty and is replaced wholesale by
        /// RetrieveServerObjects.
        /// </summary>
        private List<Session> serverSessions;
        private List<DocumentClass> serverDocumentClasses;

        public Publisher(string uri)
        {
            Uri = uri;
            this.serverSessions = new List<Session>();
            this.serverDocumentClasses = new List<DocumentClass>();
        }

        public IList<PublishResult> PublishSessions(string path, bool resolveNameConflicts)
        {
            var publishResult = new List<PublishResult>();
            var httpConnector = new HttpConnector(new System.Uri(Uri), true, true, false);
            // The utility fills publishResult in place and is given the ".qfx" extension to use on
            // files under path; the caller receives the same list.
            SessionSaverUtility.ProcessSessionFiles(httpConnector, publishResult, path, ".qfx", resolveNameConflicts);
            return publishResult;
        }

        public IEnumerable<PublishResult> PublishSessions(string path, bool isPublishSession, HashSet<string> selectedDocumentClasses, string comment, bool resolveNameConflicts, out ComponentModel.Session publishedSession)
        {
            // Returns the utility's result unchanged. publishedSession is whatever the utility
            // assigns to its out parameter.
            return SessionSaverUtility.PublishSession(new HttpConnector(new System.Uri(Uri), true, true, false), path, isPublishSession, selectedDocumentClasses, comment, resolveNameConflicts, out publishedSession);
        }

        /// <summary>
        /// Returns null when the link was deleted, and a NotFound PublishResult when either id is
        /// absent from the cached lists. Names are used only in that result's message.
        /// </summary>
        public PublishResult UnlinkSessionDocumentClass(int sessionId, int documentClassId, string sessionName, string documentClassName)
        {
            Session session;
            try
            {
                // First throws when nothing matches, and the catch turns that (or any other
                // exception) into null.
                session = this.serverSessions.First(s => s.Id == sessionId);
            }
            catch
            {
                session = null;
            }
            DocumentClass documentClass;
            try
            {
                documentClass = this.serverDocumentClasses.First(d => d.Id == documentClassId);
            }
            catch
            {
                documentClass = null;
            }
            // If both lookups fail, the session branch below wins, so only the missing session is
            // reported.
            if (session != null && documentClass != null)
            {
                var httpConnector = new HttpConnector(new System.Uri(Uri), true, true, false);
                // Reachability check. The link is deleted only when the root item comes back.
                var rootItem = httpConnector.GetRootItem();
                if (rootItem != null)
                {
                    httpConnector.DeleteDocumentClassLink(session, documentClass);
                    return null;
                }
                else
                {
                    throw new ConnectionFailedException(httpConnector.Address);
                }
            }
            else if (session == null)
            {
                var message = string.Format(Resource.SessionNotFound, sessionName);
                return new PublishResult()
                {
                    ObjectName = sessionName,
                    ObjectType = Connection.ObjectType.Session,
                    Status = PublishStatus.NotFound,
                    Message = message,
                };
            }
            else
            {
                var message = string.Format(Resource.DocumentClassNotFound, documentClassName);
                return new PublishResult()
                {
                    ObjectName = documentClassName,
                    ObjectType = Connection.ObjectType.DocumentClass,
                    Status = PublishStatus.NotFound,
                    Message = message,
                };
            }
        }

        /// <summary>
        /// Returns the id of a cached session with the same name under current-culture
        /// case-insensitive comparison but a different id, or 0 if none. For example, with a cached
        /// session "Invoices" id 7, ("INVOICES", 7) gives 0 and ("INVOICES", 3) gives 7. The first
        /// match in list order wins.
        /// </summary>
        public int CheckSessionConflict(string sessionName, int sessionId)
        {
            foreach (Session serverSession in this.serverSessions)
            {
                if (serverSession.Name.Equals(sessionName, StringComparison.CurrentCultureIgnoreCase) && serverSession.Id != sessionId)
                {
                    return serverSession.Id;
                }
            }
            return 0;
        }
        public int CheckDocumentClassConflict(string documentClassName, int documentClassId)
        {
            foreach (DocumentClass serverDocumentClass in this.serverDocumentClasses)
            {
                // Equals is called on the argument here, so documentClassName must not be null.
                if (documentClassName.Equals(serverDocumentClass.Name, StringComparison.CurrentCultureIgnoreCase) && serverDocumentClass.Id != documentClassId)
                {
                    return serverDocumentClass.Id;
                }
            }
            return 0;
        }

        /// <summary>
        /// Retrieves the sessions and document classes on the Quickfields server.
        /// To refresh the sessions and document classes, please call this function again.
        /// </summary>
        public void RetrieveServerObjects()
        {
            var httpConnector = new HttpConnector(new System.Uri(Uri), true, true, false);
            var rootItem = httpConnector.GetRootItem();
            // When the server is unreachable, the cached lists are left as they were and the
            // method throws.
            if (rootItem != null)
            {
                // Clearing before refilling drops objects that no longer exist on the server. If
                // GetSessions throws midway, the session list is left partly filled.
                this.serverSessions.Clear();
                foreach (var item in httpConnector.GetSessions())
                {
                    this.serverSessions.Add(item);
                }
                this.serverDocumentClasses.Clear();
                foreach (var item in httpConnector.GetDocumentClasses())
                {
                    this.serverDocumentClasses.Add(item);
                }
            }
            else
            {
                throw new ConnectionFailedException(httpConnector.Address);
            }
        }

        /// <summary>
        /// Returns the version whose VersionNumber equals session.Version, not the highest-numbered
        /// one. With session.Version 3 and versions 1, 2 and 3, it returns the entry numbered 3,
        /// and it returns null when no number matches.
        /// </summary>
        public Version GetSessionLatestVersion(Session session)
        {
            var httpConnector = new HttpConnector(new System.Uri(Uri), true, true, false);
            var rootItem = httpConnector.GetRootItem();
            if (rootItem != null)
            {
                // Uses the passed session as is; it is not looked up in the cache.
                var versions = httpConnector.GetSessionVersions(session);
                foreach (var version in versions)
                {
                    if (version.VersionNumber == session.Version)
                    {
                        return version;
                    }
                }
                return null;
            }
            else
            {
                throw new ConnectionFailedException(httpConnector.Address);
            }
        }

        /// <summary>
        /// Same matching as GetSessionLatestVersion, against documentClass.Version.
        /// </summary>
        public Version GetDocumentClassLatestVersion(DocumentClass documentClass)
        {
            var httpConnector = new HttpConnector(new System.Uri(Uri), true, true, false);
            var rootItem = httpConnector.GetRootItem();
            if (rootItem != null)
            {
                var versions = httpConnector.GetDocumentClassVersions(documentClass);
                foreach (var version in versions)
                {
                    if (version.VersionNumber == documentClass.Version)
                    {
                        return version;
                    }
                }
                return null;
            }
            else
            {
                throw new ConnectionFailedException(httpConnector.Address);
            }
        }

        /// <summary>
        /// Returns all the document classes for the given session.
        /// </summary>
        public IEnumerable<DocumentClass> GetSessionDocumentClasses(int sessionId)
        {
            // A non-positive or uncached id returns an empty list without contacting the server.
            // Unlike the other server calls, this one skips the GetRootItem check.
            if (sessionId > 0)
            {
                Session session;
                try
                {
                    session = this.serverSessions.First(s => s.Id == sessionId);
                }
                catch
                {
                    session = null;
                }
                if (session != null)
                {
                    var httpConnector = new HttpConnector(new System.Uri(Uri), true, true, false);
                    return httpConnector.GetDocumentClassesBySession(session);
                }
            }
            return new List<DocumentClass>();
        }

        /// <summary>
        /// Returns the data for the given session.
        /// </summary>
        public Session GetSession(int sessionId)
        {
            // Reads only the cache and makes no server call. It returns null for a non-positive id
            // or an id that RetrieveServerObjects did not load.
            Session session;
            if (sessionId > 0)
            {
                try
                {
                    session = this.serverSessions.First(s => s.Id == sessionId);
                }
                catch
                {
                    session = null;
                }
            }
            else
            {
                return null;
            }

            return session;
        }

        /// <summary>
        /// Returns the data for the given document class.
        /// </summary>
        public DocumentClass GetDocumentClass(int documentClassId)
        {
            // Cache-only lookup, with the same null cases as GetSession.
            DocumentClass documentClass;
            if (documentClassId > 0)
            {
                try
                {
                    documentClass = this.serverDocumentClasses.First(d => d.Id == documentClassId);
                }
                catch
                {
                    documentClass = null;
                }
            }
            else
            {
                return null;
            }

            return documentClass;
        }

        /// <summary>
        /// Gets the samples for a given session.
        /// </summary>
        public IEnumerable<Sample> GetSessionSamples(Session session)
        {
            var httpConnector = new HttpConnector(new System.Uri(Uri), true, true, false);
            var rootItem = httpConnector.GetRootItem();
            if (rootItem != null)
            {
                // The connector's result is returned directly, so any deferred enumeration is left
                // to the caller.
                return httpConnector.GetSamplesBySession(session);
            }
            else
            {
                throw new ConnectionFailedException(httpConnector.Address);
            }
        }

        /// <summary>
        /// Same check-then-fetch pattern as GetSessionSamples, for scripts.
        /// </summary>
        public IEnumerable<Script> GetSessionScripts(Session session)
        {
            var httpConnector = new HttpConnector(new System.Uri(Uri), true, true, false);
            var rootItem = httpConnector.GetRootItem();
            if (rootItem != null)
            {
                return httpConnector.GetScriptsBySession(session);
            }
            else
            {
                throw new ConnectionFailedException(httpConnector.Address);
            }
        }

        /// <summary>
        /// Gets all samples for a given document class.
        /// </summary>
        public IEnumerable<Sample> GetDocumentClassSamples(DocumentClass documentClass)
        {
            var httpConnector = new HttpConnector(new System.Uri(Uri), true, true, false);
            var rootItem = httpConnector.GetRootItem();
            if (rootItem != null)
            {
                // Takes the document class object directly, so it works even when that class is
                // not in the cache.
                return httpConnector.GetSamplesByDocumentClass(documentClass);
            }
            else
            {
                throw new ConnectionFailedException(httpConnector.Address);
            }
        }

        /// <summary>
        /// Updates the given session.
        /// </summary>
        public bool UpdateSession(Session session)
        {
            var httpConnector = new HttpConnector(new System.Uri(Uri), true, true, false);
            var rootItem = httpConnector.GetRootItem();
            if (rootItem != null)
            {
                // Passes on the bool from PutSession. This method throws only when the
                // reachability check fails.
                return httpConnector.PutSession(session);
            }
            else
            {
                throw new ConnectionFailedException(httpConnector.Address);
            }
        }
    }
}
