// Stands in for the local agent's single sign-on cache client (Obnevio.WebtoolsAgent.LfLoginCacheClient): the
// credentials the agent cached per directory-server address, here kept in this process.
using System;
using System.Collections.Generic;

namespace Obnevio.WebtoolsAgent
{
    public class LfLoginCacheClient : IDisposable
    {
        private static readonly Dictionary<string, List<CachedCredentials>> Cache = new Dictionary<string, List<CachedCredentials>>(StringComparer.OrdinalIgnoreCase);

        public static LfLoginCacheClient GetClient()
        {
            return new LfLoginCacheClient();
        }

        /// <summary>Caches credentials for an address, as the agent does after a user signs in.</summary>
        public static void AddCredentials(string stsUri, CachedCredentials credentials)
        {
            lock (Cache)
            {
                if (!Cache.ContainsKey(stsUri))
                {
                    Cache[stsUri] = new List<CachedCredentials>();
                }
                Cache[stsUri].Add(credentials);
            }
        }

        public List<CachedCredentials> GetCredentials(string stsUri)
        {
            lock (Cache)
            {
                List<CachedCredentials> list;
                return Cache.TryGetValue(stsUri, out list) ? new List<CachedCredentials>(list) : new List<CachedCredentials>();
            }
        }

        public void Dispose()
        {
        }
    }
}
