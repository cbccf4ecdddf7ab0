using Obnevio.RepositoryAccess;
using Obnevio.QuickFields.Connection;
using System;
using Obnevio.QuickFields.Connection.Models.Application;
using Obnevio.QuickFields.Connection.Utilities;

namespace Obnevio.QuickFields.RepositoryAccess
{
    /// <summary>
    /// A static class to resolve tokens and retur a final value.
    /// </summary>
    public static class TokenUtility
    {
        /// <summary>
        /// Resolve tokens in a string.
        /// </summary>
        /// <param name="tokenResolver">An instance of a <see cref="TokenResolver"/> object.</param>
        /// <param name="oldValue">The string we are resolving tokens in.</param>
        /// <param name="entry">The entry to resolve to.</param>
        /// <returns>A new value based on resolution.</returns>
        public static string ResolveTokens(this TokenResolver tokenResolver, string oldValue, DocumentInfo entry)
        {
            // Only tokens starting with "Field." are filled in from the entry; any other token is
            // left for the resolver to handle on its own.
            var tokens = TokenParser.RetrieveTokens(oldValue);
            var fieldPrefix = "Field.";
            int fieldPrefixLength = fieldPrefix.Length;
            foreach (var token in tokens)
            {
                string tokenName = token.TokenName;
                if (tokenName.StartsWith(fieldPrefix))
                {
                    // For example, "Field.Invoice" gives the field name "Invoice".
                    string fieldName = tokenName.Substring(fieldPrefixLength, tokenName.Length - fieldPrefixLength);
                    // Existence is checked on the full "Field." name, the name the token is
                    // added under, so a token the resolver already holds is kept.
                    if (!tokenResolver.HasToken(tokenName))
                    {
                        // A value that is not a string, such as a multi-value field, becomes null.
                        string fieldValue = entry.GetFieldValues()[fieldName] as string;
                        tokenResolver.AddToken(tokenName, fieldValue);
                    }
                }
            }

            return tokenResolver.ResolveTokens(oldValue);
        }
    }
}
