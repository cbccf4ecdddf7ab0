using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{

  /// <summary>
  /// Container for location results for text and images.
  /// </summary>
  [DataContract(Namespace = "")]
  public class TextLocations
  {
    /// <summary>
    /// Document with the location information.
    /// </summary>
    [DataMember]
    public Int32 DocumentId { get; set; }

    /// <summary>
    /// Page with the location information.
    /// </summary>
    [DataMember]
    public Int32 PageNumber { get; set; }

    /// <summary>
    /// List of location information.
    /// </summary>
    [DataMember]
    public List<Location> Locations { get; set; }

    /// <summary>
    /// The units for the location listing; e.g., Units.Image is the image
    /// coordinate scale; Units.Text is the text coordinate scale.
    /// </summary>
    [DataMember]
    public LocationUnit Units { get; set; }
  }
}
