/*
 * Updates a QF8 document class. It logs the action and queues follow-up updaters: the repository
 * for Pass1, and for Pass3 the fields, tags, volume, real-time processing and every session
 * document of this class. It then opens a direct connection and publishes the connection and its
 * database as context services. On a connection failure it retries, first with authentication
 * cached from an earlier successful connect, then with a profile the user resolves through a
 * conflict request. The loop stops on success, cancellation or no resolution. Dispose removes both
 * services and releases them.
 */
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.QuickFields.ComponentModel;
using LFSO110Lib;
using Resources = Obnevio.QuickFields.MetadataUpdater.Properties.Resources;
using RepositoryInfoUpdater = Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90.RepositoryInfoUpdater;
using TemplateUpdater = Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90.TemplateUpdater;
using TagsUpdater = Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90.TagsUpdater;
using VolumeUpdater = Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90.VolumeUpdater;
using RealTimeProcessUpdater = Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90.RealTimeProcessUpdater;
using SimpleDocumentUpdater = Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90.SimpleDocumentUpdater;
using System;
using System.Runtime.InteropServices;

namespace Obnevio.QuickFields.MetadataUpdater.Updaters
{
    public class QF8DocumentClassUpdater : UpdaterBase
    {

        /// <summary>
        /// Returns the ProfileCache stored in the context under a fixed key, creating and storing
        /// one on first use. Every updater sharing the context therefore reads and fills the same
        /// cache.
        /// </summary>
        protected ProfileCache GetProfileCache()
        {
            string MY_SERVICES_KEY = "{8E6FF064-D540-4a4d-826A-1CBDF8BD52C1} (Authentication Cache)";
            ProfileCache service = (ProfileCache) null;
            if (!this.Context.TryGetValue<ProfileCache>(MY_SERVICES_KEY, out service))
            {
                service = new ProfileCache();
                this.Context[MY_SERVICES_KEY] = (object) service;
            }
            return service;
        }

