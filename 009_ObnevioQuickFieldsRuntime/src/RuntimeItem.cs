using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using CS4 = System.Threading.Tasks.Dataflow;
using System.Globalization;
using System.Collections;
using Obnevio.QuickFields.Runtime;

namespace Obnevio.QuickFields.Runtime
{
    /// <summary>
    /// Represents an item in the Quick Field execution flow. Serves as the base class for <see cref="RuntimeDocument"/> and <see cref="RuntimePage"/>
    /// </summary>
    public abstract class RuntimeItem
    {
        private static FlushEvent flushEvent = new FlushEvent();
        private ConcurrentSet<RuntimeToken> runtimeTokens;
        private List<RuntimeMessage> messages;
        /// <summary>
        /// Starts at -2 and is only read or written through IdentificationIndex; nothing in this
        /// type assigns it a meaning.
        /// </summary>
        private int idIndex = -2;
        #region Properties

        internal int IdentificationIndex
        {
            get
            {
                return this.idIndex;
            }
            set
            {
                this.idIndex = value;
            }
        }

        /// <summary>
        /// Gets or sets the ID. Used to distinguish between documents and pages and must be unique between documents
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// Gets the messages.
        /// </summary>
        public List<RuntimeMessage> Messages
        {
            get { return this.messages; }
        }

        /// <summary>
        /// Gets the flush event.
        /// </summary>
        public static FlushEvent FlushSignal
        {
            get { return flushEvent; }
        }

        /// <summary>
        /// Returns true if this is a <see cref="RuntimeDocument"/>
        /// </summary>
        public bool IsDocument
        {
            get { return this is RuntimeDocument; }
        }

        /// <summary>
        /// Returns true if this is a <see cref="RuntimePage"/>
        /// </summary>
        public bool IsPage
        {
            get { return this is RuntimePage; }
        }

        /// <summary>
        /// Returns true if this is a <see cref="FlushEvent"/>
        /// </summary>
        public bool IsFlushSignal
        {
            get { return this is FlushEvent; }
        }

        #endregion

        #region Internal Variables

        internal const string TokenManagerTag = "TokenManager";
        internal const string TokenTag = "Token";
        internal const string NameAttr = "Name";

        internal const string StatusMessagesTag = "StatusMessages";
        internal const string StatusMessageTag = "StatusMessage";
        internal const string MessageTag = "Message";
        internal const string MessageTypeAttr = "MessageType";
        internal const string ProcessAttr = "ProcessName";

        internal const string TokenTypeAttr = "TokenType";

        internal const string DataTypeAttr = "DataType";
        internal const string DataTag = "Data";
        #endregion

        /// <summary>
        /// Initializes a new instance of runtime item.
        /// </summary>
        protected RuntimeItem()
        {
            // TokenComparer decides when two tokens count as the same entry, so Contains and
            // Remove in AddRuntimeToken follow its rules rather than reference equality.
            this.runtimeTokens = new ConcurrentSet<RuntimeToken>(new TokenComparer());
            this.messages = new List<RuntimeMessage>();
        }
        
        #region Get Values

        /// <summary>
        /// Returns true if the token has been set on this page. This method ignores token scope.
        /// </summary>
        /// <param name="name">The name of the token.</param>
        /// <returns>True if a token with that name has been set and is not hidden, false otherwise.</returns>
        public bool ContainsToken(string name)
        {
            // Hidden tokens are stored but behave as absent here, as they do in GetToken and
            // GetTokens.
            return this.runtimeTokens.Any(t => t.Name == name && !t.IsHiddenToken);
        }
        /// <summary>
        /// Gets the value of a token set on the current document or page. 
        /// </summary>
        /// <param name="name">The name of the token. Token names are case-sensitive.</param>
        /// <returns>The value of the token if one is found. Returns null if no token with the provided name has been set for this document or page.</returns>
        public object GetToken(string name)
        {
            // The null check guards the lookup itself; a hidden token found by name still yields
            // null rather than falling through to another token.
            RuntimeToken foundToken = this.runtimeTokens.FirstOrDefault(t => t != null && t.Name == name);
            if (foundToken == null || foundToken.IsHiddenToken)
            {
                return null;
            }
            return foundToken.Value;
        }
        #endregion

