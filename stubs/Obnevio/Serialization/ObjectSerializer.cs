// Stands in for the maker's general library: Obnevio.Serialization.ObjectSerializer, which writes a
// value as one named XML element and reads it back (here over XmlSerializer).
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Obnevio.Serialization
{
    public sealed class ObjectSerializer
    {
        private static readonly ObjectSerializer instance = new ObjectSerializer();

        private readonly Dictionary<string, XmlSerializer> serializers = new Dictionary<string, XmlSerializer>();

        private ObjectSerializer()
        {
        }

        public static ObjectSerializer Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Writes the value as the element elementName.
        /// </summary>
        public void Serialize<T>(T value, XmlWriter writer, string elementName)
        {
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);
            GetSerializer(typeof(T), elementName).Serialize(writer, value, namespaces);
        }

        /// <summary>
        /// Reads the element elementName the reader is on and moves past it.
        /// </summary>
        public T Deserialize<T>(XmlReader reader, string elementName)
        {
            reader.MoveToContent();
            return (T)GetSerializer(typeof(T), elementName).Deserialize(reader);
        }

        private XmlSerializer GetSerializer(Type type, string elementName)
        {
            string key = type.AssemblyQualifiedName + "|" + elementName;
            lock (serializers)
            {
                XmlSerializer serializer;
                if (!serializers.TryGetValue(key, out serializer))
                {
                    serializer = new XmlSerializer(type, new XmlRootAttribute(elementName));
                    serializers.Add(key, serializer);
                }

                return serializer;
            }
        }
    }
}
