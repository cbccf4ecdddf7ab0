/*
 * Template with an ID, name and description, CanRead and CanModify flags, and a list of integer
 * field references, all stored as public fields.
 */
using Obnevio.QuickFields.Connection.Models.Application;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    [DataContract(Namespace = "")]
    public class Template
    {
        [DataMember]
        public int Id;

        [DataMember]
        public string Name;

        [DataMember]
        public string Description;

        [DataMember]
        public bool CanRead;

        [DataMember]
        public bool CanModify;

        [DataMember]
        public List<int> Fields;
    }
}