        #region Set Value
        /// <summary>
        /// Sets the token on the current document or page. If a token of the same name already exists it is replaced,
        /// or left unchanged when replaceExistingToken is false.
        /// </summary>
        /// <param name="name">The name of the token to set.</param>
        /// <param name="value">The value of the token to set.</param>
        /// <param name="isAggregate">True if the token is multi-valued and false if the token is single valued.</param>
        /// <param name="isDocumentToken">True if the token should be available on all pages of a document and false otherwise.</param>
        /// <param name="replaceExistingToken">True if the token should replace a previously set token of the same name. If true, isAggregate is true and the existing token is an aggregated token, the current value
        /// will be appended to the existing value.</param>
        public void SetToken(string name, object value, bool isAggregate = false, bool isDocumentToken = false, bool replaceExistingToken = true,
            bool isHidden = false, bool isProcessToken = false, string documentClass = null, string dataType = null)
        {
            // If any null token is present, the call does nothing at all, so no token can be added
            // or replaced on this item.
            if (this.runtimeTokens.Any(t => t == null))
            {
                return;
            }
            // Lookup is by exact, case-sensitive name, and only the first match is used.
            RuntimeToken foundToken = this.runtimeTokens.FirstOrDefault(t => t.Name == name);
            if (foundToken == null)
            {
                // For a new token the aggregate flag is set when isAggregate is true or the value
                // is an ICollection.
                RuntimeToken newToken = new RuntimeToken(name, value, isDocumentToken, isAggregate || value is ICollection, isProcessToken, isHidden, documentClass, false);
                newToken.DataType = dataType == null ? String.Empty : dataType;
                AddRuntimeToken(newToken);
            }
            else if (replaceExistingToken)
            {
                // The old token is removed before the new one is built, so the flags of the
                // replacement come only from the arguments.
                this.runtimeTokens.Remove(foundToken);
                RuntimeToken newToken;
                // Values are combined only when both the caller and the existing token mark it
                // aggregate. For example, existing [a, b] plus c gives [a, b, c].
                if (isAggregate && foundToken.IsAggregatedToken)
                {
                    newToken = new RuntimeToken(name, AggregateValue(foundToken.Value, value), isDocumentToken, isAggregate, isProcessToken, isHidden, documentClass, false);
                }
                else
                {
                    newToken = new RuntimeToken(name, value, isDocumentToken, isAggregate, isProcessToken, isHidden, documentClass, false);
                }
                newToken.DataType = dataType == null ? String.Empty : dataType;
                AddRuntimeToken(newToken);
            }
        }

        internal void SetToken(RuntimeToken token, bool replace = false)
        {
            // The default replace is false, so an existing token with the same name is kept unless
            // the caller asks otherwise.
            SetToken(token.Name, token.Value, token.IsAggregatedToken, token.IsDocumentToken, replace, token.IsHiddenToken, token.IsProcessToken, token.DocumentClass, token.DataType);
        }

        internal IEnumerable<RuntimeToken> GetInternalTokens()
        {
            return this.runtimeTokens;
        }

        internal IEnumerable<RuntimeToken> GetProcessTokens()
        {
            return this.runtimeTokens.Where(tok => tok.IsProcessToken && !tok.IsHiddenToken);
        }

        /// <summary>
        /// Gets all tokens on this page or document that are not hidden.
        /// </summary>
        /// <param name="documentClass">The name of the documentclass to filter by. If this value is null no filter will be applied.</param>
        /// <returns>The names and values of all tokens on the page</returns>
        public Dictionary<string, object> GetTokens(string documentClass = null)
        {
            Dictionary<string, object> pageTokens = new Dictionary<string, object>();
            foreach (RuntimeToken token in this.runtimeTokens)
            {
                // A null or empty filter, or a token without a class, matches every document
                // class.
                if (String.IsNullOrEmpty(documentClass) || String.IsNullOrEmpty(token.DocumentClass) || documentClass.Equals(token.DocumentClass))
                {
                    if (!token.IsHiddenToken)
                    {
                        // Several tokens may share a name, for example with different document
                        // classes; the one enumerated last wins.
                        if (!pageTokens.ContainsKey(token.Name))
                        {
                            pageTokens.Add(token.Name, token.Value);
                        }
                        else
                        {
                            pageTokens[token.Name] = token.Value;
                        }
                    }
                }
            }
            return pageTokens;
        }

        /// <summary>
        /// Gets the names of tokens that are marked unverified, each formatted as %(Name).
        /// </summary>
        public virtual IEnumerable<string> GetUnverifiedTokenNames()
        {
            return this.runtimeTokens.Where(t => t.IsUnverified)
                    .Select(r => "%(" + r.Name + ")");
        }

