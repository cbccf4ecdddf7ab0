/*
 * Stamp with an ID, a name, raw image bytes, a width and height, and a free-form CustomData
 * string, all stored as public serialized fields.
 */
using Obnevio.QuickFields.Connection.Models.Application;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    [DataContract(Namespace = "")]
    public class Stamp
    {
        [DataMember]
        public int Id;

        [DataMember]
        public string Name;

        [DataMember]
        public byte[] ImageData;

        [DataMember]
        public int Width;

        [DataMember]
        public int Height;

        [DataMember]
        public string CustomData;
    }
}
