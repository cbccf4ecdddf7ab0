// Stands in for the maker's general library: Obnevio.TokenParser and TokenParserMatch, which find the
// %(Name) tokens in a text (with their errors), and TokenResolverEx, a resolver with callbacks for
// custom tokens such as %(Fields.Total) or %(Column.Name).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Obnevio
{
    /// <summary>
    /// One token found in a text: %(TokenName), where a name "Custom.Value" is a custom token.
    /// EndIndex is the index of the closing parenthesis.
    /// </summary>
    public class TokenParserMatch
    {
        public string TokenName { get; internal set; }

        public string CustomTokenName { get; internal set; }

        public string CustomTokenValue { get; internal set; }

        public int StartIndex { get; internal set; }

        public int EndIndex { get; internal set; }

        public bool HasError { get; internal set; }

        public bool HasWarning { get; internal set; }

        public string ErrorMessage { get; internal set; }

        public int ErrorCode { get; internal set; }

        /// <summary>
        /// The errors and warnings of a match as exceptions; each message ends with the position as
        /// " [n]", and Data holds "IsWarning" and "ErrorCode".
        /// </summary>
        public static IEnumerable<Exception> CreateParseErrors(TokenParserMatch match)
        {
            var errors = new List<Exception>();
            if (match.HasError || match.HasWarning)
            {
                var exception = new FormatException(string.Format(CultureInfo.CurrentCulture, "{0} [{1}]", match.ErrorMessage, match.StartIndex));
                exception.Data["IsWarning"] = !match.HasError;
                exception.Data["ErrorCode"] = match.ErrorCode;
                errors.Add(exception);
            }
            return errors;
        }
    }

    public static class TokenParser
    {
        public static string CreateToken(string tokenName)
        {
            return "%(" + tokenName + ")";
        }

        public static List<TokenParserMatch> RetrieveTokens(string text)
        {
            return RetrieveTokens(text, false);
        }

        /// <summary>
        /// Finds the tokens in the text, in order. With includeInvalid, malformed tokens (an
        /// unclosed "%(" or an empty name) are returned too, flagged with their error.
        /// </summary>
        public static List<TokenParserMatch> RetrieveTokens(string text, bool includeInvalid)
        {
            var matches = new List<TokenParserMatch>();
            if (string.IsNullOrEmpty(text))
            {
                return matches;
            }

            int index = 0;
            while ((index = text.IndexOf("%(", index, StringComparison.Ordinal)) >= 0)
            {
                int end = text.IndexOf(')', index + 2);
                int nextStart = text.IndexOf("%(", index + 2, StringComparison.Ordinal);
                TokenParserMatch match = new TokenParserMatch { StartIndex = index };
                if (end < 0 || (nextStart >= 0 && nextStart < end))
                {
                    match.EndIndex = (nextStart >= 0 ? nextStart : text.Length) - 1;
                    match.HasError = true;
                    match.ErrorCode = 1;
                    match.ErrorMessage = "The token is not closed with ')'";
                }
                else
                {
                    match.EndIndex = end;
                    match.TokenName = text.Substring(index + 2, end - index - 2);
                    if (match.TokenName.Trim().Length == 0)
                    {
                        match.HasError = true;
                        match.ErrorCode = 2;
                        match.ErrorMessage = "The token has no name";
                    }
                    else
                    {
                        int dot = match.TokenName.IndexOf('.');
                        if (dot > 0)
                        {
                            match.CustomTokenName = match.TokenName.Substring(0, dot);
                            match.CustomTokenValue = match.TokenName.Substring(dot + 1);
                        }
                    }
                }

                if (!match.HasError || includeInvalid)
                {
                    matches.Add(match);
                }
                index = match.EndIndex + 1;
            }

            return matches;
        }
    }

    /// <summary>
    /// Gives the value of a token the resolver does not hold; false if it can't.
    /// </summary>
    public delegate bool ResolveTokenCallback(TokenParserMatch match, string invariantTokenName, object userData, out object tokenValue);

    /// <summary>
    /// Decides whether a token is resolved at all (false: it stays as written).
    /// </summary>
    public delegate bool ShouldResolveTokenCallback(TokenParserMatch match, string name, object userData, out bool shouldResolve);

    /// <summary>
    /// A token resolver that asks callbacks first. A token neither the callback nor the token
    /// dictionary can resolve makes the whole result null.
    /// </summary>
    public class TokenResolverEx : TokenResolver
    {
        public TokenResolverEx(IDictionary<string, object> tokens)
            : base(tokens)
        {
        }

        public ResolveTokenCallback CustomTokenCallback { get; set; }

        public ShouldResolveTokenCallback CustomShouldResolveTokenCallback { get; set; }

        public object UserData { get; set; }

        public new string ResolveTokens(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            StringBuilder result = new StringBuilder();
            int position = 0;
            foreach (TokenParserMatch match in TokenParser.RetrieveTokens(text))
            {
                result.Append(text, position, match.StartIndex - position);
                position = match.EndIndex + 1;
                string tokenText = text.Substring(match.StartIndex, match.EndIndex - match.StartIndex + 1);
                string invariantName = match.TokenName.ToUpperInvariant();

                bool shouldResolve = true;
                if (CustomShouldResolveTokenCallback != null && CustomShouldResolveTokenCallback(match, invariantName, UserData, out bool decided))
                {
                    shouldResolve = decided;
                }
                if (!shouldResolve)
                {
                    result.Append(tokenText);
                    continue;
                }

                object value;
                if (!(CustomTokenCallback != null && CustomTokenCallback(match, invariantName, UserData, out value)) && !TryGetTokenValue(match.TokenName, out value))
                {
                    return null;
                }
                result.Append(Format(value));
            }
            result.Append(text, position, text.Length - position);
            return result.ToString();
        }

        private static string Format(object value)
        {
            if (value is IList && !(value is string))
            {
                var parts = new List<string>();
                foreach (object item in (IList)value)
                {
                    parts.Add(Format(item));
                }
                return string.Join(" ", parts);
            }
            return value == null || value is DBNull ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture);
        }
    }
}
