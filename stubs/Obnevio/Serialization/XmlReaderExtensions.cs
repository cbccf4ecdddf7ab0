// Stands in for the maker's general library: Obnevio.Serialization's reading of typed attributes of
// the element an XmlReader is on (missing attributes read as false, 0 or the enum's default).
using System.Xml;

namespace Obnevio.Serialization
{
    public static class XmlReaderExtensions
    {
        public static bool GetAttributeAsBoolean(this XmlReader reader, string attributeName)
        {
            return XmlUtility.GetAttributeAsBoolean(reader, attributeName, false);
        }

        public static int GetAttributeAsInt32(this XmlReader reader, string attributeName)
        {
            return XmlUtility.GetAttributeAsInt32(reader, attributeName, 0);
        }

        public static T GetAttributeAsEnum<T>(this XmlReader reader, string attributeName) where T : struct
        {
            return XmlUtility.GetAttributeAsEnum(reader, attributeName, default(T));
        }
    }
}