        #endregion


        #region INTERNAL FOR RUNTIME USE
        #region Load
        internal bool ReadTokens(XmlReader reader, string documentClass, bool isSingleDocumentProcessing)
        {
            // An empty TokenManager element returns false, the same as a missing one.
            if (reader.ReadToFollowing(TokenManagerTag) && !reader.IsEmptyElement)
            {
                List<RuntimeToken> tokensFound = new List<RuntimeToken>();
                reader.Read();
                // The loop ends at the first sibling that is not a Token element, and the name
                // match ignores case.
                while (reader.Name.Equals(TokenTag, StringComparison.InvariantCultureIgnoreCase))
                {
                    TokenType tokenType = TokenType.TokenTypeUndefined;
                    string tokenName = reader.GetAttribute(NameAttr);

                    string tokenTypeString = reader.GetAttribute(TokenTypeAttr);
                    string dataType = reader.GetAttribute(DataTypeAttr);
                    bool isBoolType = dataType != null && dataType.Equals("Bool", StringComparison.InvariantCultureIgnoreCase);

                    string status = reader.GetAttribute("Status");
                    bool isUnverified = status != null && status.Equals("Unverified", StringComparison.CurrentCultureIgnoreCase);

                    if (!String.IsNullOrEmpty(tokenTypeString))
                    {
                        // TokenType is a flag set stored as an integer; a value that is not
                        // numeric throws here.
                        tokenType = (TokenType)Convert.ToInt32(tokenTypeString);
                    }
                    RuntimeToken foundToken = null;
                    if (tokenType.HasFlag(TokenType.TokenTypeMultiValued))
                    {
                        List<object> objects = new List<object>();
                        // ReadElementContentAsString moves the reader past each Data element, so
                        // the loop advances by itself until it reaches the closing Token tag.
                        if (reader.ReadToDescendant(DataTag))
                        {
                            while (reader.Name.Equals(DataTag))
                            {
                                if (isBoolType)
                                {
                                    objects.Add(GetDataAsBoolean(reader));
                                }
                                else
                                {
                                    objects.Add(reader.ReadElementContentAsString());
                                }
                            }
                        }
                        foundToken = new RuntimeToken(tokenName, objects, tokenType.HasFlag(TokenType.TokenTypeDocument), tokenType.HasFlag(TokenType.TokenTypeAppendToValue), tokenType.HasFlag(TokenType.TokenTypeProcess), false, documentClass, isUnverified);
                        // A self-closing Token with no Data children is left with a plain Read;
                        // otherwise its end tag has to be consumed before the next sibling.
                        if (reader.IsEmptyElement)
                        {
                            reader.Read();
                        }
                        else
                        {
                            reader.ReadEndElement();
                        }
                    }
                    else
                    {
                        // Single-valued tokens take their aggregate flag from the AppendToValue
                        // bit, and reading the content moves the reader to the next token.
                        foundToken = new RuntimeToken(tokenName, isBoolType ? (object)GetDataAsBoolean(reader) : reader.ReadElementString(),
                                                      tokenType.HasFlag(TokenType.TokenTypeDocument),
                                                      tokenType.HasFlag(TokenType.TokenTypeAppendToValue),
                                                      tokenType.HasFlag(TokenType.TokenTypeProcess), isHiddenToken: false,
                                                      documentClass: documentClass, isUnverified: isUnverified);
                    }
                    foundToken.DataType = dataType;
                    tokensFound.Add(foundToken);
                }
                // Tokens are added only after the whole list has been parsed, so a parse exception
                // leaves this item unchanged.
                foreach (RuntimeToken token in tokensFound)
                {
                    AddRuntimeToken(token, isSingleDocumentProcessing);
                }
                return true;
            }
            return false;
        }

