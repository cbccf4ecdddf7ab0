// Stands in for the maker's general library: Obnevio.Serialization.SecureString, a value kept
// encrypted with the maker's key. That key is a hidden value not held here, so this stand-in only
// carries the cipher text through XML; Decrypt cannot work and says so.
using System;
using System.Xml;

namespace Obnevio.Serialization
{
    public class SecureString
    {
        public const string XmlElementName = "SecureString";

        public string Cipher { get; set; }

        public void ReadXml(XmlReader reader)
        {
            Cipher = reader.ReadElementContentAsString(XmlElementName, string.Empty);
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString(XmlElementName, Cipher ?? string.Empty);
        }

        /// <summary>
        /// Decrypting needs the maker's key, which is not available.
        /// </summary>
        public string Decrypt()
        {
            throw new NotSupportedException("The key of this encrypted value is not available.");
        }
    }
}
