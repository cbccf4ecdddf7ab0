using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    /// <summary>
    /// Container for information about a character returned via OCR, including
    /// its coordinates within the image and text.
    /// </summary>
    [DataContract(Namespace = "")]
    public class CharacterInfo
    {
        /// <summary>
        /// The character value.
        /// </summary>
        [DataMember]
        public Char Character { get; set; }

        /// <summary>
        /// The character location in the image.
        /// </summary>
        [DataMember]
        public Location ImageLocation { get; set; }

        /// <summary>
        /// The character location in the OCR'ed text.
        /// </summary>
        [DataMember]
        public Location TextLocation { get; set; }
    }
}
