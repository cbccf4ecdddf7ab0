// Stands in for the maker's general library: Obnevio.TokenResolver, which replaces %(Name) tokens
// in a text with token values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Obnevio
{
    /// <summary>
    /// Replaces tokens written as %(Name) with their values; unknown tokens stay as written.
    /// </summary>
    public class TokenResolver : IDisposable
    {
        private static readonly Regex TokenPattern = new Regex(@"%\(([^()]+)\)");

        private readonly IDictionary<string, object> tokens;

        public TokenResolver()
            : this(new Dictionary<string, object>())
        {
        }

        public TokenResolver(IDictionary<string, object> tokens)
        {
            this.tokens = tokens ?? new Dictionary<string, object>();
        }

        /// <summary>
        /// Replaces line breaks in string values by spaces (for one-line texts such as subjects).
        /// </summary>
        public bool ConvertStringNewLinesToSpaces { get; set; }

        public IDictionary<string, object> Tokens
        {
            get { return tokens; }
        }

        public static bool ContainsTokens(string text)
        {
            return !string.IsNullOrEmpty(text) && TokenPattern.IsMatch(text);
        }

        /// <summary>
        /// Gets the value of a token; the default looks it up in the dictionary given to the
        /// constructor, with or without its %( ) wrapping.
        /// </summary>
        protected virtual bool TryGetTokenValue(string name, out object value)
        {
            return tokens.TryGetValue(name, out value) || tokens.TryGetValue("%(" + name + ")", out value);
        }

        public string ResolveTokens(string text)
        {
            string[] values = ResolveTokensToArray(text);
            return values.Length == 0 ? string.Empty : string.Join(" ", values);
        }

        /// <summary>
        /// Resolves the text once for each value of its multi-valued tokens: a token holding three
        /// values gives three texts; single-valued tokens repeat in each.
        /// </summary>
        public string[] ResolveTokensToArray(string text)
        {
            if (text == null)
            {
                return new string[] { string.Empty };
            }

            int count = 1;
            var values = new Dictionary<string, IList>();
            foreach (Match match in TokenPattern.Matches(text))
            {
                object value;
                string name = match.Groups[1].Value;
                if (!values.ContainsKey(name) && TryGetTokenValue(name, out value))
                {
                    IList list = value is IList && !(value is string) ? (IList)value : new object[] { value };
                    values[name] = list;
                    count = Math.Max(count, list.Count);
                }
            }

            var results = new string[count];
            for (int i = 0; i < count; i++)
            {
                int index = i;
                results[i] = TokenPattern.Replace(text, m =>
                {
                    IList list;
                    if (!values.TryGetValue(m.Groups[1].Value, out list))
                    {
                        return m.Value;
                    }

                    object value = list.Count == 0 ? null : list[list.Count == 1 ? 0 : index];
                    return FormatValue(value);
                });
            }

            return results;
        }

        /// <summary>
        /// Whether the resolver has a value for the token (named with or without its %( ) wrapping).
        /// </summary>
        public bool HasToken(string name)
        {
            object value;
            return TryGetTokenValue(name, out value);
        }

        /// <summary>
        /// Adds or replaces a token's value.
        /// </summary>
        public void AddToken(string name, object value)
        {
            tokens[name] = value;
        }

        private string FormatValue(object value)
        {
            string text = value == null || value is DBNull ? string.Empty : Convert.ToString(value, System.Globalization.CultureInfo.CurrentCulture);
            if (ConvertStringNewLinesToSpaces)
            {
                text = text.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');
            }

            return text;
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
