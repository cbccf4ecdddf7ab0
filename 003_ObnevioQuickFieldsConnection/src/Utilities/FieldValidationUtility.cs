namespace Obnevio.QuickFields.Connection.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Provides static method to help validate field values.
    /// </summary>
    public static class FieldValidationUtility
    {
        /// <summary>
        /// POSIX-style class names allowed in constraints. Each is replaced by .NET range text, so
        /// the constraint keeps its own brackets: "[[:digit:]]+" becomes "[\d]+".
        /// </summary>
        private const string AlnumKeyword = "[:alnum:]";
        private const string AlphaKeyword = "[:alpha:]";
        private const string BlankKeyword = "[:blank:]";
        private const string DigitKeyword = "[:digit:]";
        private const string LowerKeyword = "[:lower:]";
        private const string PrintKeyword = "[:print:]";
        private const string PunctKeyword = "[:punct:]";
        private const string SpaceKeyword = "[:space:]";
        private const string UpperKeyword = "[:upper:]";
        private const string XDigitKeyword = "[:xdigit:]";
        private const string WordKeyword = "[:word:]";
        private static Dictionary<string, string> Keywords;

        static FieldValidationUtility()
        {
            Keywords = new Dictionary<string, string>();
            Keywords.Add(AlnumKeyword, @"a-zA-Z0-9");
            Keywords.Add(AlphaKeyword, @"a-zA-Z");
            Keywords.Add(BlankKeyword, @" \t");
            Keywords.Add(DigitKeyword, @"\d");
            Keywords.Add(LowerKeyword, @"a-z");
            Keywords.Add(PrintKeyword, @"\x20-\x7E");
            // The characters [, \, ] and - are written as \x5b, \x5c, \x5d and \x2d so they stay literal
            // inside a character class, wherever the keyword sits within the brackets.
            Keywords.Add(PunctKeyword, @"!""#$%&'()*+,./:;<=>?@\x5b\x5c\x5d^_`{|}~\x2d");
            Keywords.Add(SpaceKeyword, @"\s");
            Keywords.Add(UpperKeyword, @"A-Z");
            Keywords.Add(XDigitKeyword, @"A-Fa-f0-9");
            Keywords.Add(WordKeyword, @"\w");
        }

        /// <summary>
        /// Checks if the value entered is valid.
        /// (Overrides Metadata.Documents.Fields.TryValidate for the Connection library.)
        /// </summary>
        /// <param name="fieldType">The type of the field.</param>
        /// <param name="value">The string value to validate.</param>
        /// <param name="constraint">Pattern the value of a string field must match.</param>
        /// <param name="length">The field length.</param>
        /// <returns>True if the entry is valid.</returns>
        public static bool ValidateField(
            FieldType fieldType,
            object value,
            string constraint = null,
            int length = 0)
        {
            if (fieldType == FieldType.String && !string.IsNullOrEmpty(constraint))
            {
                try
                {
                    Regex regex;
                    // The pattern is rebuilt and compiled on every call.
                    regex = new Regex(ReplaceKeywords(constraint), RegexOptions.None);
                    string fieldValue = value.ToString();
                    Match match = regex.Match(fieldValue);
                    // The value passes only if the first match covers it entirely. For example,
                    // "\d+" on "12a" matches "12", so the value fails. An empty value passes a
                    // pattern such as "\d*".
                    return match.Value == fieldValue;
                }
                catch
                {
                    // Any exception, including an invalid pattern or a null value, makes the value
                    // invalid.
                    return false;
                }
            }
            else if (fieldType == FieldType.ShortInteger || fieldType == FieldType.LongInteger)
            {
                return true;
            }
            else
            {
                return true;
            }
        }

        private static string ReplaceKeywords(string expression)
        {
            string processedExpression = expression;
            // No replacement text contains a keyword, so the order of replacement does not matter.
            foreach (KeyValuePair<string, string> pair in Keywords)
            {
                if (processedExpression.Contains(pair.Key))
                {
                    processedExpression = processedExpression.Replace(pair.Key, pair.Value);
                }
            }

            return processedExpression;
        }
    }
}
