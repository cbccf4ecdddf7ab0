/*
 * Wraps one stored configuration item (a session, workspace or batch workspace) for display in a
 * list of items to open. Name, description, type flags and modified date are read from the wrapped
 * item on each access. Dates are converted to local time. Setting LastAccessDate also places the
 * item in a RecentInterval bucket. Both constructors go through that setter, so the bucket is
 * filled as soon as the object exists.
 */
using Obnevio.QuickFields.Configuration;
using Microsoft.Practices.Prism.Mvvm;
using System;
namespace Obnevio.QuickFields.Scanning.ViewModels
{
    public class OpenItemViewModel : BindableBase
    {
        /// <summary>
        /// Source of every displayed value except the access date and batch count; assigned only in
        /// the constructors.
        /// </summary>
        private readonly ConfigurationItem configItem;
        /// <summary>
        /// Holds local time and is written only by the LastAccessDate setter, which keeps
        /// RecentInterval in step with it.
        /// </summary>
        private DateTime? lastAccessDate;
        /// <summary>
        /// The three flags test one ConfigurationType value, so at most one is true, and all are
        /// false for any other type.
        /// </summary>
        public bool IsSession => configItem.ConfigurationType == ConfigurationType.Session;
        public bool IsWorkspace => configItem.ConfigurationType == ConfigurationType.Workspace;
        public bool IsBatchWorkspace => configItem.ConfigurationType == ConfigurationType.BatchWorkspace;

        public string Name
        {
            get
            {
                return configItem.Name;
            }
        }

        public string Description
        {
            get
            {
                // An empty description is turned into null, so callers see a single "no
                // description" value.
                if (!string.IsNullOrEmpty(configItem.Description))
                    return configItem.Description;
                return null;
            }
        }

        public DateTime? LastAccessDate
        {
            get
            {
                return lastAccessDate;
            }
            // DateTime.ToLocalTime leaves a Local value unchanged and treats an Unspecified one as
            // UTC. RecentInterval is recomputed on each assignment, including null.
            internal set
            {
                if (value.HasValue)
                    lastAccessDate = value.Value.ToLocalTime();
                else
                    lastAccessDate = null;

                CalculateRecentInterval();
            }
        }

        public DateTime LastModifiedDate
        {
            get
            {
                return configItem.LastModified.ToLocalTime();
            }
        }

        /// <summary>
        /// Computed against the clock only when LastAccessDate is assigned, so it does not move on
        /// as time passes.
        /// </summary>
        public RecentInterval RecentInterval
        {
            get;
            private set;
        }

        /// <summary>
        /// Not set here and defaults to 0.
        /// </summary>
        public int BatchDocumentCount { get; internal set; }

        internal ConfigurationItem ConfigurationItem
        {
            get
            {
                return configItem;
            }
        }

        public OpenItemViewModel(ConfigurationItem configItem)
        {
            this.configItem = configItem;
            // Assigning through the property rather than the field is what computes RecentInterval
            // at construction.
            LastAccessDate = this.configItem.LastAccessed != null ? this.configItem.LastAccessed.Value : (DateTime?)null;
        }

        public OpenItemViewModel(ConfigurationItem configItem, DateTime lastAccessDate)
        {
            this.configItem = configItem;
            LastAccessDate = lastAccessDate;
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Buckets the access by whole days elapsed, plus the day of the month for Today and
        /// Yesterday. For example, an access at 23:00 yesterday checked at 08:00 gives Days 0, but
        /// the day differs, so it falls to the second branch and becomes Yesterday. Anything 60 or
        /// more days old stays None.
        /// </summary>
        private void CalculateRecentInterval()
        {
            // Starting from None covers a null date and ages past every branch.
            RecentInterval = RecentInterval.None;

            if (LastAccessDate.HasValue)
            {
                DateTime now = DateTime.Now;
                TimeSpan timeSpan = now - LastAccessDate.Value;

                if (timeSpan.Days < 1 && lastAccessDate.Value.Day == now.Day)
                    RecentInterval = RecentInterval.Today;
                else if (timeSpan.Days < 2 && lastAccessDate.Value.Day == now.Subtract(new TimeSpan(1, 0, 0, 0)).Day)
                    RecentInterval = RecentInterval.Yesterday;
                else if (timeSpan.Days < 7)
                    RecentInterval = RecentInterval.ThisWeek;
                else if (timeSpan.Days < 14)
                    RecentInterval = RecentInterval.LastWeek;
                else if (timeSpan.Days < 30)
                    RecentInterval = RecentInterval.ThisMonth;
                else if (timeSpan.Days < 60)
                    RecentInterval = RecentInterval.LastMonth;
            }
        }
    }
}
