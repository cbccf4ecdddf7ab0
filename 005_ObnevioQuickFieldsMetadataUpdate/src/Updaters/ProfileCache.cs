/*
 * A list of ProfileCacheEntry items, searched in order to map a connection profile to the profile
 * stored with the first entry whose server, repository and user match it.
 */
using Obnevio.Collections;

namespace Obnevio.QuickFields.MetadataUpdater.Updaters
{
    public class ProfileCache : ListBase<ProfileCacheEntry>
    {
        public bool TryFindCacheEntry(
            Obnevio.BatchProcessor.ConnectionProfile inputProfile,
            out Obnevio.BatchProcessor.ConnectionProfile resolvedProfile)
        {
            // The first match wins, so a later duplicate entry is never returned. With no match
            // the out value is null.
            foreach (ProfileCacheEntry profileCacheEntry in this)
            {
                if (profileCacheEntry.IsMatch(inputProfile))
                {
                    resolvedProfile = profileCacheEntry.UpdatedProfile;
                    return true;
                }
            }
            resolvedProfile = (Obnevio.BatchProcessor.ConnectionProfile) null;
            return false;
        }
    }
}
