/*
 * Reads annotations and attaches them to a page, either from already-built annotation objects or
 * from an XML description given as a string or a file path. The object path converts each
 * annotation in two steps and adds it to the page. The two XML entry points build an XmlReader
 * with identical settings and pass it to one private parser. That parser walks the Annotation
 * elements under the first Annotations element, builds a typed annotation for each according to
 * its Type attribute, and adds it with its ZOrder. ReadPoints, ReadRectangles and ReadLfData each
 * move the shared reader, and every type branch relies on where they leave it.
 */
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Connection.Models.Rest;
using Obnevio.QuickFields.RepositoryAccess.ExceptionHandling;
using Obnevio.RepositoryAccess;
using Obnevio.RepositoryAccess.Common;
using Document = Obnevio.RepositoryAccess.Document;
using Obnevio.Serialization;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;

namespace Obnevio.QuickFields.RepositoryAccess.Storage
{
    /// <summary>
    /// Holds no state: the only thing shared between methods is the XmlReader passed down the call
    /// chain, and its position is the contract between them.
    /// </summary>
    internal static class AnnotationStorer
    {
        /// <exception cref="ArgumentNullException" />
        /// <exception cref="ArgumentException" />
        /// <exception cref="SerializationException" />
        public static void StoreAnnotations(PageInfo pageInfo, IEnumerable<Annotation> annotations)
        {
            // Annotations are added in enumeration order. If a conversion throws partway through,
            // the annotations already added stay on the page.
            foreach (var annotation in annotations)
            {
                // Two-step conversion: the input is first mapped to the QuickFields model, and the
                // result is then turned into a repository annotation bound to this page.
                var quickFieldsAnnotation = AnnotationConverter.Convert(annotation);
                AnnotationBase annotationBase = AnnotationHelper.ConvertToRAAnnotation(quickFieldsAnnotation, pageInfo);
                pageInfo.AddAnnotation(annotationBase);
            }
        }
        /// <exception cref="ArgumentNullException" />
        /// <exception cref="ArgumentException" />
        /// <exception cref="SerializationException" />
        public static void StoreAnnotationsFromText(PageInfo pageInfo, string annotationXml)
        {
            // IgnoreWhitespace matters to the parser: it calls Read() and then tests reader.Name,
            // and whitespace nodes between elements would give an empty name and end the loop
            // early. IgnoreComments does the same for comment nodes. CheckCharacters off lets text
            // containing characters outside the XML character range pass instead of throwing.
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreWhitespace = true;
            settings.CheckCharacters = false;
            settings.IgnoreComments = true;
            // Using blocks dispose the XmlReader first and then the StringReader it reads from.
            using (StringReader stringReader = new StringReader(annotationXml))
            {
                using (XmlReader reader = XmlReader.Create(stringReader, settings))
                {
                    StoreAnnotations(reader, pageInfo);
                }
            }
        }
        /// <exception cref="ArgumentNullException" />
        /// <exception cref="ArgumentException" />
        /// <exception cref="SerializationException" />
        public static void StoreAnnotationsFromFile(PageInfo pageInfo, string annotationXmlFile)
        {
            // These settings must match the text variant, because the private parser depends on
            // whitespace and comments being dropped.
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreWhitespace = true;
            settings.CheckCharacters = false;
            settings.IgnoreComments = true;

            // XmlReader.Create with a string treats it as a path or URI and opens the file itself,
            // so disposing the reader also releases the file.
            using (XmlReader reader = XmlReader.Create(annotationXmlFile, settings))
            {
                StoreAnnotations(reader, pageInfo);
            }
        }

