/*
 * Reads an XML attribute as an int using the invariant culture and any number style. A missing or
 * unparsable value returns the given default, or throws when no default is given.
 */
using System;
using System.Globalization;
using System.Xml;

namespace Obnevio.QuickFields.Connection.Utilities
{
    internal static class XmlReaderExtensions
    {
        public static int GetAttributeAsInt32(this XmlReader reader, string attributeName)
        {
            // Passing null means a missing or bad attribute throws InvalidOperationException.
            return GetAttributeAsInt32(reader, attributeName, null);
        }

        public static int GetAttributeAsInt32(this XmlReader reader, string attributeName, int? defaultValue)
        {
            try
            {
                int value = 0;
                // A missing attribute yields null, which TryParse rejects. NumberStyles.Any
                // accepts group separators, so "1,000" gives 1000.
                if (int.TryParse(reader.GetAttribute(attributeName), NumberStyles.Any, CultureInfo.InvariantCulture, out value))
                {
                    return value;
                }
                if (!defaultValue.HasValue)
                {
                    throw new InvalidOperationException();
                }
            }
            catch (Exception)
            {
                // Any failure is rethrown without a default and swallowed with one.
                if (!defaultValue.HasValue)
                {
                    throw;
                }
            }
            return defaultValue.Value;
        }
    }
}
