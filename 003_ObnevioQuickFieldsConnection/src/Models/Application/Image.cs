using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    /// <summary>
    /// Object-oriented representation of an image in a document.
    /// </summary>
    [DataContract(Namespace = "")]
    public class Image : ModifiableItem
    {
        /// <summary>
        /// The height of the image, in pixels.
        /// </summary>
        [DataMember]
        public Int32 Height { get; set; }

        /// <summary>
        /// The width of the image, in pixels.
        /// </summary>
        [DataMember]
        public Int32 Width { get; set; }

        /// <summary>
        /// The horizontal resolution of the image, if it were printed, in
        /// dots-per-inch.
        /// </summary>
        [DataMember]
        public Int32 HorizontalDPI { get; set; }

        /// <summary>
        /// The vertical resolution of the image, if it were printed, in
        /// dots-per-inch.
        /// </summary>
        [DataMember]
        public Int32 VerticalDPI { get; set; }

        /// <summary>
        /// The file format of the image; e.g., JPEG, JBIG, TIFF, or BMP.
        /// </summary>
        [DataMember]
        public String Format { get; set; }

        /// <summary>
        /// The size of the image, in bytes.
        /// </summary>
        [DataMember]
        public Int32 Size { get; set; }

        /// <summary>
        /// The number of bits used per pixel for the image.
        /// </summary>
        [DataMember]
        public Int32 BitDepth { get; set; }

        /// <summary>
        /// The document id to which the image belongs.
        /// </summary>
        [DataMember]
        public Int32 DocumentId { get; set; }

        /// <summary>
        /// The page number, starting at 1, that is associated with the image.
        /// </summary>
        [DataMember]
        public Int32 PageNumber { get; set; }

        /// <summary>
        /// The ETag is updated on each object update.
        /// </summary>
        [DataMember]
        public String ETag { get; set; }
    }
}
