/*
 * Wraps a page's TokenDictionary for scripts and upper-cases every name with ToUpperInvariant
 * before any read or write, so script callers may use any casing. Each write calls MarkModified to
 * flag the change. A snapshot of the names present at construction guards RemoveToken, which
 * deletes only tokens added afterwards.
 */
using System;
using System.Collections.Generic;

using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.QuickFields.ComponentModel;

namespace Obnevio.QuickFields.Scripting.ComponentModel
{
    internal class QFTokens : BaseScriptObject, IQFTokens
    {
        TokenDictionary tokens;
        //List of names of the tokens that were present in the document on load
        private List<string> originalKeys;

        internal QFTokens(TokenDictionary tokens)
        {
            this.tokens = tokens;
            //There should never be a case when a token within a page is removed then re-added, so we track this to prevent mishaps
            originalKeys = new List<string>(this.tokens.TokenNames);
        }

        /// <summary>
        /// Copies the names into a new array, so changing the returned array doesn't touch the
        /// dictionary.
        /// </summary>
        public string[] TokenNames
        {
            // Returns all tokens currently in the document
            get
            {
                return new List<string>(tokens.TokenNames).ToArray();
            }
        }

        /// <summary>
        /// Setting through the indexer adds the token when it is missing, the same as ChangeToken
        /// with addIfNotFound true.
        /// </summary>
        public object this[string tokenName]
        {
            get { return this.GetTokenValue(tokenName); }
            set { this.ChangeToken(tokenName, value, true); }
        }

        /// <summary>
        /// Overwrites any existing value stored under the upper-cased name.
        /// </summary>
        public void AddToken(string tokenName, object newValue)
        {
            tokenName = tokenName.ToUpperInvariant();

            tokens[tokenName] = newValue;
            this.MarkModified();
        }

        public bool ChangeToken(string tokenName, object newValue)
        {
            return ChangeToken(tokenName, newValue, true);
        }

        /// <summary>
        /// With addIfNotFound false, an absent name returns false and leaves both the dictionary
        /// and the modified flag untouched.
        /// </summary>
        public bool ChangeToken(string tokenName, object newValue, bool addIfNotFound)
        {
            tokenName = tokenName.ToUpperInvariant();

            if (addIfNotFound || tokens.ContainsToken(tokenName))
            {
                tokens[tokenName] = newValue;

                this.MarkModified();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Names in the construction snapshot are skipped without error, so a token present at load
        /// can't be removed; only tokens added later can.
        /// </summary>
        public void RemoveToken(string tokenName)
        {
            tokenName = tokenName.ToUpperInvariant();

            if (!originalKeys.Contains(tokenName))
            {
                tokens.Remove(tokenName);
                this.MarkModified();
            }
        }

        /// <summary>
        /// A missing token returns null rather than throwing, while a null name throws on
        /// ToUpperInvariant.
        /// </summary>
        public object GetTokenValue(string tokenName)
        {
            tokenName = tokenName.ToUpperInvariant();
            object value;
            // Like the writers, this lookup upper-cases the name.
            if (tokens.TryGetValue(tokenName, out value))
            {
                return value;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// A null verification state from the dictionary counts as verified, so a token with no
        /// recorded state returns true.
        /// </summary>
        public bool IsTokenVerified(string tokenName)
        {
            tokenName = tokenName.ToUpperInvariant();
            bool? isVerified = tokens.IsTokenVerified(tokenName);
            if (isVerified == null)
            {
                return true;
            }
            return isVerified.GetValueOrDefault();
        }

        public void SetTokenVerification(string tokenName, bool isVerified)
        {
            tokenName = tokenName.ToUpperInvariant();
            tokens.SetTokenVerification(tokenName, isVerified);
            this.MarkModified();
        }

        public byte GetTokenConfidence(string tokenName)
        {
            tokenName = tokenName.ToUpperInvariant();
            return tokens.GetConfidence(tokenName);
        }

        public void SetTokenConfidence(string tokenName, byte confidence)
        {
            tokenName = tokenName.ToUpperInvariant();
            tokens.SetConfidence(tokenName, confidence);
            this.MarkModified();
        }
    }
}
