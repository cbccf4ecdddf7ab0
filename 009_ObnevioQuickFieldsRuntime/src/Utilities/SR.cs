/*
 * Wraps a field or tag name in a fixed pattern, so "Title" becomes "_Field.Title_" or
 * "_Tag.Title_".
 */
namespace Obnevio.QuickFields.Runtime.Utilities
{
    /// <summary>
    /// Names of the system tokens that carry document properties.
    /// </summary>
    internal static class SR
    {
        public const string SystemFieldTokenFormat = "_Field.{0}_";
        public const string SystemTagTokenFormat = "_Tag.{0}_";

        public static string CreateSystemFieldToken(string fieldName)
        {
            // The name goes in unchanged, without trimming or escaping, so different names give
            // different tokens.
            return string.Format(SystemFieldTokenFormat, fieldName);
        }

        public static string CreateSystemTagToken(string tagName)
        {
            return string.Format(SystemTagTokenFormat, tagName);
        }
    }
}
