/*
 * Marks a method for application caching under a CacheKey. It carries a lifetime taken from
 * configuration and flags for clearing the cache, overriding the enable-cache setting and using
 * parameters.
 */
using System;

namespace Obnevio.QuickFields.Connection.Caching
{
    [AttributeUsage(System.AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public sealed class ApplicationCacheAttribute : Attribute
    {
        private const int defaultTimeSpan = 120;

        public CacheKey CacheKey { get; set; }

        public int TimeSpan { get; set; }

        public bool IsClearCacheEvent { get; set; }

        public bool OverrideEnableCacheSetting { get; set; }

        public bool UseParameters { get; set; }

        public ApplicationCacheAttribute(CacheKey cacheKey)
        {
            CacheKey = cacheKey;

            // A missing ApplicationServerTimeSpan setting reads as null, and Convert.ToInt32(null)
            // returns 0 without throwing, so the fallback of 120 applies only to a value that is
            // non-numeric or out of range.
            try
            {
                TimeSpan = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["ApplicationServerTimeSpan"]);
            }
            catch
            {
                TimeSpan = defaultTimeSpan;
            }
        }

        public ApplicationCacheAttribute(CacheKey cacheKey, bool isClearCacheEvent)
            : this(cacheKey)
        {
            IsClearCacheEvent = isClearCacheEvent;
        }
    }
}
