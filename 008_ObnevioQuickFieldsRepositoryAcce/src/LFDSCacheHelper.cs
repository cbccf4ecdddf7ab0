using Obnevio.LoginWinFormsUserControl;
using Obnevio.SecurityTokenService;
using Obnevio.WebtoolsAgent;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace Obnevio.QuickFields.RepositoryAccess
{
    /// <summary>LFDSCacheHelper class</summary>
    public class LFDSCacheHelper
    {
        /// <summary>Used to calculate lfds sts url.</summary>
        /// <param name="lfsHostName">The hostname of the LFS.</param>
        /// <param name="repositoryName">The repository name.</param>
        /// <param name="sourceApplication">The source application name.</param>
        /// <param name="lfsPort"> The port for the LFS.</param>
        /// <param name="isSecurePort"> Specify if the connection is using SSL.</param>
        /// <param name="cancellationToken">The cancellation token fo rthe LFDS request.</param>
        /// <returns>The LFDS sts uri.</returns>
        public static Uri GetLfdsStsUri(string lfsHostName, string repositoryName, string sourceApplication, int? lfsPort = null, bool? isSecurePort = null, CancellationToken cancellationToken = default)
        {
            if (lfsHostName == null)
                throw new ArgumentOutOfRangeException(nameof(lfsHostName));

            if (repositoryName == null)
                throw new ArgumentOutOfRangeException(nameof(repositoryName));

            // This blocks until the asynchronous lookup completes; failures come out wrapped in
            // AggregateException.
            var task = RepositoryAccessUtils.GetLfdsEmbeddedLoginUrlAsync(
                lfsHostName, lfsPort, isSecurePort, repositoryName, cancellationToken);
            var result = task.Result;
            return result.Item1;
        }

        /// <summary>Used to retrieve cached credentials.</summary>
        /// <param name="lfdsStsUri">The LFDS sts uri.</param>
        /// <param name="userName">The username of the user using QF.</param>
        /// <returns>A webtoolsAgent cached file to get the cached creds.</returns>
        public static CachedCredentials GetCachedCredentials(Uri lfdsStsUri, string userName)
        {
            if (lfdsStsUri == null) throw new ArgumentNullException(nameof(lfdsStsUri));
            var loginCacheClass = nameof(LfLoginCacheClient);
            var getCredentialsMethod = nameof(LfLoginCacheClient.GetCredentials);
            try
            {
                using (var loginCacheClient = CreateLfLoginCacheClient())
                {
                    if (loginCacheClient != null)
                    {
                        // Credentials are looked up by the absolute form of the STS address.
                        var cacheList = loginCacheClient.GetCredentials(lfdsStsUri.AbsoluteUri);
                        cacheList = cacheList ?? new List<CachedCredentials>();
                        Trace.TraceInformation($"{loginCacheClass}.{getCredentialsMethod}({lfdsStsUri}) returned {cacheList.Count} {nameof(CachedCredentials)}.");
                        if (cacheList.Count > 0)
                        {
                            // The username comparison is exact and case-sensitive; with no match
                            // the method returns null.
                            return cacheList.FirstOrDefault(cc =>
                            {
                                return string.Equals(cc.AccountProperties?.UserName, userName);
                            });
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Trace.TraceError($"{loginCacheClass}.{getCredentialsMethod}() Error: {e}");
            }
            return null;
        }

        /// <summary>
        /// Returns null both when no client is available and when getting one fails.
        /// </summary>
        private static LfLoginCacheClient CreateLfLoginCacheClient()
        {
            try
            {
                var ret = LfLoginCacheClient.GetClient();
                if (ret == null)
                {
                    Trace.TraceWarning($"{nameof(LfLoginCacheClient)}.{nameof(LfLoginCacheClient.GetClient)}() returned null.");
                    return null;
                }
                return ret;
            }
            catch (Exception e)
            {
                Trace.TraceError($"{nameof(LfLoginCacheClient)}.{nameof(LfLoginCacheClient.GetClient)}() Error {e}");
                return null;
            }
        }
    }
}
