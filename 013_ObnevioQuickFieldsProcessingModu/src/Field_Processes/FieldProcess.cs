using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using Obnevio.Serialization;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using Obnevio.Project.Data;
using Obnevio.Project.Data.Runtime;
using Obnevio.Collections;
using System.Xml.Serialization;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Utilities;
using Obnevio.QuickFields.Connection.Utilities;

namespace Obnevio.QuickFields.ProcessingModule.Field_Processes
{
    /// <summary>
    /// Base for processes read from an XML definition and run against a data source when triggered.
    /// </summary>
    public abstract class FieldProcess
    {
        #region Constants

        private const string NameElement = "Name";
        private const string SourceElement = "SourceInformation";
        private const string TriggerElement = "DataProcessTrigger";
        private const string ActionElement = "DataOutputFieldProcessAction";

        private const string FieldsCustomTokenName = "Fields";
        private const string DataProcessColumnTokenPrefix = "Column";

        #endregion

        #region Properties

        public string Name { get; set; }

        public SourceInformation Source { get; private set; }

        public FieldProcessTrigger Trigger { get; private set; }

        public FieldProcessAction Action { get; private set; }

        #endregion

        #region Constructors

        public FieldProcess()
        {
            this.Trigger = new FieldProcessTrigger();
            this.Source = new SourceInformation();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads data in from the XML and stores it in the field process object.
        /// </summary>
        /// <param name="reader">The xml reader to parse from.</param>
        /// <exception cref="System.NullReferenceException">reader is null.</exception>
        public virtual void ReadXml(XmlReader reader)
        {
            // Name is optional and only read when the reader already sits on it.
            if (reader.Name == NameElement)
            {
                Name = reader.ReadElementString(NameElement);
            }

            // Everything else is skipped up to the source element; if none follows, Source,
            // Trigger and Action keep their defaults and Action stays null.
            if (reader.ReadToFollowing(SourceElement))
            {
                Source.ReadXml(reader);
                // Source, trigger and action are read in document order, each leaving the reader
                // on the next element.
                Trigger.ReadXml(reader);

                // The action type is chosen from the element name the reader is on after the
                // trigger.
                Action = CreateAction(reader.Name);
                Action.ReadXml(reader);
            }
        }

        /// <summary>
        /// Processes the downloaded data for a field process and returns the field(s) that should be set on the document.
        /// </summary>
        /// <param name="field">The fields that triggered the field process.</param>
        /// <param name="tokens">The collection of tokens.</param>
        /// <returns>A collection of field results.</returns>
        public abstract IEnumerable<ProcessFieldResult> ProcessField(Field field, IDictionary<string, object> tokens);

        /// <summary>
        /// The callback routine to resolve tokens with the form of %Field.FIELD_NAME%.
        /// </summary>
        /// <param name="match">The token parser match.</param>
        /// <param name="invariantTokenName">The invariant name of the token.</param>
        /// <param name="userData">user data to use when resolving tokens</param>
        /// <param name="tokenValue">When this method returns, contains the value of the token.</param>
        /// <returns>true if the token was resolved, false otherwise.</returns>
        protected virtual bool ResolveFieldToken(TokenParserMatch match, string invariantTokenName, object userData, out object tokenValue)
        {
            tokenValue = null;

            IDictionary<string, object> tokens = userData as IDictionary<string, object>;
            // Only tokens named Fields are handled here, compared without case; others return
            // false for the resolver to deal with.
            if (tokens != null && string.Equals(match.CustomTokenName, FieldsCustomTokenName, StringComparison.OrdinalIgnoreCase))
            {
                tokenValue = GetFieldTokenValue(match.CustomTokenValue, tokens);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Event callback for when field tokens are resolved using the TokenResolver base class. Stubbed out to allow derived classes to override.
        /// </summary>
        /// <param name="match">The TokenParserMatch that defines the found token.</param>
        /// <param name="name">The case-insensitive name of the token.</param>
        /// <param name="userData">A user object.</param>
        /// <param name="shouldResolve">When this method returns, contains true if the text should be resolved; false otherwise.</param>
        /// <returns>true if the callback was succesful; false otherwise.</returns>
        protected virtual bool ShouldResolveFieldToken(TokenParserMatch match, string name, object userData, out bool shouldResolve)
        {
            // Field tokens are resolved only when a token dictionary was supplied.
            shouldResolve = (userData != null);
            return true;
        }

        /// <summary>
        /// Resolves the result tokens from the database query.
        /// </summary>
        /// <param name="tokens">Collection of tokens.</param>
        /// <param name="results">The list of query results.</param>
        /// <param name="value">The output value with tokens.</param>
        /// <returns>The field value after resolving the tokens.</returns>
        protected string ResolveResultTokens(IDictionary<string, object> tokens, List<Pair<string, string>> results, object value, out bool verified)
        {
            verified = true;
            string rawValue = string.Empty;

            // For a collection value only its first entry is used, and only if the value is an
            // IList whose first item is a string; otherwise rawValue is empty or null.
            if (FieldValueUtility.IsCollectionValue(value) && (value as ICollection).Count > 0)
            {
                if (value is IList)
                {
                    rawValue = (value as IList)[0] as string;
                }
            }
            else
            {
                // A null value, as for an output field read without a Value element, gives an
                // empty string.
                rawValue = value == null ? string.Empty : value.ToString();
            }

            // Blank templates are returned unchanged without running the resolver.
            if (!string.IsNullOrWhiteSpace(rawValue))
            {
                Dictionary<string, object> userData = new Dictionary<string, object>();
                // The keys must match those read in ResolveResultTokens(match, ...).
                userData.Add("ColumnTokens", results);
                userData.Add("FieldTokens", tokens);

                using (TokenResolverEx parser = new TokenResolverEx(tokens))
                {
                    parser.CustomTokenCallback = ResolveResultTokens;
                    parser.CustomShouldResolveTokenCallback = ShouldResolveResultToken;
                    parser.UserData = userData;

                    string result = parser.ResolveTokens(rawValue);
                    // A null result from the resolver marks the field as unverified and is
                    // returned as an empty string.
                    if (result == null)
                    {
                        verified = false;
                    }
                    result = result ?? string.Empty;
                    return result;
                }
            }

            return rawValue;
        }

        /// <summary>
        /// The callback routine to resolve tokens with the form of %Column.COLUMN_NAME%.
        /// </summary>
        /// <param name="match">The token parser match.</param>
        /// <param name="invariantTokenName">The invariant name of the token.</param>
        /// <param name="userData">user data to use when resolving tokens</param>
        /// <param name="tokenValue">When this method returns, contains the value of the token.</param>
        /// <returns>true if the token was resolved, false otherwise.</returns>
        protected virtual bool ResolveColumnToken(TokenParserMatch match, string invariantTokenName, object userData, out object tokenValue)
        {
            var resultsCollection = userData as List<Pair<string, string>>;
            // Only Column tokens are handled, compared without case; column names themselves are
            // compared case-sensitively.
            if (string.Equals(match.CustomTokenName, DataProcessColumnTokenPrefix, StringComparison.OrdinalIgnoreCase))
            {
                if (resultsCollection != null)
                {
                    foreach (var pair in resultsCollection)
                    {
                        // The first pair with a matching name wins when the row repeats a column.
                        if (pair.First == match.CustomTokenValue)
                        {
                            tokenValue = pair.Second;
                            return true;
                        }
                    }
                }
                else
                {
                    // With no result row, a Column token resolves to empty instead of being left
                    // unresolved.
                    tokenValue = string.Empty;
                    return true;
                }
            }
            // A Column token naming a missing column also lands here and is reported as
            // unresolved.
            tokenValue = string.Empty;
            return false;
        }

        /// <summary>
        /// Event callback for when tokens are resolved using the TokenResolver base class. Stubbed out to allow derived classes to override.
        /// </summary>
        /// <param name="match">The TokenParserMatch that defines the found token.</param>
        /// <param name="name">The case-insensitive name of the token.</param>
        /// <param name="userData">A user object.</param>
        /// <param name="shouldResolve">When this method returns, contains true if the text should be resolved; false otherwise.</param>
        /// <returns>true if the callback was succesful; false otherwise.</returns>
        protected virtual bool ShouldResolveColumnToken(TokenParserMatch match, string name, object userData, out bool shouldResolve)
        {
            shouldResolve = true;
            return true;
        }

        /// <summary>
        /// The callback routine to resolve tokens with the form of %Field.FIELD_NAME% or %Column.COLUMN_NAME%.
        /// </summary>
        /// <param name="match">The token parser match.</param>
        /// <param name="invariantTokenName">The invariant name of the token.</param>
        /// <param name="userData">user data to use when resolving tokens</param>
        /// <param name="tokenValue">When this method returns, contains the value of the token.</param>
        /// <returns>true if the token was resolved, false otherwise.</returns>
        protected virtual bool ResolveResultTokens(TokenParserMatch match, string invariantTokenName, object userData, out object tokenValue)
        {
            var data = userData as Dictionary<string, object>;

            if (data != null)
            {
                // Field tokens are tried before Column tokens; each callback only accepts its own
                // prefix.
                if (ResolveFieldToken(match, invariantTokenName, (data["FieldTokens"]), out tokenValue))
                {
                    return true;
                }
                else if (ResolveColumnToken(match, invariantTokenName, data["ColumnTokens"], out tokenValue))
                {
                    return true;
                }
            }
            tokenValue = string.Empty;
            return false;
        }

        /// <summary>
        /// Event callback for when field tokens are resolved using the TokenResolver base class. Stubbed out to allow derived classes to override.
        /// </summary>
        /// <param name="match">The TokenParserMatch that defines the found token.</param>
        /// <param name="name">The case-insensitive name of the token.</param>
        /// <param name="userData">A user object.</param>
        /// <param name="shouldResolve">When this method returns, contains true if the text should be resolved; false otherwise.</param>
        /// <returns>true if the callback was succesful; false otherwise.</returns>
        protected virtual bool ShouldResolveResultToken(TokenParserMatch match, string name, object userData, out bool shouldResolve)
        {
            shouldResolve = true;
            return true;
        }

        /// <summary>
        /// Gets the value of a field's token in the collection.
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="tokens"></param>
        /// <returns></returns>
        protected object GetFieldTokenValue(string fieldName, IDictionary<string, object> tokens)
        {
            // Field tokens are stored under keys of the form "_Field.NAME_", so a field named
            // Total is looked up as "_Field.Total_".
            var tokenName = "_Field." + fieldName + "_";
            if (tokens.ContainsKey(tokenName))
            {
                var value = tokens[tokenName];
                var stringValue = value as string;
                // Only a single-item collection has its tokens resolved; larger collections are
                // returned as stored.
                if (stringValue == null && value is ICollection && ((ICollection)value).Count == 1)
                {
                    //Resolve tokens in an existing list of strings using exiting runtimeTokens.
                    var arrayList = new ArrayList(value as ICollection);
                    TokenResolver tokenResolver = null;
                    List<object> resolvedCollection = new List<object>();
                    foreach (object item in arrayList)
                    {
                        if (item is string && TokenResolver.ContainsTokens((string)item))
                        {
                            if (tokenResolver == null)
                            {
                                tokenResolver = new TokenResolver(tokens);
                            }
                            resolvedCollection.Add(tokenResolver.ResolveTokens((string)item));
                        }
                        else
                        {
                            resolvedCollection.Add(item);
                        }
                    }

                    // If no item held tokens the original collection is returned instead of the
                    // copy.
                    if (tokenResolver != null)
                    {
                        return resolvedCollection.ToArray();
                    }
                }
                else if (stringValue != null && TokenResolver.ContainsTokens(stringValue))
                {
                    using (var tokenResolver = new TokenResolver(tokens))
                    {
                        return tokenResolver.ResolveTokens(stringValue);
                    }
                }
                return value;
            }
            else
            {
                // A field with no token returns null, which callers pass to
                // FieldValueUtility.IsEmpty.
                return null;
            }
        }

        private FieldProcessAction CreateAction(string actionName)
        {
            // Any action element other than these two stops the whole definition from loading.
            if (actionName == "DataVerificationProcessAction")
            {
                return new FieldVerificationProcessAction();
            }
            else if (actionName == ActionElement)
            {
                return new OutputFieldProcessAction();
            }
            else
            {
                throw new ArgumentOutOfRangeException("actionName");
            }
        }

        #endregion
    }
}
