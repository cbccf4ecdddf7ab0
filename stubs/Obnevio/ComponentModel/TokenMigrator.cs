// Stands in for the maker's general library: Obnevio.ComponentModel.TokenMigrator, which rewrites tokens of
// the old "[name]" form into the current "%(name)" form.
using System.Text.RegularExpressions;

namespace Obnevio.ComponentModel
{
    public static class TokenMigrator
    {
        private static readonly Regex OldToken = new Regex(@"\[(?<name>[A-Za-z_][A-Za-z0-9_ ]*)\]");

        public static string MigrateString(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            return OldToken.Replace(value, m => "%(" + m.Groups["name"].Value + ")");
        }
    }
}
