/*
 * Named session with a description and DocumentClassOrder, a list of integers whose order the list
 * preserves.
 */
using Obnevio.QuickFields.Connection.Models.Application;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    [DataContract(Namespace = "")]
    public class Session : NamedItem
    {
        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public List<int> DocumentClassOrder { get; set; }
    }
}