        /// <exception cref="ArgumentNullException" />
        /// <exception cref="NullReferenceException" />
        /// <exception cref="ArgumentException" />
        /// <exception cref="SerializationException" />
        private static void StoreAnnotations(XmlReader reader, PageInfo pageInfo)
        {
            // ReadToFollowing searches forward for the first Annotations element anywhere in the
            // input. If there is none, the method returns without storing anything and without an
            // error.
            if (reader.ReadToFollowing("Annotations"))
            {
                // Steps from the Annotations start tag to its first child. Because whitespace is
                // ignored, this is the first Annotation element, or the Annotations end tag when
                // the list is empty.
                reader.Read();

                // The loop keeps going while the current node is named Annotation,
                // case-insensitively. It stops at the Annotations end tag or at end of input,
                // where the name is empty. Each branch must therefore finish with the reader on
                // the next sibling element.
                while (reader.Name.Equals("Annotation", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The start position of this element is recorded before any parsing so the
                    // check after the try block can tell whether the reader moved at all. If the
                    // reader gives no line info, both values are 0 and that check is off.
                    var lineInfo = reader as IXmlLineInfo;
                    int line = lineInfo?.LineNumber ?? 0, position = lineInfo?.LinePosition ?? 0;
                    try
                    {
                        // Type and ZOrder come from the Annotation element's own attributes. They
                        // must be read now, because each branch later calls Read() and later
                        // GetAttribute calls then refer to child elements. A Type value no case
                        // handles falls to default and leaves annot null.
                        AnnotationType type = (AnnotationType)XmlUtility.GetAttributeAsInt32(reader, "Type");
                        int zOrder = XmlUtility.GetAttributeAsInt32(reader, "ZOrder");

                        AnnotationBase annot = null;
                        switch (type)
                        {
                            // The four text markup types share one layout and differ only in the
                            // concrete class created.
                            case AnnotationType.Highlight:
                            case AnnotationType.Redaction:
                            case AnnotationType.Strikeout:
                            case AnnotationType.Underline:
                                {
                                    TextAnnotation textMarkupAnnotation;
                                    if (type == AnnotationType.Redaction)
                                    {
                                        textMarkupAnnotation = new RedactionAnnotation();
                                    }
                                    else if (type == AnnotationType.Highlight)
                                    {
                                        textMarkupAnnotation = new HighlightAnnotation();
                                    }
                                    else if (type == AnnotationType.Strikeout)
                                    {
                                        textMarkupAnnotation = new StrikeoutAnnotation();
                                    }
                                    else
                                    {
                                        textMarkupAnnotation = new UnderlineAnnotation();
                                    }
                                    // ReadToFollowing scans forward in document order for a Linked
                                    // element. If none is found, annot stays null and this
                                    // annotation is not added.
                                    if (reader.ReadToFollowing("Linked"))
                                    {
                                        // A negative Start or End leaves that property at the
                                        // annotation's default. For example, Start="-1" End="42"
                                        // sets only TextEnd to 42.
                                        if (XmlUtility.GetAttributeAsInt32(reader, "Start") >= 0)
                                        {
                                            textMarkupAnnotation.TextStart = XmlUtility.GetAttributeAsInt32(reader, "Start");
                                        }
                                        if (XmlUtility.GetAttributeAsInt32(reader, "End") >= 0)
                                        {
                                            textMarkupAnnotation.TextEnd = XmlUtility.GetAttributeAsInt32(reader, "End");
                                        }
                                        // Colors in this format are stored as a single ABGR
                                        // integer and decoded by LfColor.FromAbgr.
                                        textMarkupAnnotation.Color = LfColor.FromAbgr(XmlUtility.GetAttributeAsInt32(reader, "Color"));
                                        // The Rectangles element is optional. ReadRectangles
                                        // returns an empty list when it is an empty element.
                                        if (reader.ReadToFollowing("Rectangles"))
                                        {
                                            textMarkupAnnotation.ImageRectangles = ReadRectangles(reader);
                                        }
                                        // ReadLfData consumes the LfData element. The following
                                        // Read then steps past the Annotation end tag, so that
                                        // when LfData is the last, empty child, the loop test
                                        // lands on the next sibling.
                                        ReadLfData(textMarkupAnnotation, reader);
                                        reader.Read();
                                        annot = textMarkupAnnotation;
                                    }
                                }
                                break;
                            case AnnotationType.Note:
                                {
                                    // A note is built entirely from attributes on the Annotation
                                    // element. KeepHistory is true for any nonzero value.
                                    NoteAnnotation noteAnnotation = new NoteAnnotation()
                                    {
                                        Position = new LfPoint(XmlUtility.GetAttributeAsInt32(reader, "Left"), XmlUtility.GetAttributeAsInt32(reader, "Top")),
                                        Text = reader.GetAttribute("Text"),
                                        KeepHistory = XmlUtility.GetAttributeAsInt32(reader, "KeepHistory") != 0,
                                        Color = LfColor.FromAbgr(XmlUtility.GetAttributeAsInt32(reader, "Color"))
                                    };
                                    ReadLfData(noteAnnotation, reader);
                                    reader.Read();
                                    annot = noteAnnotation;
                                }
                                break;
                            case AnnotationType.TextBox:
                                {
                                    TextBoxAnnotation textBoxAnnotation = new TextBoxAnnotation();
                                    // Like the other shapes, the text box takes every value from
                                    // attributes before the reader moves into its children.
                                    textBoxAnnotation.BorderThickness = XmlUtility.GetAttributeAsInt32(reader, "Thickness");
                                    textBoxAnnotation.BorderStyle = (LineStyle)XmlUtility.GetAttributeAsInt32(reader, "LineStyle");
                                    // Opacity is applied only when non-negative, and TextSize only
                                    // when positive. Otherwise the annotation keeps its default
                                    // for that property.
                                    if (XmlUtility.GetAttributeAsInt32(reader, "Opacity") >= 0)
                                    {
                                        textBoxAnnotation.Opacity = XmlUtility.GetAttributeAsInt32(reader, "Opacity");
                                    }
                                    textBoxAnnotation.BorderColor = LfColor.FromAbgr(XmlUtility.GetAttributeAsInt32(reader, "LineColor"));
                                    textBoxAnnotation.FillColor = LfColor.FromAbgr(XmlUtility.GetAttributeAsInt32(reader, "FillColor"));
                                    textBoxAnnotation.Text = reader.GetAttribute("Text");
                                    int textSize = XmlUtility.GetAttributeAsInt32(reader, "TextSize");
                                    if (textSize > 0)
                                    {
                                        textBoxAnnotation.TextSize = textSize;
                                    }
                                    textBoxAnnotation.Direction = (TextDirection)XmlUtility.GetAttributeAsInt32(reader, "Direction");
                                    // FromLTRB takes edges rather than a size. For example, Left
                                    // 10, Top 20, Right 110, Bottom 70 gives a box 100 wide and 50
                                    // high.
                                    textBoxAnnotation.Coordinates = LfRectangle.FromLTRB(XmlUtility.GetAttributeAsInt32(reader, "Left"), XmlUtility.GetAttributeAsInt32(reader, "Top"), XmlUtility.GetAttributeAsInt32(reader, "Right"), XmlUtility.GetAttributeAsInt32(reader, "Bottom"));
                                    ReadLfData(textBoxAnnotation, reader);
                                    reader.Read();
                                    annot = textBoxAnnotation;
                                }
                                break;
                            case AnnotationType.Stamp:
                                {
                                    XmlUtility.GetAttributeAsInt32(reader, "IsCustom", 0);
                                    // All stamp attributes are read up front, because the Read
                                    // calls below leave the Annotation element. An opacity of -1
                                    // means the default is kept.
                                    int opacity = XmlUtility.GetAttributeAsInt32(reader, "Opacity");
                                    int rotation = GetRotation(reader.GetAttribute("Rotation"));
                                    int color = XmlUtility.GetAttributeAsInt32(reader, "FillColor");
                                    int id = 0;
                                    string text = string.Empty;
                                    // System.Drawing.Rectangle.FromLTRB derives Width as Right -
                                    // Left and Height as Bottom - Top. For example, Left 10 and
                                    // Right 110 give Width 100.
                                    Rectangle rect = Rectangle.FromLTRB(XmlUtility.GetAttributeAsInt32(reader, "Left"),
                                        XmlUtility.GetAttributeAsInt32(reader, "Top"),
                                        XmlUtility.GetAttributeAsInt32(reader, "Right"),
                                        XmlUtility.GetAttributeAsInt32(reader, "Bottom"));
                                    // Moves to the stamp's first child. A non-empty first child
                                    // marks a custom stamp whose text content is the image data.
                                    // An empty one marks a stock stamp whose Id is on the next
                                    // element.
                                    reader.Read();
                                    bool custom = !reader.IsEmptyElement;
                                    if (custom)
                                    {
                                        // ReadElementContentAsString returns the element's text
                                        // and leaves the reader past its end tag.
                                        text = reader.ReadElementContentAsString();
                                        reader.Read();
                                    }
                                    else
                                    {
                                        // For a stock stamp, this steps over the empty first child
                                        // onto the element that carries the Id attribute, then
                                        // moves on again.
                                        reader.Read();
                                        id = XmlUtility.GetAttributeAsInt32(reader, "Id");
                                        reader.Read();
                                    }

                                    StampAnnotation stampAnnotation;
                                    if (custom)
                                    {
                                        // A custom stamp is built from the Base64-decoded image
                                        // bytes and the rectangle's size, plus document info
                                        // looked up by the page's entry id and session. Only its
                                        // top-left corner is used as the position. Bad Base64
                                        // throws FormatException, which the catch below receives.
                                        stampAnnotation = new StampAnnotation(Document.GetDocumentInfo(pageInfo.EntryId, pageInfo.Session), pageInfo.PageNumber, Convert.FromBase64String(text), rect.Width, rect.Height);
                                        stampAnnotation.Position = new LfPoint(rect.Left, rect.Top);
                                    }
                                    else if (id > 0)
                                    {
                                        // A stock stamp refers to a stamp by its positive Id and
                                        // keeps the full rectangle as its coordinates.
                                        stampAnnotation = new StampAnnotation();
                                        stampAnnotation.StampId = id;
                                        stampAnnotation.Coordinates = new LfRectangle(rect.X, rect.Y, rect.Width, rect.Height);
                                    }
                                    else
                                    {
                                        // A stamp that is neither custom nor has a positive Id is
                                        // skipped. Its data element is still consumed, so the loop
                                        // resumes at the following element without adding
                                        // anything.
                                        ReadLfData(new StampAnnotation(), reader);
                                        reader.Read();
                                        continue;
                                    }
                                    // Rotation, color and opacity are applied the same way to
                                    // custom and stock stamps.
                                    stampAnnotation.Rotation = rotation;
                                    stampAnnotation.Color = LfColor.FromAbgr(color);
                                    if (opacity != -1)
                                    {
                                        stampAnnotation.Opacity = opacity;
                                    }
                                    ReadLfData(stampAnnotation, reader);
                                    reader.Read();
                                    annot = stampAnnotation;
                                }
                                break;
                            case AnnotationType.Attachment:
                                {
                                    // The attachment needs the page's entry id, page id and
                                    // session at construction, so it is tied to this page from the
                                    // start.
                                    AttachmentAnnotation attachmentAnnotation = new AttachmentAnnotation(pageInfo.EntryId, pageInfo.PageId, pageInfo.Session)
                                    {
                                        Position = new LfPoint(XmlUtility.GetAttributeAsInt32(reader, "Left"), XmlUtility.GetAttributeAsInt32(reader, "Top")),
                                        MimeType = reader.GetAttribute("MimeType"),
                                        FileName = reader.GetAttribute("Filename")
                                    };
                                    reader.Read();
                                    // The first child is an optional icon. When it has content,
                                    // ReadElementContentAsString consumes it. When it is empty,
                                    // Read steps over it. Either way, the reader then sits on the
                                    // element holding the attachment bytes.
                                    if (!reader.IsEmptyElement)
                                    {
                                        attachmentAnnotation.Icon = Convert.FromBase64String(reader.ReadElementContentAsString());
                                    }
                                    else
                                    {
                                        reader.Read();
                                    }
                                    // The attachment content is Base64 text and is decoded fully
                                    // into memory before anything is written.
                                    byte[] attachmentBuffer = Convert.FromBase64String(reader.ReadElementContentAsString());
                                    ReadLfData(attachmentAnnotation, reader);
                                    reader.Read();
                                    // This branch sets ZOrder and adds the annotation itself, then
                                    // breaks out with annot still null, so the shared add step
                                    // below does not add it a second time.
                                    attachmentAnnotation.ZOrder = zOrder;
                                    pageInfo.AddAnnotation(attachmentAnnotation);
                                    // The attachment is added to the page before its content is
                                    // written. The writer is opened for the declared MIME type and
                                    // the exact byte count, and disposing it ends the write.
                                    using (Stream attachmentWriter = attachmentAnnotation.GetAttachmentWriter(attachmentAnnotation.MimeType, attachmentBuffer.Length))
                                    {
                                        attachmentWriter.Write(attachmentBuffer, 0, attachmentBuffer.Length);
                                    }
                                    break;
                                }
                            case AnnotationType.Image:
                                {
                                    // An image's size is derived from edges. For example, Left 20,
                                    // Top 30, Right 70, Bottom 90 gives a size of 50 by 60.
                                    // Rotation here is a plain integer attribute, unlike the named
                                    // values stamps use.
                                    BitmapAnnotation bitmapAnnotation = new BitmapAnnotation();
                                    int opacity = XmlUtility.GetAttributeAsInt32(reader, "Opacity");
                                    if (opacity != -1)
                                    {
                                        bitmapAnnotation.Opacity = opacity;
                                    }
                                    bitmapAnnotation.Rotation = XmlUtility.GetAttributeAsInt32(reader, "Rotation");
                                    bitmapAnnotation.Position = new LfPoint(XmlUtility.GetAttributeAsInt32(reader, "Left"), XmlUtility.GetAttributeAsInt32(reader, "Top"));
                                    bitmapAnnotation.Size = new LfSize(XmlUtility.GetAttributeAsInt32(reader, "Right") - bitmapAnnotation.Position.X, XmlUtility.GetAttributeAsInt32(reader, "Bottom") - bitmapAnnotation.Position.Y);
                                    reader.Read();
                                    // After Read moves to the child element, its Base64 content
                                    // becomes the image bytes, and the reader moves past it.
                                    bitmapAnnotation.ImageData = Convert.FromBase64String(reader.ReadElementContentAsString());
                                    ReadLfData(bitmapAnnotation, reader);
                                    reader.Read();
                                    annot = bitmapAnnotation;
                                }
                                break;
                            case AnnotationType.Line:
                                {
                                    LineAnnotation lineAnnotation = new LineAnnotation();
                                    lineAnnotation.BeginStyle = (LineEndingStyle)XmlUtility.GetAttributeAsInt32(reader, "BeginStyle");
                                    lineAnnotation.EndStyle = (LineEndingStyle)XmlUtility.GetAttributeAsInt32(reader, "EndStyle");
                                    lineAnnotation.Color = LfColor.FromAbgr(XmlUtility.GetAttributeAsInt32(reader, "LineColor"));
                                    lineAnnotation.EndColor = LfColor.FromAbgr(XmlUtility.GetAttributeAsInt32(reader, "EndColor"));
                                    lineAnnotation.Thickness = XmlUtility.GetAttributeAsInt32(reader, "Thickness");
                                    int opacity = XmlUtility.GetAttributeAsInt32(reader, "Opacity");
                                    if (opacity != -1)
                                    {
                                        lineAnnotation.Opacity = opacity;
                                    }
                                    lineAnnotation.Style = (LineStyle)XmlUtility.GetAttributeAsInt32(reader, "LineStyle");
                                    // Enters the children so ReadPoints can find the Points
                                    // element. Its first two points become the line's ends. With
                                    // fewer than two points, the List indexer throws
                                    // ArgumentOutOfRangeException, which goes to the catch below.
                                    reader.Read();
                                    IList<LfPoint> points = ReadPoints(reader);
                                    lineAnnotation.BeginPosition = points[0];
                                    lineAnnotation.EndPosition = points[1];
                                    ReadLfData(lineAnnotation, reader);
                                    reader.Read();
                                    annot = lineAnnotation;
                                }
                                break;
                            case AnnotationType.Rectangle:
                                {
                                    // A rectangle is read entirely from attributes and has no
                                    // point list. Opacity -1 keeps the default.
                                    RectangleAnnotation rectangleAnnotation = new RectangleAnnotation();
                                    rectangleAnnotation.BorderColor = LfColor.FromAbgr(XmlUtility.GetAttributeAsInt32(reader, "LineColor"));
                                    rectangleAnnotation.FillColor = LfColor.FromAbgr(XmlUtility.GetAttributeAsInt32(reader, "FillColor"));
                                    rectangleAnnotation.BorderStyle = (LineStyle)XmlUtility.GetAttributeAsInt32(reader, "LineStyle");
                                    rectangleAnnotation.Style = (BoxStyle)XmlUtility.GetAttributeAsInt32(reader, "BoxStyle");
                                    rectangleAnnotation.BorderThickness = XmlUtility.GetAttributeAsInt32(reader, "Thickness");
                                    int opacity = XmlUtility.GetAttributeAsInt32(reader, "Opacity");
                                    if (opacity != -1)
                                    {
                                        rectangleAnnotation.Opacity = opacity;
                                    }
                                    rectangleAnnotation.Coordinates = LfRectangle.FromLTRB(XmlUtility.GetAttributeAsInt32(reader, "Left"), XmlUtility.GetAttributeAsInt32(reader, "Top"), XmlUtility.GetAttributeAsInt32(reader, "Right"), XmlUtility.GetAttributeAsInt32(reader, "Bottom"));
                                    ReadLfData(rectangleAnnotation, reader);
                                    reader.Read();
                                    annot = rectangleAnnotation;
                                }
                                break;
                            case AnnotationType.Polyline:
                                {
                                    // A polyline takes all points from the Points element in
                                    // document order.
                                    PolylineAnnotation polylineAnnotation = new PolylineAnnotation();
                                    polylineAnnotation.Color = LfColor.FromAbgr(XmlUtility.GetAttributeAsInt32(reader, "LineColor"));
                                    polylineAnnotation.FillColor = LfColor.FromAbgr(XmlUtility.GetAttributeAsInt32(reader, "FillColor"));
                                    polylineAnnotation.Thickness = XmlUtility.GetAttributeAsInt32(reader, "Thickness");
                                    int opacity = XmlUtility.GetAttributeAsInt32(reader, "Opacity");
                                    if (opacity != -1)
                                    {
                                        polylineAnnotation.Opacity = opacity;
                                    }
                                    polylineAnnotation.Style = (LineStyle)XmlUtility.GetAttributeAsInt32(reader, "LineStyle");
                                    polylineAnnotation.FillStyle = (FillStyle)XmlUtility.GetAttributeAsInt32(reader, "FillStyle");
                                    reader.Read();
                                    IList<LfPoint> points = ReadPoints(reader);
                                    polylineAnnotation.AddPoints(points);
                                    ReadLfData(polylineAnnotation, reader);
                                    reader.Read();
                                    annot = polylineAnnotation;
                                }
                                break;
                            case AnnotationType.Freehand:
                                {
                                    // A freehand shape is read like a polyline: attributes first,
                                    // then every point in order.
                                    FreeHandAnnotation freeHandAnnotation = new FreeHandAnnotation();
                                    freeHandAnnotation.Color = LfColor.FromAbgr(XmlUtility.GetAttributeAsInt32(reader, "LineColor"));
                                    freeHandAnnotation.FillColor = LfColor.FromAbgr(XmlUtility.GetAttributeAsInt32(reader, "FillColor"));
                                    freeHandAnnotation.FillStyle = (FillStyle)XmlUtility.GetAttributeAsInt32(reader, "FillStyle");
                                    freeHandAnnotation.Style = (LineStyle)XmlUtility.GetAttributeAsInt32(reader, "LineStyle");
                                    freeHandAnnotation.Thickness = XmlUtility.GetAttributeAsInt32(reader, "Thickness");
                                    int opacity = XmlUtility.GetAttributeAsInt32(reader, "Opacity");
                                    if (opacity != -1)
                                    {
                                        freeHandAnnotation.Opacity = opacity;
                                    }
                                    reader.Read();
                                    IList<LfPoint> points = ReadPoints(reader);
                                    freeHandAnnotation.AddPoints(points);
                                    ReadLfData(freeHandAnnotation, reader);
                                    reader.Read();
                                    annot = freeHandAnnotation;
                                }
                                break;
                            case AnnotationType.Callout:
                                {
                                    // A callout combines a focus point and its ending style with a
                                    // text box described by the Left, Top, Right and Bottom edges.
                                    CalloutAnnotation calloutAnnotation = new CalloutAnnotation();
                                    calloutAnnotation.FocusPosition = new LfPoint(XmlUtility.GetAttributeAsInt32(reader, "FocusX"), XmlUtility.GetAttributeAsInt32(reader, "FocusY"));
                                    calloutAnnotation.FocusStyle = (LineEndingStyle)XmlUtility.GetAttributeAsInt32(reader, "FocusStyle");
                                    calloutAnnotation.BorderThickness = XmlUtility.GetAttributeAsInt32(reader, "Thickness");
                                    calloutAnnotation.BorderStyle = (LineStyle)XmlUtility.GetAttributeAsInt32(reader, "LineStyle");
                                    calloutAnnotation.Opacity = XmlUtility.GetAttributeAsInt32(reader, "Opacity");
                                    calloutAnnotation.BorderColor = LfColor.FromAbgr(XmlUtility.GetAttributeAsInt32(reader, "LineColor"));
                                    calloutAnnotation.FillColor = LfColor.FromAbgr(XmlUtility.GetAttributeAsInt32(reader, "FillColor"));
                                    calloutAnnotation.Text = reader.GetAttribute("Text");
                                    // As with the text box, a TextSize of zero or less keeps the
                                    // default size.
                                    int textSize = XmlUtility.GetAttributeAsInt32(reader, "TextSize");
                                    if (textSize > 0)
                                    {
                                        calloutAnnotation.TextSize = textSize;
                                    }
                                    calloutAnnotation.Direction = (TextDirection)XmlUtility.GetAttributeAsInt32(reader, "Direction");
                                    calloutAnnotation.BoxCoordinates = LfRectangle.FromLTRB(XmlUtility.GetAttributeAsInt32(reader, "Left"), XmlUtility.GetAttributeAsInt32(reader, "Top"), XmlUtility.GetAttributeAsInt32(reader, "Right"), XmlUtility.GetAttributeAsInt32(reader, "Bottom"));
                                    ReadLfData(calloutAnnotation, reader);
                                    reader.Read();
                                    annot = calloutAnnotation;
                                }
                                break;
                            default:
                                break;
                        }

                        // annot is null for an unhandled type, for a text markup with no Linked
                        // element, and after the attachment branch. In all of these, nothing is
                        // added here.
                        if (annot != null)
                        {
                            annot.ZOrder = zOrder;
                            pageInfo.AddAnnotation(annot);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure for one annotation is passed to HandleStorageException,
                        // which decides what happens. If it returns, the loop goes on to the
                        // position check below.
                        ex.HandleStorageException();
                    }

                    // A bad or unknown annotation that left the reader on its own element is skipped,
                    // so that the loop goes on with the next one.
                    if (lineInfo != null && lineInfo.HasLineInfo() && lineInfo.LineNumber == line && lineInfo.LinePosition == position)
                    {
                        // Skip moves past the whole current element, including its children, onto
                        // its next sibling.
                        reader.Skip();
                    }
                }
            }
        }

        /// <summary>
        /// Maps the four named rotation values to degrees. Any other string, or a missing attribute
        /// giving null, yields 0.
        /// </summary>
        private static int GetRotation(string rotation)
        {
            int rotationInt = 0;
            switch (rotation)
            {
                case "BPRotate0":
                    rotationInt = 0;
                    break;
                case "BPRotate90":
                    rotationInt = 90;
                    break;
                case "BPRotate180":
                    rotationInt = 180;
                    break;
                case "BPRotate270":
                    rotationInt = 270;
                    break;
                default:
                    break;
            }
            return rotationInt;
        }

        /// <exception cref="ArgumentNullException" />
        /// <exception cref="SerializationException" />
        /// <exception cref="NullReferenceException" />
        private static IList<LfPoint> ReadPoints(XmlReader reader)
        {
            List<LfPoint> points = new List<LfPoint>();
            // Works whether the reader is already on Points or before it. If no Points element
            // follows, an empty list is returned.
            if (reader.Name == "Points" || reader.ReadToFollowing("Points"))
            {
                // Read enters Points, and the do-while reads its first child without checking that
                // child's name. ReadToNextSibling("Point") then moves across the siblings and
                // returns false at the Points end tag. For example, three Point children yield
                // three points in document order.
                reader.Read();
                do
                {
                    LfPoint p = new LfPoint(XmlUtility.GetAttributeAsInt32(reader, "Left"), XmlUtility.GetAttributeAsInt32(reader, "Top"));
                    points.Add(p);
                } while (reader.ReadToNextSibling("Point"));
            }
            return points;
        }

        /// <exception cref="ArgumentNullException" />
        /// <exception cref="SerializationException" />
        private static void ReadLfData(AnnotationBase annotation, XmlReader reader)
        {
            // Accepts the reader on LfData or anywhere before it. An IsNil attribute with any
            // value means no data is applied, though the element is still consumed.
            if (reader.Name == "LfData" || reader.ReadToFollowing("LfData"))
            {
                if (reader.GetAttribute("IsNil") == null)
                {
                    // A missing Comment attribute becomes an empty string, so the comment is
                    // always overwritten when LfData is present and not nil.
                    string comment = reader.GetAttribute("Comment") ?? string.Empty;
                    annotation.Comment = comment;

                    // IsProtected equal to 1 takes precedence. IsPrivate is set only when the
                    // annotation is not protected and IsPublic is 0, so a protected annotation is
                    // never also marked private here.
                    if (XmlUtility.GetAttributeAsInt32(reader, "IsProtected") == 1)
                    {
                        annotation.IsProtected = true;
                    }
                    else if (XmlUtility.GetAttributeAsInt32(reader, "IsPublic") == 0)
                    {
                        annotation.IsPrivate = true;
                    }
                }
                // Moves past the LfData element, which is what lets each branch's following Read
                // reach the next Annotation.
                reader.Read();
            }
        }

        /// <exception cref="ArgumentNullException" />
        /// <exception cref="SerializationException" />
        /// <exception cref="NullReferenceException" />
        private static IList<LfRectangle> ReadRectangles(XmlReader reader)
        {
            List<LfRectangle> rects = new List<LfRectangle>();
            // For an empty Rectangles element, the list stays empty and the reader is not moved.
            // Otherwise ReadToFollowing finds the first Rectangle, and each sibling Rectangle
            // becomes one LfRectangle built from its edges.
            if (!reader.IsEmptyElement && reader.ReadToFollowing("Rectangle"))
            {
                do
                {
                    LfRectangle rect = LfRectangle.FromLTRB(XmlUtility.GetAttributeAsInt32(reader, "Left"), XmlUtility.GetAttributeAsInt32(reader, "Top"), XmlUtility.GetAttributeAsInt32(reader, "Right"), XmlUtility.GetAttributeAsInt32(reader, "Bottom"));
                    rects.Add(rect);
                } while (reader.ReadToNextSibling("Rectangle"));
            }
            return rects;
        }
    }
}
