/*
 * Resolves which server hosts each connection profile's repository by scanning every reachable
 * server's databases, and asks the user when no server or more than one server matches. The shared
 * Context keeps the application object, the server-to-database map and its repository count, and a
 * cache of user resolutions, so these are built once and reused by every profile in the run.
 * OnRunUpdate reads the map through GetCachedServerDatabaseMap, which builds it with
 * BuildServerDatabaseMap on first use. A resolution made for one profile is stored under its
 * pre-resolution server, repository and user, and is applied automatically to later profiles with
 * the same three values.
 */
using System;
using System.Collections.Generic;
using LFSO110Lib;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.Collections;
using Obnevio.BatchProcessor;
using System.Collections;
using Obnevio.QuickFields.MetadataUpdater.Conflicts;

namespace Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90
{
    public class ConnectionProfileMigration : UpdaterBase
    {
        /// <summary>
        /// Records one user resolution: the identifying values a profile had before the conflict
        /// was resolved, and a copy of the profile after it.
        /// </summary>
        public class CacheEntry
        {
            private ConnectionProfile preupdatedProfile;
            private ConnectionProfile updatedProfile;

            /// <summary>
            /// Only Server, Repository and User are copied, because IsMatch compares on these three
            /// values alone.
            /// </summary>
            public CacheEntry(ConnectionProfile originalProfile)
            {
                preupdatedProfile = new ConnectionProfile();
                preupdatedProfile.Server = originalProfile.Server;
                preupdatedProfile.Repository = originalProfile.Repository;
                preupdatedProfile.User = originalProfile.User;
            }

            public ConnectionProfile UpdatedProfile
            {
                get { return updatedProfile; }
            }

            /// <summary>
            /// Stores a separate copy made through Assign, so later changes to the passed profile
            /// do not alter the cached resolution.
            /// </summary>
            public void SetUpdatedProfile(ConnectionProfile updatedProfile)
            {
                this.updatedProfile = new ConnectionProfile();
                this.updatedProfile.Assign(updatedProfile);
            }

            /// <summary>
            /// Compares all three values case-insensitively, so "SRV1" and "srv1" count as the same
            /// server.
            /// </summary>
            public bool IsMatch(ConnectionProfile profile)
            {
                return String.Compare(profile.Server, preupdatedProfile.Server, true) == 0
                    && String.Compare(profile.Repository, preupdatedProfile.Repository, true) == 0
                    && String.Compare(profile.User, preupdatedProfile.User, true) == 0;
            }
        }

        /// <summary>
        /// Returns the first entry that matches. If several entries match, only the earliest one
        /// added is ever used.
        /// </summary>
        public class ProfileCache : ListBase<CacheEntry>
        {
            public bool TryFindCacheEntry(ConnectionProfile inputProfile, out ConnectionProfile resolvedProfile)
            {
                foreach (CacheEntry entry in this)
                {
                    if (entry.IsMatch(inputProfile))
                    {
                        resolvedProfile = entry.UpdatedProfile;
                        return true;
                    }
                }
                resolvedProfile = null;
                return false;
            }
        }

        /// <summary>
        /// Stored in the Context under a fixed key, so every instance of this updater running
        /// against the same Context shares one cache.
        /// </summary>
        protected ProfileCache GetProfileCache()
        {
            string cacheName = "{46C11775-B513-4ebd-BDFD-3A2980A40C6F} (Profile Cache)";
            ProfileCache cache;
            if (!Context.TryGetValue(cacheName, out cache))
            {
                cache = new ProfileCache();
                Context[cacheName] = cache;
            }
            return cache;
        }

        /// <summary>
        /// The application object is created once per Context, keyed by the interface's
        /// assembly-qualified name, and reused by all later server lookups.
        /// </summary>
        protected ILFApplication GetCachedApplication()
        {
            Type type = typeof(ILFApplication);
            if (!Context.ContainsKey(type.AssemblyQualifiedName))
            {
                Context[type.AssemblyQualifiedName] = new LFApplicationClass() as ILFApplication;
            }
            return Context[type.AssemblyQualifiedName] as ILFApplication;
        }

        protected ILFCollection GetCachedServerCollection()
        {
            Type type = typeof(ILFCollection);
            string key = "Database_" + type.AssemblyQualifiedName;
            if (!Context.ContainsKey(key))
            {
                Context.FireStatusEvent(Resources.RetrievingServers, 10);
                Context[key] = GetCachedApplication().GetAllServers(true);
            }
            return Context[key] as ILFCollection;
        }

