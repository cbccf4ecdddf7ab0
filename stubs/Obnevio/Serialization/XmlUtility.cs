// Stands in for the maker's general library: Obnevio.Serialization.XmlUtility, typed helpers for
// reading and writing XML values (invariant culture).
using System;
using System.Globalization;
using System.Xml;

namespace Obnevio.Serialization
{
    public static class XmlUtility
    {
        public static bool GetAttributeAsBoolean(XmlReader reader, string attributeName, bool defaultValue)
        {
            string value = reader.GetAttribute(attributeName);
            bool result;
            return value != null && bool.TryParse(value, out result) ? result : defaultValue;
        }

        /// <summary>
        /// An attribute as an int (invariant culture); a missing or unparsable attribute throws.
        /// </summary>
        public static int GetAttributeAsInt32(XmlReader reader, string attributeName)
        {
            int result;
            if (!int.TryParse(reader.GetAttribute(attributeName), NumberStyles.Any, CultureInfo.InvariantCulture, out result))
            {
                throw new InvalidOperationException("The attribute '" + attributeName + "' is missing or not a number.");
            }
            return result;
        }

        public static int GetAttributeAsInt32(XmlReader reader, string attributeName, int defaultValue)
        {
            int result;
            return int.TryParse(reader.GetAttribute(attributeName), NumberStyles.Any, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public static T GetAttributeAsEnum<T>(XmlReader reader, string attributeName, T defaultValue) where T : struct
        {
            string value = reader.GetAttribute(attributeName);
            T result;
            return value != null && Enum.TryParse(value, true, out result) && Enum.IsDefined(typeof(T), result) ? result : defaultValue;
        }

        public static void WriteAttributeString(XmlWriter writer, string attributeName, bool value)
        {
            writer.WriteAttributeString(attributeName, XmlConvert.ToString(value));
        }

        public static void WriteElementString(XmlWriter writer, string elementName, int value)
        {
            writer.WriteElementString(elementName, XmlConvert.ToString(value));
        }

        public static void WriteElementString(XmlWriter writer, string elementName, bool value)
        {
            writer.WriteElementString(elementName, XmlConvert.ToString(value));
        }

        /// <summary>
        /// Writes the date as UTC in round-trip form.
        /// </summary>
        public static void WriteElementString(XmlWriter writer, string elementName, DateTime value)
        {
            writer.WriteElementString(elementName, XmlConvert.ToString(value.ToUniversalTime(), XmlDateTimeSerializationMode.Utc));
        }

        public static void WriteElementString(XmlWriter writer, string elementName, Enum value)
        {
            writer.WriteElementString(elementName, value.ToString());
        }

        public static void WriteElementString(XmlWriter writer, string elementName, object value)
        {
            writer.WriteElementString(elementName, value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Writes the text with xml:space="preserve", so leading, trailing and line-break
        /// whitespace is read back unchanged.
        /// </summary>
        public static void WriteElementStringPreservingWhitespace(XmlWriter writer, string elementName, string value)
        {
            writer.WriteStartElement(elementName);
            writer.WriteAttributeString("xml", "space", null, "preserve");
            writer.WriteString(value);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the element's content as a boolean; empty or unreadable content gives the default.
        /// </summary>
        public static bool ReadElementContentAsBoolean(XmlReader reader, bool defaultValue)
        {
            string value = reader.ReadElementContentAsString();
            bool result;
            return bool.TryParse(value.Trim(), out result) ? result : defaultValue;
        }

        public static DateTime ReadElementContentAsUTCDateTime(XmlReader reader)
        {
            string value = reader.ReadElementContentAsString();
            return XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.Utc);
        }

        public static T ReadElementContentAsEnum<T>(XmlReader reader) where T : struct
        {
            return (T)Enum.Parse(typeof(T), reader.ReadElementContentAsString().Trim(), true);
        }
    }
}
