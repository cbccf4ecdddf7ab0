/*
 * Pairs the identity of a connection profile before an update with a copy of the profile after it.
 * The constructor keeps only Server, Repository and User from the original, so later edits to that
 * object do not change matching. SetUpdatedProfile stores a fresh copy made through Assign, and
 * UpdatedProfile stays null until it is called.
 */
using Obnevio.BatchProcessor;

namespace Obnevio.QuickFields.MetadataUpdater.Updaters
{
    public class ProfileCacheEntry
    {

        private Obnevio.BatchProcessor.ConnectionProfile preupdatedProfile;
        private Obnevio.BatchProcessor.ConnectionProfile updatedProfile;

        public ProfileCacheEntry(Obnevio.BatchProcessor.ConnectionProfile originalProfile)
        {
            this.preupdatedProfile = new Obnevio.BatchProcessor.ConnectionProfile();
            this.preupdatedProfile.Server = originalProfile.Server;
            this.preupdatedProfile.Repository = originalProfile.Repository;
            this.preupdatedProfile.User = originalProfile.User;
        }

        public Obnevio.BatchProcessor.ConnectionProfile UpdatedProfile => this.updatedProfile;

        public void SetUpdatedProfile(Obnevio.BatchProcessor.ConnectionProfile updatedProfile)
        {
            this.updatedProfile = new Obnevio.BatchProcessor.ConnectionProfile();
            this.updatedProfile.Assign(updatedProfile);
        }

        /// <summary>
        /// All three fields are compared ignoring case. For example, Server "SRV1" matches "srv1".
        /// Two null values compare equal.
        /// </summary>
        public bool IsMatch(Obnevio.BatchProcessor.ConnectionProfile profile) => string.Compare(profile.Server, this.preupdatedProfile.Server, true) == 0 && string.Compare(profile.Repository, this.preupdatedProfile.Repository, true) == 0 && string.Compare(profile.User, this.preupdatedProfile.User, true) == 0;
    }
}