        /// <summary>
        /// The map and its repository count are cached under two separate keys. If either key is
        /// missing, both are rebuilt, so the count always matches the map it is read with.
        /// </summary>
        protected IDictionary<string, List<string>> GetCachedServerDatabaseMap(out int repositoryCount)
        {
            Type type = typeof(Dictionary<string, List<string>>);
            string key = "ServerDatabaseMap_" + type.AssemblyQualifiedName;
            string countKey = "ServerDatabaseMap_" + type.AssemblyQualifiedName + "_Count";
            if (!Context.ContainsKey(key) || !Context.ContainsKey(countKey))
            {
                ThunkedServerList serverList = new ThunkedServerList(true);
                Context[key] = BuildServerDatabaseMap(serverList.GetServers(), out repositoryCount);
                Context[countKey] = repositoryCount;
            }
            repositoryCount = (int)Context[countKey];
            return Context[key] as IDictionary<string, List<string>>;
        }

        /// <summary>
        /// Builds a map from server name to the names of that server's databases, and counts every
        /// database across all servers. Progress runs from 10 toward 75 in steps of 65/(servers+1).
        /// With 4 servers the step is 13, so the reports are 10, 23, 36 and 49.
        /// </summary>
        protected IDictionary<string, List<string>> BuildServerDatabaseMap(IEnumerable serverCollection, out int repositoryCount)
        {
            Dictionary<string, List<string>> serverDatabaseMap = new Dictionary<string, List<string>>();
            repositoryCount = 0;
            // The servers are copied into a list first so their count is known before progress is
            // reported.
            List<string> serverList = new List<string>();
            foreach (string server in serverCollection)
            {
                serverList.Add(server);
            }
            int serverCount = serverList.Count;
            int currentCount = 0;
            float currentComplete = 10;
            float progressDelta = 65.0f / (serverCount + 1);
            foreach (string server in serverList)
            {
                try
                {
                    Context.FireStatusEvent(Resources.RetrievingDatabases, server, ++currentCount, serverCount, (int)currentComplete);
                    currentComplete += progressDelta;
                    // The empty list is added before the databases are fetched, so a server that
                    // fails still appears in the map with no databases.
                    serverDatabaseMap[server] = new List<string>();
                    ILFCollection databases = null;
                    try
                    {
                        databases = ((ILFServer)GetCachedApplication().GetServerByName(server)).GetAllDatabases();
                    }
                    catch
                    {
                        // If the plain lookup fails and the name contains a dot, the SSL lookup is
                        // tried instead. Otherwise the error is rethrown to the outer handler.
                        if (server.Contains("."))
                        {
                            databases = ((ILFServer)GetCachedApplication().GetSSLServerByName(server)).GetAllDatabases();
                        }
                        else
                        {
                            throw;
                        }
                    }
                    foreach (ILFDatabase database in databases)
                    {
                        serverDatabaseMap[server].Add(database.Name);
                        repositoryCount++;
                    }
                }
                catch (Exception ex)
                {
                    // A failure on one server is traced and skipped, so the remaining servers are
                    // still scanned.
                    Context.WriteTraceMessage(ex.ToString());
                }
            }
            return serverDatabaseMap;
        }

