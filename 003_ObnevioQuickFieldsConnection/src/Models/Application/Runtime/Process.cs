/*
 * Runtime form of a process: a type string, a page range string, a list of name-value properties
 * and a list of zone locations.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application.Runtime
{
    [DataContract(Namespace = "")]
    public class Process
    {
        [DataMember]
        public string Type { get; set; }
        
        [DataMember]
        public string PageRange { get; set; }
        
        [DataMember]
        public List<Property> Properties { get; set; }
        
        [DataMember]
        public List<Location> Zones { get; set; }
    }
}
