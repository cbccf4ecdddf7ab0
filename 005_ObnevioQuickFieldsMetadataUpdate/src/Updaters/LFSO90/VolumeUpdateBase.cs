/*
 * Gives volume updaters cached repository lookups of volumes by ID or by name, storing each result
 * in the update context under the repository/user key prefix so later lookups with the same key
 * reuse the stored object.
 */
using LFSO = LFSO110Lib;
using Obnevio.QuickFields.MetadataUpdater.Conflicts;
using LFCS = Obnevio.BatchProcessor.ComponentModel;

namespace Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90
{
    /// <summary>
    /// Represents an abstract class that has update functionality for volume.
    /// </summary>
    public abstract class VolumeUpdateBase : LFSO90UpdateBase
    {
        #region Retrieving volume with cache

        /// <summary>
        /// IDs of zero or below return null; ID and name entries use separate "_Volume_" and
        /// "_VolumeName_" keys, e.g. prefix + "_Volume_7".
        /// </summary>
        protected virtual LFSO.ILFVolume GetCachedDatabaseVolume(int id)
        {
            if (id <= 0)
            {
                return null;
            }
            string key = DatabaseCacheKeyPrefix + "_Volume_" + id.ToString();
            if (!Context.ContainsKey(key))
            {
                LFSO.ILFVolume template = Database.GetVolumeByID(id);
                this.Context[key] = template;
            }
            return this.Context[key] as LFSO.ILFVolume;
        }

        /// <summary>
        /// Null or empty names return null without a lookup.
        /// </summary>
        protected virtual LFSO.ILFVolume GetCachedDatabaseVolume(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            string key = DatabaseCacheKeyPrefix + "_VolumeName_" + name;
            if (!Context.ContainsKey(key))
            {
                LFSO.ILFVolume template = Database.GetVolumeByName(name);
                this.Context[key] = template;
            }
            return this.Context[key] as LFSO.ILFVolume;
        }

        #endregion
    }
}