        /// <summary>
        /// Collects every server that has a database with the profile's repository name, compared
        /// case-insensitively. With exactly one match, that server is written into the profile.
        /// With none or several, a conflict is raised unless a cached resolution already applies.
        /// </summary>
        protected override void OnRunUpdate()
        {
            ConnectionProfile originalProfile = Context.ItemToUpdate as ConnectionProfile;
            List<string> possibleServerNames = new List<string>();

            int repositoryCount;
            IDictionary<string, List<string>> serverDatabaseMap = GetCachedServerDatabaseMap(out repositoryCount);
            int iterationNumber = 0;
            float currentComplete = 75;
            // Progress covers 75 to 100, but the counter advances only on matches while the total
            // shown is every repository. So with 9 repositories and one match, a single report
            // reads "1 of 9".
            float progressDelta = 25.0f / (repositoryCount + 1);
            foreach (KeyValuePair<string, List<string>> entry in serverDatabaseMap)
            {
                foreach (string repository in entry.Value)
                {
                    if (String.Compare(originalProfile.Repository, repository, true) == 0)
                    {
                        Context.FireStatusEvent(Resources.GenericProcessingWithCount, ++iterationNumber, repositoryCount, (int)currentComplete);
                        currentComplete += progressDelta;
                        possibleServerNames.Add(entry.Key);
                    }
                }
            }
            if (possibleServerNames.Count == 0)
            {
                Context.WriteUpdateAction(Resources.ServerNotFoundConflict, originalProfile.Repository, UpdateMessageType.Conflict);
                // Attempt to find cached profile resolution
                ProfileCache cache = GetProfileCache();
                ConnectionProfile resolvedProfile;
                bool resolveConflict = true;
                bool resolutionSucceeded = false;
                // A cached hit copies the earlier resolution into this profile through
                // AssignAuthentication, and no conflict is raised.
                if (cache.TryFindCacheEntry(originalProfile, out resolvedProfile))
                {
                    originalProfile.AssignAuthentication(resolvedProfile);
                    resolveConflict = false;
                    resolutionSucceeded = true;
                }
                if (resolveConflict)
                {
                    // The entry is created before the conflict is raised, so it keys on the
                    // profile's values before the user changes them.
                    CacheEntry entry = new CacheEntry(originalProfile);
                    ConflictResolveRequest resolveRequest = new ConflictResolveRequest(typeof(ConnectionProfileConflict), ConflictButtons.Resolve, Context);
                    resolveRequest.ConflictMessage = String.Format(Resources.ServerNotFoundConflict, originalProfile.Repository);
                    if (Context.RaiseConflict(resolveRequest) == ConflictResult.Cancel)
                    {
                        // On Cancel the whole run is flagged as cancelled, and nothing is added to
                        // the cache.
                        Context.IsCancelled = true;
                    }
                    else
                    {
                        resolutionSucceeded = true;
                        // The profile as it stands after the conflict returns becomes the cached
                        // resolution.
                        entry.SetUpdatedProfile(originalProfile);
                        cache.Add(entry);
                    }
                }
                if (resolutionSucceeded)
                {
                    // An empty user name is logged as Windows authentication.
                    string userName = String.IsNullOrEmpty(originalProfile.User) ? Resources.WindowsAuth : originalProfile.User;
                    Context.WriteLogMessage(Resources.ServerConflictResolved, originalProfile.Server, originalProfile.Repository, userName);
                }
            }
            else if (possibleServerNames.Count == 1)
            {
                // The only matching server replaces the profile's server, and the change is logged
                // as a modification.
                originalProfile.Server = possibleServerNames[0];
                Context.WriteUpdateAction(Resources.ServerFoundMessage, originalProfile.ProfileName, originalProfile.Server, originalProfile.Repository, UpdateMessageType.Modify);
            }
            else
            {
                // The candidate server names are joined for the log entry and for the conflict
                // message shown to the user.
                string joinedNames = String.Join(Resources.MultipleItemJoinString, possibleServerNames.ToArray());
                Context.WriteUpdateAction(Resources.MultipleServersFoundConflict, originalProfile.Repository, joinedNames, UpdateMessageType.Conflict);
                // Attempt to find cached profile resolution
                ProfileCache cache = GetProfileCache();
                ConnectionProfile resolvedProfile;
                bool resolveConflict = true;
                bool resolutionSucceeded = false;
                if (cache.TryFindCacheEntry(originalProfile, out resolvedProfile))
                {
                    originalProfile.AssignAuthentication(resolvedProfile);
                    resolveConflict = false;
                    resolutionSucceeded = true;
                }
                if (resolveConflict)
                {
                    CacheEntry entry = new CacheEntry(originalProfile);
                    ConflictResolveRequest resolveRequest = new ConflictResolveRequest(typeof(ConnectionProfileConflict), ConflictButtons.Resolve, Context);
                    resolveRequest.ConflictMessage = String.Format(Resources.MultipleServersFoundConflict, originalProfile.Repository, joinedNames);
                    if (Context.RaiseConflict(resolveRequest) == ConflictResult.Cancel)
                    {
                        Context.IsCancelled = true;
                    }
                    else
                    {
                        resolutionSucceeded = true;
                        entry.SetUpdatedProfile(originalProfile);
                        cache.Add(entry);
                    }
                }
                if (resolutionSucceeded)
                {
                    string userName = String.IsNullOrEmpty(originalProfile.User) ? Resources.WindowsAuth : originalProfile.User;
                    Context.WriteLogMessage(Resources.ServerConflictResolved, originalProfile.Server, originalProfile.Repository, userName);
                }
            }
        }
    }
}
