// Stands in for the maker's general library: Obnevio.Serialization.ILfSerializable.
using System;
using System.Xml;

namespace Obnevio.Serialization
{
    /// <summary>
    /// An object that reads and writes itself as XML.
    /// </summary>
    public interface ILfSerializable
    {
        void ReadXml(XmlReader reader, Version version, IServiceProvider provider);

        void WriteXml(XmlWriter writer, IServiceProvider provider);
    }
}
