/*
 * Buckets of recency, each tagged with a resource key for its display text and numbered upward
 * from the most recent.
 */
using Microsoft.Practices.Prism.Commands;

namespace Obnevio.QuickFields.Scanning.ViewModels
{
    public enum RecentInterval
    {
        [SRDescription("RecentInterval_Today")]
        Today = 1,

        [SRDescription("RecentInterval_Yesterday")]
        Yesterday = 2,

        [SRDescription("RecentInterval_ThisWeek")]
        ThisWeek = 3,

        [SRDescription("RecentInterval_LastWeek")]
        LastWeek = 4,

        [SRDescription("RecentInterval_ThisMonth")]
        ThisMonth = 5,

        [SRDescription("RecentInterval_LastMonth")]
        LastMonth = 6,

        /// <summary>
        /// None has int.MaxValue, so ordering by value puts it after every other bucket, and its
        /// text key is the Older one rather than one matching its name.
        /// </summary>
        [SRDescription("RecentInterval_Older")]
        None = int.MaxValue,
    }
}
