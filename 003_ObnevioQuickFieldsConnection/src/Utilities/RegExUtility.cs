using System.Text.RegularExpressions;

namespace Obnevio.QuickFields.Connection.Utilities
{
    public static class RegExUtility
    {
        /// <summary>
        /// The first group of the pattern's first match in the input (the whole match if the
        /// pattern has no group), or null when it does not match.
        /// </summary>
        public static string Extract(string input, string pattern, bool ignoreCase)
        {
            if (input == null)
            {
                return null;
            }
            Match match = Regex.Match(input, pattern, ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None);
            if (!match.Success)
            {
                return null;
            }
            return match.Groups.Count > 1 ? match.Groups[1].Value : match.Value;
        }
    }
}
