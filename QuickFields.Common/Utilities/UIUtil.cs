using System;
using System.Collections.Generic;

namespace Obnevio.QuickFields.Utilities
{
    /// <summary>
    /// Helpers for what the client shows.
    /// </summary>
    public static class UIUtil
    {
        /// <summary>
        /// The folder names of a repository path such as \Invoices\%(Field.Year): split at the
        /// backslashes outside tokens, without the leading and trailing one. Consecutive
        /// backslashes give an empty part.
        /// </summary>
        public static List<string> GetPathParts(this string path)
        {
            var parts = new List<string>();
            if (string.IsNullOrEmpty(path))
            {
                return parts;
            }

            string trimmed = path.Trim().Trim('\\');
            int depth = 0;
            int start = 0;
            for (int i = 0; i < trimmed.Length; i++)
            {
                if (trimmed[i] == '(' && i > 0 && trimmed[i - 1] == '%')
                {
                    depth++;
                }
                else if (trimmed[i] == ')' && depth > 0)
                {
                    depth--;
                }
                else if (trimmed[i] == '\\' && depth == 0)
                {
                    parts.Add(trimmed.Substring(start, i - start));
                    start = i + 1;
                }
            }
            parts.Add(trimmed.Substring(start));
            return parts;
        }
    }
}
