using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
  /// <summary>
  /// Metadata is simple key-value string-value pairs containing optional information about objects.
  /// </summary>
  [DataContract(Namespace = "")]
  public class Metadata : CountableItem
  {
    /// <summary>
    /// Object Id.
    /// </summary>
    [DataMember]
    public Int32 ObjectId { get; set; }

    /// <summary>
    /// Object Type (e.g. Repository, Volume or Document).
    /// </summary>
    [DataMember]
    public ObjectType ObjectType { get; set; }

    /// <summary>
    /// Object Version.
    /// </summary>
    [DataMember]
    public Int32 Version { get; set; }

    /// <summary>
    /// Name under which metadata is stored.
    /// </summary>
    [DataMember]
    public String Name { get; set; }

    /// <summary>
    /// Metadata value.
    /// </summary>
    [DataMember]
    public Dictionary<String, object> Value { get; set; }
  }
}