        internal bool LoadMessagesFromFile(string messageFile, string documentClass)
        {
            bool returnValue = false;
            if (!string.IsNullOrEmpty(messageFile) && File.Exists(messageFile))
            {

                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreWhitespace = true;
                settings.IgnoreComments = true;
                // CheckCharacters is off, so invalid XML characters in message text do not stop
                // the read.
                settings.CheckCharacters = false;
                using (XmlReader readStatusMessageFile = XmlReader.Create(messageFile, settings))
                {

                    if (readStatusMessageFile.ReadToFollowing(StatusMessagesTag) && !readStatusMessageFile.IsEmptyElement)
                    {
                        readStatusMessageFile.Read();
                        while (readStatusMessageFile.Name.Equals(StatusMessageTag, StringComparison.InvariantCultureIgnoreCase))
                        {
                            string messageTypeString = readStatusMessageFile.GetAttribute(MessageTypeAttr); //MessageType = 0,1,2
                            string process = readStatusMessageFile.GetAttribute(ProcessAttr);
                            // The reader steps into the StatusMessage element, reads its Message
                            // child, and ReadEndElement then closes the StatusMessage.
                            readStatusMessageFile.Read();
                            string messageText = readStatusMessageFile.ReadElementString();
                            RuntimeMessageType messageType = RuntimeMessageType.Information;
                            // A missing MessageType attribute throws here. Values other than "1"
                            // or "2" map to Information.
                            if (messageTypeString.Equals("1", StringComparison.InvariantCulture))
                            {
                                messageType = RuntimeMessageType.Error;
                            }
                            else if (messageTypeString.Equals("2", StringComparison.InvariantCulture))
                            {
                                messageType = RuntimeMessageType.Warning;
                            }
                            // Messages with empty text are skipped, but the element is still
                            // consumed.
                            if (!String.IsNullOrEmpty(messageText))
                            {
                                this.messages.Add(new RuntimeMessage(messageType, process, messageText, documentClass));
                            }
                            readStatusMessageFile.ReadEndElement();
                        }
                        returnValue = true;
                    }
                }
            }
            //delete the status message file because we've read the information from it.
            try
            {
                File.Delete(messageFile);
            }
            catch (Exception) { }
            return returnValue;
        }

        internal int GetTokenType(RuntimeToken token)
        {
            TokenType tokenType = TokenType.TokenTypeUndefined;
            // Page and Document are exclusive bases. An aggregated token gets both MultiValued and
            // AppendToValue, so ReadTokens restores it as aggregate.
            tokenType = token.IsDocumentToken ? TokenType.TokenTypeDocument : TokenType.TokenTypePage;
            if (token.IsAggregatedToken)
            {
                tokenType |= TokenType.TokenTypeMultiValued | TokenType.TokenTypeAppendToValue;
            }
            if (token.IsProcessToken)
            {
                tokenType |= TokenType.TokenTypeProcess;
            }
            if (token.IsHiddenToken)
            {
                tokenType |= TokenType.TokenTypeHidden;
            }
            return (int)tokenType;

        }
        #endregion

        private string GetDataAsBoolean(XmlReader reader)
        {
            string dataString = reader.ReadElementContentAsString();
            int data = 0;
            if (int.TryParse(dataString, out data))
            {
                // A nonzero integer becomes the culture's text for true, and zero the text for
                // false. Text that is not an integer is returned unchanged.
                return data != 0 ? true.ToString(CultureInfo.CurrentCulture) : false.ToString(CultureInfo.CurrentCulture);
            }
            else
            {
                return dataString;
            }
        }

        private object AggregateValue(object existingValue, object newValue)
        {
            List<object> values = new List<object>();
            // Collections are flattened by one level, and the result is always an object array.
            if (existingValue is ICollection)
            {
                foreach (object obj in (ICollection)existingValue)
                {
                    values.Add(obj);
                }
            }
            else
            {
                values.Add(existingValue);
            }
            if (newValue is ICollection)
            {
                foreach (object obj in (ICollection)newValue)
                {
                    values.Add(obj);
                }
            }
            else
            {
                values.Add(newValue);
            }
            return values.ToArray();
        }

        private void AddRuntimeToken(RuntimeToken token, bool isSingleDocumentProcessing = false)
        {
            // An equal token, as judged by TokenComparer, is replaced rather than duplicated.
            if (this.runtimeTokens.Contains(token))
            {
                this.runtimeTokens.Remove(token);
            }
            else if (token.IsAggregatedToken & isSingleDocumentProcessing)
            {
                RuntimeToken aggregateToken = this.runtimeTokens.FirstOrDefault(t => t.Name.Equals(token.Name));
                if (aggregateToken != null && !aggregateToken.IsAggregatedToken)
                {
                    this.runtimeTokens.Remove(aggregateToken);
                }
            }
            this.runtimeTokens.Add(token);
        }
        #endregion Internal For Runtime Use
    }
}
