namespace Obnevio.QuickFields.Agent.Serialization
{
    using System;
    using System.Xml;

    /// <summary>
    /// Implemented by agent objects that read and write their own XML.
    /// </summary>
    public interface ILfSerializable
    {
        /// <summary>
        /// Reads the object from the element the reader is positioned on.
        /// </summary>
        void ReadXml(XmlReader reader, Version version, IServiceProvider provider);

        /// <summary>
        /// Writes the object as an element onto the writer.
        /// </summary>
        void WriteXml(XmlWriter writer, IServiceProvider provider);
    }
}
