// Stand-in for Prism 5: Microsoft.Practices.Prism.Regions.NavigationParameters, the named values handed with a
// navigation request (also read from the query part of the target URI).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Microsoft.Practices.Prism.Regions
{
    public class NavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<KeyValuePair<string, object>> entries = new List<KeyValuePair<string, object>>();

        public NavigationParameters()
        {
        }

        public NavigationParameters(string query)
        {
            if (string.IsNullOrWhiteSpace(query))
            {
                return;
            }
            foreach (string pair in query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = pair.IndexOf('=');
                // A part with no '=' becomes a key with an empty value here. Prism, like
                // HttpUtility.ParseQueryString, makes it a null key with that text as its value.
                string key = equals < 0 ? pair : pair.Substring(0, equals);
                string value = equals < 0 ? string.Empty : pair.Substring(equals + 1);
                entries.Add(new KeyValuePair<string, object>(Uri.UnescapeDataString(key), Uri.UnescapeDataString(value)));
            }
        }

        /// <summary>The value of the first entry with that key, or null.</summary>
        public object this[string key]
        {
            get
            {
                foreach (KeyValuePair<string, object> entry in entries)
                {
                    if (string.Equals(entry.Key, key, StringComparison.Ordinal))
                    {
                        return entry.Value;
                    }
                }
                return null;
            }
        }

        public void Add(string key, object value)
        {
            entries.Add(new KeyValuePair<string, object>(key, value));
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            StringBuilder query = new StringBuilder();
            foreach (KeyValuePair<string, object> entry in entries)
            {
                query.Append(query.Length == 0 ? "?" : "&");
                query.Append(Uri.EscapeDataString(entry.Key)).Append('=').Append(Uri.EscapeDataString(entry.Value != null ? entry.Value.ToString() : string.Empty));
            }
            return query.ToString();
        }
    }
}
