// Stands in for the batch-processing engine's SDK: Obnevio.BatchProcessor.ComponentModel.BPTokenResolver,
// a token resolver over an engine token manager or a token map.
using System.Collections.Generic;
using Interop.BPINTERFACES10Lib;

namespace Obnevio.BatchProcessor.ComponentModel
{
    public class BPTokenResolver : TokenResolver
    {
        private readonly IBPTokenManager tokenManager;

        public BPTokenResolver(IBPTokenManager tokenManager)
        {
            this.tokenManager = tokenManager;
        }

        public BPTokenResolver(IDictionary<string, object> tokens)
            : base(tokens)
        {
        }

        protected override bool TryGetTokenValue(string name, out object value)
        {
            if (tokenManager != null)
            {
                value = null;
                if (!tokenManager.IsToken(name))
                {
                    return false;
                }

                IBPToken token = tokenManager.GetToken(name);
                value = token.TokenValueEx ?? token.TokenValue;
                return true;
            }

            return base.TryGetTokenValue(name, out value);
        }
    }
}
