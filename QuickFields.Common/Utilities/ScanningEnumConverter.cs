using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Obnevio.QuickFields
{
    /// <summary>
    /// Turns the scanner's paper size, paper source and colour format flags into the texts the
    /// toolbars and start pages list, and those texts back into values.
    /// </summary>
    public static class ScanningEnumConverter
    {
        public static IEnumerable<string> GetPaperSizes(PaperSizes sizes)
        {
            return Flags(sizes);
        }

        /// <summary>
        /// The scanner's own paper size terms (an array of strings, or one string).
        /// </summary>
        public static IEnumerable<string> GetPaperSizes(object paperSizeStrings)
        {
            var text = paperSizeStrings as string;
            if (text != null)
            {
                return new[] { text };
            }
            var values = paperSizeStrings as IEnumerable;
            return values == null ? Enumerable.Empty<string>() : values.Cast<object>().Select(v => Convert.ToString(v)).ToList();
        }

        public static string GetPaperSizeString(PaperSizes size)
        {
            return Text(size);
        }

        public static PaperSizes GetPaperSizeEnum(string text)
        {
            return Value<PaperSizes>(text);
        }

        public static IEnumerable<string> GetPaperSources(PaperSources sources)
        {
            return Flags(sources);
        }

        public static string GetPaperSourceString(PaperSources source)
        {
            return Text(source);
        }

        public static PaperSources GetPaperSourceEnum(string text)
        {
            return Value<PaperSources>(text);
        }

        public static IEnumerable<string> GetColors(ScanColorDepths colors)
        {
            return Flags(colors);
        }

        public static string GetColorString(ScanColorDepths color)
        {
            return Text(color);
        }

        public static ScanColorDepths GetColorEnum(string text)
        {
            return Value<ScanColorDepths>(text);
        }

        private static IEnumerable<string> Flags<T>(T flags) where T : struct
        {
            long set = Convert.ToInt64(flags);
            return Enum.GetValues(typeof(T)).Cast<T>().Where(v => Convert.ToInt64(v) != 0 && (set & Convert.ToInt64(v)) == Convert.ToInt64(v)).Select(v => Text(v)).ToList();
        }

        /// <summary>
        /// The member's name with its words apart ("BlackAndWhite" gives "Black And White").
        /// </summary>
        private static string Text<T>(T value) where T : struct
        {
            return Regex.Replace(value.ToString(), "(?<=[a-z])(?=[A-Z])", " ");
        }

        private static T Value<T>(string text) where T : struct
        {
            foreach (T value in Enum.GetValues(typeof(T)))
            {
                if (string.Equals(Text(value), text, StringComparison.CurrentCultureIgnoreCase))
                {
                    return value;
                }
            }
            return default(T);
        }
    }
}
