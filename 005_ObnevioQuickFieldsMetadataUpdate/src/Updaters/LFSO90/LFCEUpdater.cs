/*
 * Repairs the server and repository settings of a capture engine item. OnRunUpdate reads the
 * engine's DATABASE and SERVER properties and checks the pair against a cached map of server names
 * to database lists. If the pair is missing, it searches every server for the repository. A hit
 * rewrites only SERVER. A miss builds a connection profile from the engine's stored credentials,
 * matches it in the profile cache or offers it to the user as a conflict, and on success writes
 * all five connection properties back. Exceptions are shown, not thrown.
 */
using System;
using System.Collections.Generic;

using Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.UI;
using Obnevio.BatchProcessor.ComponentModel;
using LFSO110Lib;
using Obnevio.Project;

namespace Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90
{
    /// <summary>
    /// Updater class for LFCEs
    /// </summary>
    public class LFCEUpdater : ConnectionProfileMigration
    {
        /// <summary>
        /// Only an EngineProxy with a DATABASE property is processed; any other item, or an engine
        /// without that property, leaves the method with no action and no log entry.
        /// </summary>
        protected override void OnRunUpdate()
        {
            EngineProxy engineToUpdate = Context.ItemToUpdate as EngineProxy;
            try
            {
                object databaseObject;
                if (engineToUpdate != null && engineToUpdate.TryGetEngineProperty<object>("DATABASE", out databaseObject))
                {
                    Context.WriteUpdateAction(Resources.UpdatingCaptureEngine, UpdateMessageType.Update);
                    object serverObject;
                    // The result of this read is ignored; Convert.ToString maps a null object to
                    // an empty string, so serverName is never null below.
                    engineToUpdate.TryGetEngineProperty<object>("SERVER", out serverObject);
                    string repositoryName = Convert.ToString(databaseObject);
                    string serverName = Convert.ToString(serverObject);
                    bool foundForServer = false;
                    bool serverNameChanged = false;
                    // Server names starting with "r-" mark a roll-up: they still get the direct
                    // lookup but skip the search and repair below.
                    bool isRollUp = serverName.StartsWith("r-");
                    int numDatabases;
                    IDictionary<string, List<string>> serverDatabaseMap = GetCachedServerDatabaseMap(out numDatabases);
                    string serverTCPID = string.Empty;
                    // Strips a port suffix so the host can be looked up alone, e.g. "host:8080"
                    // gives "host"; a name with no colon, or with a colon first, leaves
                    // serverTCPID empty.
                    int serverPortIndex = serverName.IndexOf(":");
                    if (serverPortIndex > 0)
                    {
                        serverTCPID = serverName.Substring(0, serverPortIndex);
                    }

                    if (!string.IsNullOrEmpty(serverName))
                    {
                        // The full name is tried before the host-only form, and the repository
                        // must then appear in that server's list, compared ignoring case.
                        if (serverDatabaseMap.ContainsKey(serverName) || serverDatabaseMap.ContainsKey(serverTCPID))
                        {
                            string serverToUse = serverDatabaseMap.ContainsKey(serverName) ? serverName : serverTCPID;
                            foreach (string database in serverDatabaseMap[serverToUse])
                            {
                                if (string.Compare(database, repositoryName, true) == 0)
                                {
                                    foundForServer = true;
                                    break;
                                }
                            }
                        }
                    }
                    // dont update roll up event 
                    if (!foundForServer && !isRollUp)
                    {
                        // because lfce's could be configured on any server, and we 
                        // don't know what is X number of the server, go thru all the servers to 
                        // find a server where repository and server match

                        int numProcessed = 0;
                        // The search reports progress in the last quarter of the bar: with
                        // numDatabases 4 the step is 25 / 5 = 5, giving 75, 80, 85, 90; the + 1
                        // keeps a zero count from dividing by zero.
                        float currentPercent = 75;
                        float percentStep = 25F / (numDatabases + 1);
                        
                        // Every server in the map is visited; a database equal to the repository
                        // name, ignoring case, marks it found and takes that map key as the server
                        // name, and the break ends only the scan of that server's list.
                        foreach (string server in serverDatabaseMap.Keys)
                        {
                            foreach (string database in serverDatabaseMap[server])
                            {
                                Context.FireStatusEvent(Resources.GenericProcessingWithCount, ++numProcessed, numDatabases, (int)currentPercent);
                                currentPercent += percentStep;
                                if (string.Compare(database, repositoryName, true) == 0)
                                {
                                    if (serverName != server)
                                    {
                                        serverName = server;
                                        serverNameChanged = true;
                                    }
                                    foundForServer = true;
                                    break;
                                }
                            }
                        }

                        // No server holds the repository, so the engine's own user, password and
                        // SSL flag are read to build a profile for the cache lookup or the user's
                        // choice.
                        if (!foundForServer)
                        {
                            string user;
                            string encryptedPassword;
                            bool useSSL = false;
                            engineToUpdate.TryGetEngineProperty<string>("USERNAME", out user);
                            engineToUpdate.TryGetEngineProperty<string>("PASSWORD", out encryptedPassword);
                            engineToUpdate.TryGetEngineProperty<bool>("USESSL", out useSSL);

                            // The stored password is decrypted once here. The engine keeps it in its
                            // encrypted form below, even if the profile came from the cache.
                            SecureString password = new SecureString(LFCEHelper.DecryptPassword(encryptedPassword));
                            ConnectionProfile profile = new ConnectionProfile(password);
                            profile.User = user;
                            profile.Repository = repositoryName;
                            profile.Server = serverName;
                            profile.UseSSL = useSSL;
                            profile.ValidateSerial = false;

                            bool fireConflict = true;
                            ConnectionProfile connection;
                            // A cache hit copies the cached profile into this one with Assign and
                            // skips the prompt; a miss asks the user through RaiseConflict, which
                            // can replace profile through ref.
                            if (GetProfileCache().TryFindCacheEntry(profile, out connection))
                            {
                                // just assign
                                fireConflict = false;
                                profile.Assign(connection);
                            }

                            ConflictResult result = ConflictResult.None;
                            if (fireConflict)
                            {
                                Context.WriteUpdateAction(Resources.LFCEServerConflict, UpdateMessageType.Conflict);
                                ConflictResolveRequest request = new ConflictResolveRequest(typeof(Conflicts.ConnectionProfileConflict), ConflictButtons.Resolve, Context);
                                request.ConflictMessage = Resources.LFCEServerConflict;
                                result = Context.RaiseConflict<ConnectionProfile>(request, ref profile);
                            }
                            // Properties are written only after a cache hit or a Resolve answer;
                            // any other result leaves the engine unchanged. The log shows the
                            // Windows-authentication text when the profile has no user.
                            if (result == ConflictResult.Resolve || !fireConflict)
                            {
                                string userLogName = string.IsNullOrEmpty(profile.User) ? Resources.WindowsAuth : profile.User;
                                Context.WriteLogMessage(Resources.ServerConflictResolved, profile.Server, profile.Repository, userLogName);
                                engineToUpdate.SetEngineProperty("SERVER", profile.Server);
                                engineToUpdate.SetEngineProperty("DATABASE", profile.Repository);
                                engineToUpdate.SetEngineProperty("USERNAME", profile.User);
                                engineToUpdate.SetEngineProperty("PASSWORD", encryptedPassword);
                                engineToUpdate.SetEngineProperty("USESSL", profile.UseSSL);
                            }
                        }
                        else if (serverNameChanged)
                        {
                            engineToUpdate.SetEngineProperty("SERVER", serverName);

                            // A null original SERVER becomes an empty string so the modify log
                            // line has an old value to print.
                            if (serverObject == null)
                            {
                                serverObject = string.Empty;
                            }
                            Context.WriteUpdateAction(Resources.ModifyProperty, Resources.PropertyServer, serverObject, serverName, UpdateMessageType.Modify);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is shown through ShowErrorMessage with false and is not rethrown to
                // the caller.
                BaseProject.ShowErrorMessage(ex, false);
            }
        }
    }
}
