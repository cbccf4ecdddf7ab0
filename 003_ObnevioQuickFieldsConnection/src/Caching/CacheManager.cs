using System;
using System.Runtime.Caching;

namespace Obnevio.QuickFields.Connection.Caching
{
    /// <summary>
    /// Provides methods for adding and retrieving items from the cache
    /// </summary>
    public sealed class CacheManager : ICacheManager
    {
        /// <summary>
        /// Uses the process-wide default cache, so every CacheManager instance shares the same
        /// entries.
        /// </summary>
        static readonly ObjectCache TheCache = MemoryCache.Default;

        /// <summary>
        /// Gets or sets the default lifetime in which items will be cached in seconds
        /// </summary>
        public int DefaultLifetime { get; set; }

        /// <summary>
        /// Creates an instance of the cache manager
        /// </summary>
        public CacheManager()
        {
            //default lifetime is 30 minutes
            DefaultLifetime = 30 * 60;
        }

        public long Count
        {
            get
            {
                return TheCache.GetCount();
            }
        }

        public object this[string key]
        {
            get
            {
                ValidateKey(key);

                // Reads MemoryCache.Default directly, which is the same store as TheCache.
                return MemoryCache.Default[key];
            }
        }

        public bool Contains(string key)
        {
            ValidateKey(key);
            return TheCache.Contains(key);
        }

        /// <summary>
        /// Gets a cached item from the cache
        /// </summary>
        /// <param name="key">The cached item's key</param>
        /// <returns>The cached item</returns>
        public object GetData(string key)
        {
            ValidateKey(key);
            return TheCache.Get(key);
        }

        /// <summary>
        /// Removes an item from the cache
        /// </summary>
        /// <param name="key">The cached item's key</param>
        public void Remove(string key)
        {
            // Key checking happens inside the lock, so an invalid key throws while holding it.
            lock (TheCache)
            {
                // validate args
                ValidateKey(key);

                // remove the item
                TheCache.Remove(key);
            }
        }

        /// <summary>
        /// Sets the value of a cache item using the default cache lifetime
        /// </summary>
        /// <param name="key">The cached item's key</param>
        /// <param name="value"></param>
        public void SetData(string key, object value)
        {
            SetData(key, value, DefaultLifetime, null);
        }

        /// <summary>
        /// Sets the value of a cached item and uses the specified cache lifetime
        /// </summary>
        /// <param name="key">The cached item's key</param>
        /// <param name="value"></param>
        /// <param name="lifetimeInSeconds">The cached item's cache time in seconds</param>
        public void SetData(string key, object value, int lifetimeInSeconds)
        {
            SetData(key, value, lifetimeInSeconds, null);
        }

        /// <summary>
        /// Sets the value of a cached item and uses the specified cache lifetime
        /// </summary>
        /// <param name="key">The cached item's key</param>
        /// <param name="value"></param>
        /// <param name="lifetimeInSeconds">The cached item's cache time in seconds</param>
        /// <param name="dependencyKey">Related cache entry as another dependency</param>
        public void SetData(string key, object value, int lifetimeInSeconds, string dependencyKey)
        {
            ValidateKey(key);

            CacheItemPolicy policy = null;
            // Zero or a negative lifetime leaves the policy null, so the entry gets no sliding
            // expiration. For example, 1800 keeps the entry for 30 minutes after its last access.
            if (lifetimeInSeconds > 0)
            {
                policy = new CacheItemPolicy()
                {
                    SlidingExpiration = TimeSpan.FromSeconds(lifetimeInSeconds)
                };
            }

            // Ties the entry to another key, so changing or removing that key evicts this entry as
            // well.
            if (!string.IsNullOrWhiteSpace(dependencyKey))
            {
                // A dependency still needs a policy even when there is no expiration.
                if (policy == null)
                    policy = new CacheItemPolicy();
                policy.ChangeMonitors.Add(TheCache.CreateCacheEntryChangeMonitor(new string[] { dependencyKey }));
            }

            // Only Set and Remove are locked; reads are not locked.
            lock (TheCache)
            {
                TheCache.Set(key, value, policy);
            }
        }

        /// <summary>
        /// Null throws ArgumentNullException and an empty key throws ArgumentException. A key made
        /// only of whitespace is allowed.
        /// </summary>
        private void ValidateKey(string key)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            else if (key == string.Empty)
                throw new ArgumentException("key");
        }
    }
}
