using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    /// <summary>
    /// The extracted information, or action item, that is returned from processing a document.
    /// </summary>
    [DataContract(Namespace = "")]
    public class Token : CountableItem
    {
        /// <summary>
        /// The name associated with the token.
        /// </summary>
        [DataMember]
        public String Name { get; set; }

        /// <summary>
        /// The data that makes up the token.
        /// <para>
        /// If the token type is TableCell, the data is interpretted based on the
        /// OriginType. In this case, the Token object has the following interpretations
        /// of the data member.
        ///   data     => Names of classified table columns in the units field.
        ///   Origin   => Name of table zone in which the cell was found.
        ///   Type     => The interpretted type of the Token data. This contains the type information of the data in the Token.
        ///   DocumentId => Id of the possessing document for this table.
        ///   PageNumber => Page number on which the table is found.
        ///   Location => Records the actual location of the guide in the table relative to the given LocationUnits.
        /// </para>
        /// </summary>
        [DataMember]
        public List<String> Data { get; set; }

        /// <summary>
        /// The type of token generated; e.g., DataType.Text or DataType.Datel.
        /// </summary>
        [DataMember]
        public DataType Type { get; set; }

        /// <summary>
        /// The origin of the token; e.g., "zone", "table", "query".
        /// </summary>
        [DataMember]
        public String Origin { get; set; }

        /// <summary>
        /// More detail on what kind of origin it is.
        /// </summary>
        [DataMember]
        public String OriginType { get; set; }

        /// <summary>
        /// The location where the token was found, relative to the
        /// LocationUnits.
        /// </summary>
        [DataMember]
        public Location Location { get; set; }

        /// <summary>
        /// The units for the token location
        /// </summary>
        [DataMember]
        public LocationUnit LocationUnits { get; set; }

        /// <summary>
        /// The document id to which this token belongs.
        /// </summary>
        [DataMember]
        public Int32 DocumentId { get; set; }

        /// <summary>
        /// The page number, starting at 1, to which this token belongs.
        /// </summary>
        [DataMember]
        public Int32 PageNumber { get; set; }

        /// <summary>
        /// The anchor configuration for a field.
        /// Used to find the location of a field if the field is not directly found on the page.
        /// Currently only supports table headers as an anchor.
        /// </summary>
        [DataMember]
        public Anchor Anchor {get ; set; }
    }
}
