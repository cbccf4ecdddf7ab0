// Stands in for the batch-processing engine's object model: the tokens of a page or document, by name (names are
// compared exactly), in the order they were added; read from and written as a <TokenManager> element.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Obnevio.BatchProcessor.ComponentModel
{
    public partial class TokenDictionary : IEnumerable<TokenDictionaryEntry>
    {
        private readonly List<TokenDictionaryEntry> entries = new List<TokenDictionaryEntry>();

        public int Count
        {
            get { return entries.Count; }
        }

        public IEnumerable<string> TokenNames
        {
            get { return entries.Select(e => e.TokenName).ToList(); }
        }

        /// <summary>
        /// The token's value, or null when there is no such token; setting adds the token or replaces its value.
        /// </summary>
        public object this[string tokenName]
        {
            get
            {
                TokenDictionaryEntry entry = Find(tokenName);
                return entry == null ? null : entry.Value;
            }
            set
            {
                TokenDictionaryEntry entry = Find(tokenName);
                if (entry == null)
                    entries.Add(new TokenDictionaryEntry(tokenName, value));
                else
                    entry.Value = value;
            }
        }

        public bool ContainsToken(string tokenName)
        {
            return Find(tokenName) != null;
        }

        public bool TryGetValue(string tokenName, out object value)
        {
            TokenDictionaryEntry entry = Find(tokenName);
            value = entry == null ? null : entry.Value;
            return entry != null;
        }

        public bool Remove(string tokenName)
        {
            TokenDictionaryEntry entry = Find(tokenName);
            return entry != null && entries.Remove(entry);
        }

        /// <summary>
        /// Null when there is no such token or it has no verification state.
        /// </summary>
        public bool? IsTokenVerified(string tokenName)
        {
            TokenDictionaryEntry entry = Find(tokenName);
            return entry == null ? null : entry.IsVerified;
        }

        public void SetTokenVerification(string tokenName, bool isVerified)
        {
            TokenDictionaryEntry entry = Find(tokenName);
            if (entry != null)
                entry.IsVerified = isVerified;
        }

        public byte GetConfidence(string tokenName)
        {
            TokenDictionaryEntry entry = Find(tokenName);
            return entry == null ? (byte)0 : entry.Confidence;
        }

        public void SetConfidence(string tokenName, byte confidence)
        {
            TokenDictionaryEntry entry = Find(tokenName);
            if (entry != null)
                entry.Confidence = confidence;
        }

        /// <summary>
        /// Adds copies of the given tokens, replacing tokens of the same name.
        /// </summary>
        public void SetTokens(TokenDictionary tokens)
        {
            if (tokens == null || tokens == this)
                return;
            foreach (TokenDictionaryEntry source in tokens.entries)
            {
                TokenDictionaryEntry entry = Find(source.TokenName);
                if (entry != null)
                    entries[entries.IndexOf(entry)] = source.Copy();
                else
                    entries.Add(source.Copy());
            }
        }

        /// <summary>
        /// Reads the next &lt;TokenManager&gt; element (the current one, or the next that follows) and leaves the
        /// reader after it; no such element gives an empty dictionary. Each &lt;Token Name=".."&gt; holds its value
        /// as text or as one &lt;Value&gt; per item, and may carry Verified and Confidence attributes.
        /// </summary>
        public static TokenDictionary Create(XmlReader reader)
        {
            TokenDictionary tokens = new TokenDictionary();
            if (reader.NodeType != XmlNodeType.Element || reader.Name != "TokenManager")
            {
                if (!reader.ReadToFollowing("TokenManager"))
                    return tokens;
            }
            XElement element;
            using (XmlReader subtree = reader.ReadSubtree())
                element = XElement.Load(subtree);
            reader.Read();
            foreach (XElement token in element.Elements("Token"))
            {
                string name = (string)token.Attribute("Name");
                if (name == null)
                    continue;
                List<XElement> values = token.Elements("Value").ToList();
                object value = values.Count > 0 ? (object)values.Select(v => v.Value).ToArray() : token.Value;
                TokenDictionaryEntry entry = new TokenDictionaryEntry(name, value);
                if (token.Attribute("Verified") != null)
                    entry.IsVerified = (bool)token.Attribute("Verified");
                if (token.Attribute("Confidence") != null)
                    entry.Confidence = byte.Parse((string)token.Attribute("Confidence"), CultureInfo.InvariantCulture);
                tokens.entries.Add(entry);
            }
            return tokens;
        }

        /// <summary>
        /// Writes the tokens as a &lt;TokenManager&gt; element that <see cref="Create"/> reads back.
        /// </summary>
        public void Write(XmlWriter writer)
        {
            writer.WriteStartElement("TokenManager");
            foreach (TokenDictionaryEntry entry in entries)
            {
                writer.WriteStartElement("Token");
                writer.WriteAttributeString("Name", entry.TokenName);
                if (entry.IsVerified.HasValue)
                    writer.WriteAttributeString("Verified", entry.IsVerified.Value ? "true" : "false");
                if (entry.Confidence != 0)
                    writer.WriteAttributeString("Confidence", entry.Confidence.ToString(CultureInfo.InvariantCulture));
                string[] values = entry.Value as string[];
                if (values != null)
                {
                    foreach (string value in values)
                        writer.WriteElementString("Value", value);
                }
                else
                    writer.WriteString(Convert.ToString(entry.Value, CultureInfo.InvariantCulture));
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        public IEnumerator<TokenDictionaryEntry> GetEnumerator()
        {
            return entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private TokenDictionaryEntry Find(string tokenName)
        {
            return entries.FirstOrDefault(e => string.Equals(e.TokenName, tokenName, StringComparison.Ordinal));
        }
    }
}
