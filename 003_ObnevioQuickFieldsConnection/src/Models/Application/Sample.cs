/*
 * Sample attached to a parent object, with an item type, name, page number, file extension and
 * source string.
 */
using Obnevio.QuickFields.Connection.Models.Application;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    [DataContract(Namespace = "")]
    public class Sample : ModifiableItem
    {
        [DataMember]
        public int ParentId { get; set; }

        [DataMember]
        public ObjectType ParentType { get; set; }

        [DataMember]
        public ItemType ItemType { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int PageNumber { get; set; }

        [DataMember]
        public string Extension { get; set; }

        [DataMember]
        public string Source { get; set; }

        /// <summary>
        /// The constructor sets Source to an empty string so a sample created in code never starts
        /// with a null Source; DataContractSerializer does not run constructors, so a deserialized
        /// sample holds whatever the data contains.
        /// </summary>
        public Sample()
        {
            Source = string.Empty;
        }
    }
}
