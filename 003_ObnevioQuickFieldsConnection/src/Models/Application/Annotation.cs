using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    /// <summary>
    /// A class for object oriented communication with the annotations for a
    /// document.
    /// </summary>
    [DataContract(Namespace = "")]
    public class Annotation : ModifiableItem
    {

        /// <summary>
        /// The type of annotation this class represents: Stamp,
        /// CurveAnnotation, LineAnnotation, etc.
        /// </summary>
        [DataMember]
        public AnnotationType Type { get; set; }

        /// <summary>
        /// Indicates the order of the annotation in the
        /// stack of annotations, with 0 being the front-most.
        /// </summary>
        [DataMember]
        public Int32 ZOrder { get; set; }

        /// <summary>
        /// User comment for the annotation. This is a property that is common
        /// to all types of annotations.
        /// </summary>
        [DataMember]
        public String Comment { get; set; }

        /// <summary>
        /// True if the annotation is protected from modification by the user.
        /// This is a property that is common to all types of annotations.
        /// </summary>
        [DataMember]
        public Boolean IsProtected { get; set; }

        /// <summary>
        /// True if the annotation is private, that is only visible to the user
        /// that created it. This is a property that is common to all types of
        /// annotations.
        /// </summary>
        [DataMember]
        public Boolean IsPrivate { get; set; }

        /// <summary>
        /// The ID of the document in which the annotation resides.
        /// </summary>
        [DataMember]
        public Int32 DocumentId { get; set; }

        /// <summary>
        /// The page number, starting at 1, relative to the beginning of the
        /// document, at which the annotation displays.
        /// </summary>
        [DataMember]
        public Int32 PageNumber { get; set; }

        /// <summary>
        /// The bounding rectangle of the annotation, relative to the page.
        /// </summary>
        [DataMember]
        public Rectangle Rectangle { get; set; }

        /// <summary>
        /// The color used to draw the annotation's outline/edges.
        /// </summary>
        [DataMember]
        public Color LineColor { get; set; }

        /// <summary>
        /// The line style used to draw the annotation's outline/edges.
        /// </summary>
        [DataMember]
        public LineStyle LineStyle { get; set; }

        /// <summary>
        /// The opacity of the annotation.
        /// </summary>
        [DataMember]
        public Int32 Opacity { get; set; }

        /// <summary>
        /// The thickness (in pixels) of the annotation's outline/edges.
        /// </summary>
        [DataMember]
        public Int32 Thickness { get; set; }

        /// <summary>
        /// The color used to draw the annotation's interior.
        /// </summary>
        [DataMember]
        public Color FillColor { get; set; }

        /// <summary>
        /// The fill style used to draw the annotation's interior.
        /// </summary>
        [DataMember]
        public FillStyle FillStyle { get; set; }

        /// <summary>
        /// The rotation of the annotation, relative to the page.
        /// </summary>
        [DataMember]
        public Rotation Rotation { get; set; }

        /// <summary>
        /// The position of the annotation, relative to the page.
        /// </summary>
        [DataMember]
        public Point Position { get; set; }

        /// <summary>
        /// The visual style of the rectangular bounding box shown when the
        /// annotation is selected.
        /// </summary>
        [DataMember]
        public BoxStyle BoxStyle { get; set; }

        /// <summary>
        /// The collection of 2-dimensional points that define the shape
        /// of the annotation.
        /// </summary>
        [DataMember]
        public IList<Point> Points { get; set; }

        /// <summary>
        /// The number of 2-dimensional points that define the shape of the
        /// annotation.
        /// </summary>
        [DataMember]
        public Int32 PointCount { get; set; }

        /// <summary>
        /// The style of the annotation's starting endpoint.
        /// </summary>
        [DataMember]
        public LineEndingStyle BeginStyle { get; set; }

        /// <summary>
        /// The position of the end of a line, relative to the page.
        /// </summary>
        [DataMember]
        public Point EndPosition { get; set; }

        /// <summary>
        /// The color for the enpoint for a line annotation.
        /// </summary>
        [DataMember]
        public Color EndColor { get; set; }

        /// <summary>
        /// The line ending style for the line annotation endpoint.
        /// </summary>
        [DataMember]
        public LineEndingStyle EndStyle { get; set; }

        /// <summary>
        /// Gets the custom data from an ATTACHMENT_ANNOTATION object.
        /// </summary>
        [DataMember]
        public Byte[] Data { get; set; }

        /// <summary>
        /// Gets the size (in pixels) for the original image.
        /// </summary>
        [DataMember]
        public Size Size { get; set; }

        /// <summary>
        /// The bounding rectangle for hit test information for the comment
        /// annotation.
        /// </summary>
        [DataMember]
        public IList<Rectangle> Rectangles { get; set; }

        /// <summary>
        /// The index of the character right after the end of the highlighted
        /// text of a highlight annotation.
        /// </summary>
        [DataMember]
        public Int32 TextEnd { get; set; }

        /// <summary>
        /// The index of the first character of the highlighted text of a
        /// highlight annotation.
        /// </summary>
        [DataMember]
        public Int32 TextStart { get; set; }

        /// <summary>
        /// True if the attachment in an attachment annotation is linked to the
        /// document; False if it's embedded in the document.
        /// </summary>
        [DataMember]
        public Boolean IsLinked { get; set; }

        /// <summary>
        /// The custom stamp text.
        /// </summary>
        [DataMember]
        public String Text { get; set; }

        /// <summary>
        /// Gets the custom stamp text size.
        /// </summary>
        [DataMember]
        public Int32 TextSize { get; set; }

        /// <summary>
        /// True if the rectangle or ellipse is a see-through type.
        /// </summary>
        [DataMember]
        public Boolean IsSeeThru { get; set; }

        /// <summary>
        /// True if the custom looks like a custom stamp, false if looks like a
        /// standard stamp - this is specific to the client application.
        /// </summary>
        [DataMember]
        public Boolean IsCustomStamp { get; set; }

        /// <summary>
        /// The unique identification number associated with the stamp.
        /// </summary>
        [DataMember]
        public Int32 StampId { get; set; }

        /// <summary>
        /// The keep history property for electronics stamps.
        /// </summary>
        [DataMember]
        public Boolean KeepHistory { get; set; }

        /// <summary>
        /// The line ending style for the line annotation focus.
        /// </summary>
        [DataMember]
        public LineEndingStyle FocusStyle { get; set; }

        /// <summary>
        /// Gets the MIME encoding type of the data returned from
        /// AnnotationCustomData.
        /// </summary>
        [DataMember]
        public String MimeType { get; set; }

        /// <summary>
        /// An optional icon to represent the attachment in the user interface.
        /// </summary>
        [DataMember]
        public Byte[] Icon { get; set; }

        /// <summary>
        /// The length (in bytes) of an attachment annotation attachment.
        /// </summary>
        [DataMember]
        public Int64 AttachmentLength { get; set; }

        /// <summary>
        /// The file name of an attachment annotation attachment.
        /// </summary>
        [DataMember]
        public String Filename { get; set; }
    }
}