        protected override void OnRunUpdate()
        {
            QF8DocumentClass qfDocumentClass = this.Context.ItemToUpdate as QF8DocumentClass;
            this.Context.WriteUpdateAction(Resources.UpdatingDocClass, (object) ((Obnevio.BatchProcessor.ComponentModel.DocumentClass) qfDocumentClass).Name, UpdateMessageType.Update);
            // Repository info is queued for Pass1 and the other updaters for Pass3. They are only
            // queued here, not run.
            RepositoryInfoUpdater updater1 = new RepositoryInfoUpdater(qfDocumentClass);
            this.Context.QueueUpdate(qfDocumentClass.Repository, (UpdaterBase) updater1, UpdatePass.Pass1);
            TemplateUpdater updater2 = new TemplateUpdater(qfDocumentClass);
            this.Context.QueueUpdate(qfDocumentClass.Fields, (UpdaterBase) updater2, UpdatePass.Pass3);
            this.Context.QueueUpdate(qfDocumentClass, (UpdaterBase) new TagsUpdater(), UpdatePass.Pass3);
            this.Context.QueueUpdate(qfDocumentClass.Volume, (UpdaterBase) new VolumeUpdater(), UpdatePass.Pass3);
            this.Context.QueueUpdate(qfDocumentClass, (UpdaterBase) new RealTimeProcessUpdater(), UpdatePass.Pass3);
            // Documents are queued only when the batch manager finds a QFSession owning this
            // class. Otherwise no per-document updaters are added.
            if (Obnevio.BatchProcessor.BPManager.Instance.FindSession((Obnevio.BatchProcessor.ISessionItem) qfDocumentClass) is QFSession qfSession)
            {
                foreach (IDocument byDocumentClass in ((Obnevio.BatchProcessor.ComponentModel.Session) qfSession).DocumentManager.FindDocumentsByDocumentClass((Obnevio.BatchProcessor.ComponentModel.DocumentClass) qfDocumentClass))
                {
                    SimpleDocumentUpdater updater3 = new SimpleDocumentUpdater(qfDocumentClass);
                    this.Context.QueueUpdate(byDocumentClass, (UpdaterBase) updater3, UpdatePass.Pass3);
                }
            }
            ISupportConnections supportConnections = (ISupportConnections) qfDocumentClass;
            bool retry = false;
            ProfileCache profileCache = this.GetProfileCache();
            this.Context.TrackProperties = true;
            // The entry captures server, repository and user now, before any conflict resolution
            // edits the profile. The cache can then map this original identity to whatever profile
            // finally connected.
            ProfileCacheEntry cacheEntry = new ProfileCacheEntry(((QFDocumentClass) qfDocumentClass).Profile);
            // firstRun is cleared only when a cached profile is applied. The cache is therefore
            // consulted on every failure until one cached retry has been made.
            bool firstRun = true;
            do
            {
                Exception connectionError = (Exception) null;
                try
                {
                    // Reset at the start of each attempt, so a successful connect leaves the loop.
                    retry = false;
                    ILFConnection service = (ILFConnection) supportConnections.ConnectionFactory.CreateDirectConnection(supportConnections.ConnectionInfo);
                    ILFDatabase database = service.Database;
                    // Registered as context services so that queued updaters and Dispose can fetch
                    // them by type through GetService.
                    this.Context.Services.AddService(typeof (ILFConnection), (object) service);
                    this.Context.Services.AddService(typeof (ILFDatabase), (object) database);
                    // Runs only after a successful connect. The current, possibly resolved,
                    // profile is copied into the entry and the entry joins the shared cache.
                    cacheEntry.SetUpdatedProfile(((QFDocumentClass) qfDocumentClass).Profile);
                    profileCache.Add(cacheEntry);
                }
                catch (Exception ex)
                {
                    connectionError = ex;
                }
                if (connectionError != null)
                {
                    Obnevio.BatchProcessor.ConnectionProfile profile = ((QFDocumentClass) qfDocumentClass).Profile;
                    bool isConnectUserError = true;
                    bool authFromCache = false;
                    if (firstRun)
                    {
                        Obnevio.BatchProcessor.ConnectionProfile resolvedProfile;
                        // A cached match applies the authentication that worked before for the
                        // same server, repository and user, then retries without asking the user.
                        if (profileCache.TryFindCacheEntry(profile, out resolvedProfile))
                        {
                            profile.AssignAuthentication(resolvedProfile);
                            authFromCache = true;
                            isConnectUserError = false;
                            retry = true;
                            firstRun = false;
                        }
                    }
                    if (isConnectUserError)
                    {
                        // Shows the error, then raises a ConnectionProfileConflict offering
                        // Resolve. The profile is passed by ref, so a resolution can replace the
                        // local profile.
                        Obnevio.Project.BaseProject.ShowErrorMessage(connectionError, true);
                        ConflictResolveRequest request = new ConflictResolveRequest(typeof (Conflicts.ConnectionProfileConflict), ConflictButtons.Resolve, (IServiceProvider) this.Context);
                        request.ConflictMessage = connectionError.Message;
                        // Saved before the conflict so the resolved profile can be compared
                        // against them.
                        string server = profile.Server;
                        string repository = profile.Repository;
                        ConflictResult conflictResult = this.Context.RaiseConflict<Obnevio.BatchProcessor.ConnectionProfile>(request, ref profile);
                        // Resolve retries and Cancel marks the context cancelled. Any other result
                        // leaves retry false, so the loop ends without a connection.
                        if (conflictResult == ConflictResult.Resolve)
                        {
                            string str = string.IsNullOrEmpty(profile.User) ? Resources.WindowsAuth : profile.User;
                            this.Context.WriteLogMessage(Resources.ServerConflictResolved, (object) profile.Server, (object) profile.Repository, (object) str);
                            // Marks a migration when the server or repository differs, ignoring
                            // case. For example, moving from server A to server B sets it, while
                            // changing only the user does not.
                            this.Context.IsMigrationUpdate = !string.Equals(server, profile.Server, StringComparison.InvariantCultureIgnoreCase) || !string.Equals(repository, profile.Repository, StringComparison.InvariantCultureIgnoreCase);
                            retry = true;
                        }
                        else if (conflictResult == ConflictResult.Cancel)
                            this.Context.IsCancelled = true;
                    }
                    // A cached retry is logged with the same resolved-conflict message as a user
                    // resolution.
                    if (authFromCache)
                    {
                        string str = string.IsNullOrEmpty(profile.User) ? Resources.WindowsAuth : profile.User;
                        this.Context.WriteLogMessage(Resources.ServerConflictResolved, (object) profile.Server, (object) profile.Repository, (object) str);
                    }
                }
            }
            while (retry && !this.Context.IsCancelled);
        }

        /// <summary>
        /// Disposes the connection if it is IDisposable, releases the database if it is a COM
        /// object, and removes both services. Any exception is swallowed, so base disposal still
        /// runs.
        /// </summary>
        protected override void Dispose(bool dispose)
        {
            try
            {
                (this.GetService<ILFConnection>() as IDisposable)?.Dispose();
                this.Context.Services.RemoveService(typeof (ILFConnection));
                ILFDatabase service = this.GetService<ILFDatabase>();
                if (service != null)
                    if (Marshal.IsComObject(service)) Marshal.ReleaseComObject(service);
                this.Context.Services.RemoveService(typeof (ILFDatabase));
            }
            catch (Exception)
            {
            }
            base.Dispose(dispose);
        }
    }
}
