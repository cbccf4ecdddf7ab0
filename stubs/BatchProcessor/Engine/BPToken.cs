// Stands in for the batch-processing engine: its token and token manager objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Interop.BPINTERFACES10Lib;

namespace Obnevio.BatchProcessor
{
    public class BPToken : IBPToken
    {
        public BPToken(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public BPTokenDataType DataType { get; set; }

        public int TokenType { get; set; }

        /// <summary>
        /// The value: a string, a boolean, a date or an array of values.
        /// </summary>
        public object TokenValueEx { get; set; }

        /// <summary>
        /// The value as text; the values of an array are joined with "; ".
        /// </summary>
        public string TokenValue
        {
            get
            {
                if (TokenValueEx is IEnumerable && !(TokenValueEx is string))
                {
                    return string.Join("; ", ((IEnumerable)TokenValueEx).Cast<object>().Select(v => Convert.ToString(v, CultureInfo.CurrentCulture)));
                }

                return Convert.ToString(TokenValueEx, CultureInfo.CurrentCulture);
            }

            set
            {
                TokenValueEx = value;
            }
        }

        public string XML
        {
            get { return new XElement("Token", new XAttribute("Name", Name ?? string.Empty), new XAttribute("Type", TokenType), TokenValue).ToString(); }
        }
    }

    public class BPTokenManager : IBPTokenManager
    {
        private readonly List<IBPToken> tokens = new List<IBPToken>();

        public string XML
        {
            get { return new XElement("Tokens", tokens.Select(t => XElement.Parse(t.XML))).ToString(); }
        }

        /// <summary>
        /// Gets a token by its index (an int) or its name (ignoring case); null when there is none.
        /// </summary>
        public IBPToken GetToken(object varIndexorName)
        {
            if (varIndexorName is int)
            {
                return tokens[(int)varIndexorName];
            }

            string name = Convert.ToString(varIndexorName, CultureInfo.InvariantCulture);
            return tokens.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public int GetTokenCount()
        {
            return tokens.Count;
        }

        public void AddToken(IBPToken token)
        {
            int index = tokens.FindIndex(t => string.Equals(t.Name, token.Name, StringComparison.OrdinalIgnoreCase));
            if (index >= 0)
            {
                tokens[index] = token;
            }
            else
            {
                tokens.Add(token);
            }
        }

        public bool IsToken(string name)
        {
            return GetToken(name) != null;
        }
    }

    public class BPStatusMessages : IBPStatusMessages
    {
        private readonly List<KeyValuePair<BPStatusMessageType, string>> messages = new List<KeyValuePair<BPStatusMessageType, string>>();

        public IList<KeyValuePair<BPStatusMessageType, string>> Messages
        {
            get { return messages; }
        }

        public void AddMessage(string message, BPStatusMessageType messageType)
        {
            messages.Add(new KeyValuePair<BPStatusMessageType, string>(messageType, message));
        }
    }
}
