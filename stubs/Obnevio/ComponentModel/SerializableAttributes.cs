// Stands in for the maker's general library: the serialization markers of Obnevio.ComponentModel
// (a type written as a primitive value, or member by member).
using System;

namespace Obnevio.ComponentModel
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false)]
    public sealed class PrimitiveSerializableAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false)]
    public sealed class MemberwiseSerializableAttribute : Attribute
    {
    }
}
