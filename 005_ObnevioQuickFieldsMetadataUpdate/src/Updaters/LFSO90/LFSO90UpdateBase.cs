using System.Runtime.InteropServices;
using LFSO = LFSO110Lib;
using Obnevio.BatchProcessor;

namespace Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90
{
    /// <summary>
    /// Represents a base class for updaters that work against a repository connection.
    /// </summary>
    public abstract class LFSO90UpdateBase : UpdaterBase
    {
        private LFSO.ILFConnection connection;
        private LFSO.ILFDatabase database;
        private string keyPrefix;

        /// <summary>
        /// Gets the prefix used for cache keys of the current repository and user.
        /// </summary>
        protected string DatabaseCacheKeyPrefix
        {
            get
            {
                if (string.IsNullOrEmpty(keyPrefix))
                {
                    LFSO.ILFServer server = Database.Server;
                    // The prefix ties each cached entry to one repository, server and user, so
                    // entries from another connection are never reused. It is built once and then
                    // kept for the life of this updater.
                    keyPrefix = string.Format("({0}:{1})@{2} ({3}:{4}):", Database.Name, Database.GUID, server.Name, Connection.UserName, Connection.SID);
                    // Only the server object is released; the database and connection objects stay
                    // cached in their fields.
                    if (Marshal.IsComObject(server)) Marshal.ReleaseComObject(server);
                }
                return keyPrefix;
            }
        }

        /// <summary>
        /// Gets the repository.
        /// </summary>
        protected LFSO.ILFDatabase Database
        {
            get
            {
                if (database == null)
                {
                    // Resolved lazily on first use and then kept, so every later access returns
                    // the same object.
                    database = this.GetService<LFSO.ILFDatabase>();
                }
                return database;
            }
        }

        /// <summary>
        /// Gets the repository connection.
        /// </summary>
        protected LFSO.ILFConnection Connection
        {
            get
            {
                if (connection == null)
                {
                    connection = this.GetService<LFSO.ILFConnection>();
                }
                return connection;
            }
        }

        /// <summary>
        /// Initializes the updater with the item to update.
        /// </summary>
        /// <param name="itemToUpdate">The item to update.</param>
        protected override void OnInitialize(object itemToUpdate)
        {
            base.OnInitialize(itemToUpdate);
        }
    }
}
