/*
 * Refreshes a session's unidentified-document settings against the repository. When the settings
 * are configured, it queues volume and template updaters for pass 3, then tries to open a direct
 * connection for the class with id 255. On success, it registers that connection and its database
 * as context services and records the working profile in a shared profile cache. On failure, it
 * first reuses cached authentication once, then asks the user through a conflict, and retries
 * until a connection succeeds, nothing more is resolved, or the run is cancelled.
 */
using System;
using Obnevio.QuickFields.ComponentModel;
using Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.Project;
using LFSO110Lib;

namespace Obnevio.QuickFields.MetadataUpdater.Updaters
{
    public class UnidentifiedSettingsUpdater : UpdaterBase
    {

        

        protected ProfileCache GetProfileCache()
        {
            // Fixed key, so every updater in the same context shares one cache; it is created on
            // first use.
            string name = "{8E6FF064-D540-4a4d-826A-1CBDF8BD52C1} (Authentication Cache)";
            ProfileCache cache = null;              
            if (!this.Context.TryGetValue<ProfileCache>(name, out cache))
            {
                cache = new ProfileCache();
                this.Context[name] = cache;
            }
            return cache;
        }

        protected override void OnRunUpdate()
        {

            QFSession session = (QFSession)this.Context.ItemToUpdate;

            // Step 2, Update session properties.
            this.Context.WriteUpdateAction(Properties.Resources.UnidentifiedDocumentUpdate, UpdateMessageType.Update);

            // QF8DocumentClass is also used through ISupportConnections to build the connection
            // below.
            QF8DocumentClass docClass = session.ClassManager.FindById<QF8DocumentClass>(255);
            ISupportConnections connection = docClass;
            SessionUnidentifiedDocumentsSettings propertiesToUpdate = session.UnidentifiedDocumentsSettings;
            if (propertiesToUpdate.IsConfigured)
            {
                // Step 3 get the volume information

                this.Context.QueueUpdate(propertiesToUpdate.Volume, new LFSO90.VolumeUpdater(), UpdatePass.Pass3);

                // Get the template information
                LFSO90.UnidentifiedDocumentTemplateUpdater templateUpdater = new LFSO90.UnidentifiedDocumentTemplateUpdater();
                this.Context.QueueUpdate(docClass.Template, templateUpdater, UpdatePass.Pass3);

                // Now read the connection information
                bool conflictResolved = false;
                
                ProfileCache profileCache = this.GetProfileCache();
                this.Context.TrackProperties = true;
                // The entry is built from the profile before any retry, and is given the profile
                // that finally worked before it is cached.
                ProfileCacheEntry entry = new ProfileCacheEntry(propertiesToUpdate.ConnectionProfile);
                bool allowCachedValues = true;
                // Loops only while the last failure was resolved and the run is not cancelled. A
                // success clears conflictResolved at the top, so it ends the loop.
                do{
                    Exception error = null;
                    try
                    {
                        conflictResolved = false;
                        // First try the connection
                        ILFConnection createdConnection = (ILFConnection)connection.ConnectionFactory.CreateDirectConnection(connection.ConnectionInfo);
                        ILFDatabase createdDatabase = createdConnection.Database;
                        // The connection and database are published as services for the queued
                        // updaters that run later.
                        this.Context.Services.AddService(typeof(ILFConnection), createdConnection);
                        this.Context.Services.AddService(typeof(ILFDatabase), createdDatabase);
                        entry.SetUpdatedProfile(propertiesToUpdate.ConnectionProfile);
                        profileCache.Add(entry);
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    if (error != null)
                    {
                        ConnectionProfile profileToResolve = propertiesToUpdate.ConnectionProfile;
                        bool raiseConflict = true;
                        bool writeUpdateAction = false;

                        // The cache is tried at most once: allowCachedValues is cleared on a hit,
                        // so a second failure goes to the user conflict.
                        if (allowCachedValues)
                        {
                            ConnectionProfile found = null;
                            if (profileCache.TryFindCacheEntry(profileToResolve, out found))
                            {
                                profileToResolve.AssignAuthentication(found);
                                writeUpdateAction = true;
                                raiseConflict = false;
                                conflictResolved = true;
                                allowCachedValues = false;
                            }
                        }
                        if (raiseConflict)
                        {
                            // The error is shown first, and its message also becomes the conflict
                            // text.
                            BaseProject.ShowErrorMessage(error, true);
                            ConflictResolveRequest request = new ConflictResolveRequest(typeof(Conflicts.ConnectionProfileConflict),
                                ConflictButtons.Resolve, this.Context);
                            request.ConflictMessage = error.Message;
                            string beforeServer = profileToResolve.Server;
                            string beforeRepo = profileToResolve.Repository;
                            ConflictResult result = this.Context.RaiseConflict<ConnectionProfile>(request, ref profileToResolve);

                            if (result == ConflictResult.Resolve)
                            {
                                docClass.Profile.Assign(profileToResolve);
                                QFManager.CurrentSession.MarkModified(docClass);
                                string user = string.IsNullOrEmpty(profileToResolve.User) ? Properties.Resources.WindowsAuth : profileToResolve.User;
                                this.Context.WriteLogMessage(Properties.Resources.ServerConflictResolved, profileToResolve.Server, profileToResolve.Repository, user);
                                // A changed server or repository, compared case-insensitively,
                                // marks this as a migration. For example, "SRV" to "srv" does not
                                // count, but a different repository does. Field updaters then look
                                // fields up by name only, not by id.
                                this.Context.IsMigrationUpdate = !string.Equals(beforeServer, profileToResolve.Server, StringComparison.InvariantCultureIgnoreCase) ||
                                    !string.Equals(beforeRepo, profileToResolve.Repository, StringComparison.InvariantCultureIgnoreCase);
                                conflictResolved = true;
                            }
                            else if (result == ConflictResult.Cancel)
                            {
                                // Neither Cancel nor any other result sets conflictResolved, so
                                // the loop exits.
                                this.Context.IsCancelled = true;
                            }

                        }
                        // Only the cache-hit path logs here; the user-resolved path already logged
                        // above.
                        if (writeUpdateAction)
                        {
                            string user = string.IsNullOrEmpty(profileToResolve.User) ? Properties.Resources.WindowsAuth : profileToResolve.User;
                            this.Context.WriteLogMessage(Properties.Resources.ServerConflictResolved, profileToResolve.Server, profileToResolve.Repository, user);
                        }
                    }
                }while(conflictResolved && !this.Context.IsCancelled);
                
            }
        }


    }
}
