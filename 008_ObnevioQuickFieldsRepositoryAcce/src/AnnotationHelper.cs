/*
 * Translates annotations between two models. The Connection model has a single Annotation class
 * whose Type decides which of its properties matter. The RepositoryAccess model has one class per
 * annotation kind. Three public extension methods dispatch on the kind: ConvertToRAAnnotation
 * builds a new repository object, Update overwrites an existing one, and ConvertToAppAnnotation
 * builds a Connection object from a repository one. Each per-kind helper first copies the shared
 * fields through one of the two SetCommonProperties overloads, then maps the kind-specific fields
 * through small Convert overloads for colors, points, sizes, rectangles and rotation. Text-bound
 * kinds also take a PageInfo so they can be linked to the page's words, and stamps may read
 * document info or re-encode bitmap bytes as GIF.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Obnevio.QuickFields.Connection.Models.Application;
using Obnevio.QuickFields.Connection;
using AnnotationType = Obnevio.QuickFields.Connection.AnnotationType;

using Obnevio.RepositoryAccess.Common;
using Obnevio.RepositoryAccess;
using Obnevio.QuickFields.RepositoryAccess.ExceptionHandling;

namespace Obnevio.QuickFields.RepositoryAccess
{
    /// <summary>
    /// Represents a static class that contains helper methods relating to annotations.
    /// </summary>
    public static class AnnotationHelper
    {
        /// <summary>
        /// The method updates the given RepositoryAccess Annotation based on the values of the given Connection Annotation.
        /// </summary>
        /// <param name="raAnnotation">The RepositoryAccess Annotation to update.</param>
        /// <param name="annotation">The Connection Annotation that provides the new values.</param>
        /// <param name="pageInfo">The page info taken from the repository access page attribute.</param>
        public static void Update(this AnnotationBase raAnnotation, Annotation annotation, PageInfo pageInfo)
        {
            // The helper is chosen from the repository object's own AnnotationType, not from
            // annotation.Type, so the Connection values are always read as the kind the existing
            // object already is. Only the four text-bound kinds (highlight, redaction, strikeout,
            // underline) receive pageInfo. Stamps go through UpdateRAStampAnnotation here, which
            // keeps the existing object, while ConvertToRAAnnotation builds a new stamp through
            // its own path.
            switch (raAnnotation.AnnotationType)
            {
                case Obnevio.RepositoryAccess.AnnotationType.Highlight:
                    UpdateRAHighlightAnnotation(raAnnotation as HighlightAnnotation, annotation, pageInfo);
                    break;
                case Obnevio.RepositoryAccess.AnnotationType.Redaction:
                    UpdateRARedactionAnnotation(raAnnotation as RedactionAnnotation, annotation, pageInfo);
                    break;
                case Obnevio.RepositoryAccess.AnnotationType.Strikeout:
                    UpdateRAStrikeoutAnnotation(raAnnotation as StrikeoutAnnotation, annotation, pageInfo);
                    break;
                case Obnevio.RepositoryAccess.AnnotationType.Underline:
                    UpdateRAUnderlineAnnotation(raAnnotation as UnderlineAnnotation, annotation, pageInfo);
                    break;
                case Obnevio.RepositoryAccess.AnnotationType.Note:
                    UpdateRANoteAnnotation(raAnnotation as NoteAnnotation, annotation);
                    break;
                case Obnevio.RepositoryAccess.AnnotationType.Attachment:
                    UpdateRAAttachmentAnnotation(raAnnotation as AttachmentAnnotation, annotation);
                    break;
                case Obnevio.RepositoryAccess.AnnotationType.Text:
                    UpdateRATextBoxAnnotation(raAnnotation as TextBoxAnnotation, annotation);
                    break;
                case Obnevio.RepositoryAccess.AnnotationType.Image:
                    UpdateRABitmapAnnotation(raAnnotation as BitmapAnnotation, annotation);
                    break;
                case Obnevio.RepositoryAccess.AnnotationType.Line:
                    UpdateRALineAnnotation(raAnnotation as LineAnnotation, annotation);
                    break;
                case Obnevio.RepositoryAccess.AnnotationType.Rectangle:
                    UpdateRARectangleAnnotation(raAnnotation as RectangleAnnotation, annotation);
                    break;
                case Obnevio.RepositoryAccess.AnnotationType.Polyline:
                    UpdateRAPolylineAnnotation(raAnnotation as PolylineAnnotation, annotation);
                    break;
                case Obnevio.RepositoryAccess.AnnotationType.Callout:
                    UpdateRACalloutAnnotation(raAnnotation as CalloutAnnotation, annotation);
                    break;
                case Obnevio.RepositoryAccess.AnnotationType.Stamp:
                    UpdateRAStampAnnotation(raAnnotation as StampAnnotation, annotation);
                    break;
                case Obnevio.RepositoryAccess.AnnotationType.FreeHand:
                    UpdateRAFreeHandAnnotation(raAnnotation as FreeHandAnnotation, annotation);
                    break;
                default:
                    // Any repository AnnotationType value without a case above ends the update
                    // with a plain Exception whose message is the RAAnnotationTypeError resource
                    // formatted with that value; nothing on the object has been changed at that
                    // point.
                    throw new Exception(String.Format(Resources.RAAnnotationTypeError, raAnnotation.AnnotationType));
            }
        }

        /// <summary>
        /// The method converts a Connection Annotation to a RepositoryAccess Annotation.
        /// </summary>
        /// <param name="annotation">The Connection Annotation to convert.</param>
        /// <param name="pageInfo">The page info taken from the repository access page attribute.</param>
        /// <returns>A RepositoryAccess Annotation that represents the newly converted Connection Annotation.</returns>
        public static AnnotationBase ConvertToRAAnnotation(this Annotation annotation, PageInfo pageInfo)
        {
            // The two enums name several kinds differently, so this switch doubles as the name
            // map: Strikethrough becomes a StrikeoutAnnotation, StickyNote a NoteAnnotation,
            // TextBox a TextBoxAnnotation, Image a BitmapAnnotation, Polygon a PolylineAnnotation
            // and CalloutText a CalloutAnnotation. Each case builds a default object and fills it
            // with the same helper that Update uses, so creating and updating map fields
            // identically.
            switch (annotation.Type)
            {
                case AnnotationType.Highlight:
                    HighlightAnnotation highlightAnnotation = new HighlightAnnotation();
                    UpdateRAHighlightAnnotation(highlightAnnotation as HighlightAnnotation, annotation, pageInfo);
                    return highlightAnnotation;
                case AnnotationType.Redaction:
                    RedactionAnnotation redactionAnnotation = new RedactionAnnotation();
                    UpdateRARedactionAnnotation(redactionAnnotation as RedactionAnnotation, annotation, pageInfo);
                    return redactionAnnotation;
                case AnnotationType.Strikethrough:
                    StrikeoutAnnotation strikeoutAnnotation = new StrikeoutAnnotation();
                    UpdateRAStrikeoutAnnotation(strikeoutAnnotation as StrikeoutAnnotation, annotation, pageInfo);
                    return strikeoutAnnotation;
                case AnnotationType.Underline:
                    UnderlineAnnotation underlineAnnotation = new UnderlineAnnotation();
                    UpdateRAUnderlineAnnotation(underlineAnnotation as UnderlineAnnotation, annotation, pageInfo);
                    return underlineAnnotation;
                case AnnotationType.StickyNote:
                    NoteAnnotation noteAnnotation = new NoteAnnotation();
                    UpdateRANoteAnnotation(noteAnnotation as NoteAnnotation, annotation);
                    return noteAnnotation;
                case AnnotationType.Attachment:
                    AttachmentAnnotation attachmentAnnotation = new AttachmentAnnotation();
                    UpdateRAAttachmentAnnotation(attachmentAnnotation as AttachmentAnnotation, annotation);
                    return attachmentAnnotation;
                case AnnotationType.TextBox:
                    TextBoxAnnotation textBoxAnnotation = new TextBoxAnnotation();
                    UpdateRATextBoxAnnotation(textBoxAnnotation as TextBoxAnnotation, annotation);
                    return textBoxAnnotation;
                case AnnotationType.Image:
                    BitmapAnnotation bitmapAnnotation = new BitmapAnnotation();
                    UpdateRABitmapAnnotation(bitmapAnnotation as BitmapAnnotation, annotation);
                    return bitmapAnnotation;
                case AnnotationType.Line:
                    LineAnnotation lineAnnotation = new LineAnnotation();
                    UpdateRALineAnnotation(lineAnnotation as LineAnnotation, annotation);
                    return lineAnnotation;
                case AnnotationType.Rectangle:
                    RectangleAnnotation rectangleAnnotation = new RectangleAnnotation();
                    UpdateRARectangleAnnotation(rectangleAnnotation as RectangleAnnotation, annotation);
                    return rectangleAnnotation;
                case AnnotationType.Polygon:
                    PolylineAnnotation polyineAnnotation = new PolylineAnnotation();
                    UpdateRAPolylineAnnotation(polyineAnnotation as PolylineAnnotation, annotation);
                    return polyineAnnotation;
                case AnnotationType.CalloutText:
                    CalloutAnnotation calloutAnnotation = new CalloutAnnotation();
                    UpdateRACalloutAnnotation(calloutAnnotation as CalloutAnnotation, annotation);
                    return calloutAnnotation;
                // Stamps are the one kind not built by new-then-update, because a stamp without a
                // positive StampId needs constructor arguments drawn from the page and from the
                // image data.
                case AnnotationType.Stamp:
                    return CreateRAStampAnnotation(annotation, pageInfo);
                case AnnotationType.FreeHand:
                    FreeHandAnnotation freeHandAnnotation = new FreeHandAnnotation();
                    UpdateRAFreeHandAnnotation(freeHandAnnotation as FreeHandAnnotation, annotation);
                    return freeHandAnnotation;
                default:
                    // A Connection type with no case here throws a plain Exception built from the
                    // AnnotationTypeNotSupported resource and the type value; no repository object
                    // is returned.
                    throw new Exception(String.Format(Resources.AnnotationTypeNotSupported, annotation.Type));
            }
        }

        /// <summary>
        /// The method converts a RepositoryAccess Annotation to a Connection Annotation.
        /// </summary>
        /// <param name="raAnnotation">The RepositoryAccess Annotation to convert.</param>
        /// <returns>A Connection Annotation that represents the newly converted RepositoryAccess Annotation.</returns>
        public static Annotation ConvertToAppAnnotation(this AnnotationBase raAnnotation)
        {
            // Mirrors ConvertToRAAnnotation in the opposite direction. Direct casts are used, so a
            // repository object whose runtime class does not match its AnnotationType throws
            // InvalidCastException at the cast. Each helper sets annotation.Type itself, so the
            // kind of the returned Connection object is fixed inside the helper, not by this
            // switch.
            switch (raAnnotation.AnnotationType)
            {
                case Obnevio.RepositoryAccess.AnnotationType.Highlight:
                    Annotation highlightAnnotation = new Annotation();
                    UpdateAppHighlightAnnotation(highlightAnnotation, (HighlightAnnotation)raAnnotation);
                    return highlightAnnotation;
                case Obnevio.RepositoryAccess.AnnotationType.Redaction:
                    Annotation redactionAnnotation = new Annotation();
                    UpdateAppRedactionAnnotation(redactionAnnotation, (RedactionAnnotation)raAnnotation);
                    return redactionAnnotation;
                case Obnevio.RepositoryAccess.AnnotationType.Strikeout:
                    Annotation strikethroughAnnotation = new Annotation();
                    UpdateAppStrikethroughAnnotation(strikethroughAnnotation, (StrikeoutAnnotation)raAnnotation);
                    return strikethroughAnnotation;
                case Obnevio.RepositoryAccess.AnnotationType.Underline:
                    Annotation underlineAnnotation = new Annotation();
                    UpdateAppUnderlineAnnotation(underlineAnnotation, (UnderlineAnnotation)raAnnotation);
                    return underlineAnnotation;
                case Obnevio.RepositoryAccess.AnnotationType.Note:
                    Annotation stickyNoteAnnotation = new Annotation();
                    UpdateAppStickyNoteAnnotation(stickyNoteAnnotation, (NoteAnnotation)raAnnotation);
                    return stickyNoteAnnotation;
                case Obnevio.RepositoryAccess.AnnotationType.Attachment:
                    Annotation attachmentAnnotation = new Annotation();
                    UpdateAppAttachmentAnnotation(attachmentAnnotation, (AttachmentAnnotation)raAnnotation);
                    return attachmentAnnotation;
                case Obnevio.RepositoryAccess.AnnotationType.Text:
                    Annotation textBoxAnnotation = new Annotation();
                    UpdateAppTextBoxAnnotation(textBoxAnnotation, (TextBoxAnnotation)raAnnotation);
                    return textBoxAnnotation;
                case Obnevio.RepositoryAccess.AnnotationType.Image:
                    Annotation imageAnnotation = new Annotation();
                    UpdateAppImageAnnotation(imageAnnotation, (BitmapAnnotation)raAnnotation);
                    return imageAnnotation;
                case Obnevio.RepositoryAccess.AnnotationType.Line:
                    Annotation lineAnnotation = new Annotation();
                    UpdateAppLineAnnotation(lineAnnotation, (LineAnnotation)raAnnotation);
                    return lineAnnotation;
                case Obnevio.RepositoryAccess.AnnotationType.Rectangle:
                    Annotation rectangleAnnotation = new Annotation();
                    UpdateAppRectangleAnnotation(rectangleAnnotation, (RectangleAnnotation)raAnnotation);
                    return rectangleAnnotation;
                case Obnevio.RepositoryAccess.AnnotationType.Polyline:
                    Annotation polygonAnnotation = new Annotation();
                    UpdateAppPolygonAnnotation(polygonAnnotation, (PolylineAnnotation)raAnnotation);
                    return polygonAnnotation;
                case Obnevio.RepositoryAccess.AnnotationType.Callout:
                    Annotation calloutAnnotation = new Annotation();
                    UpdateAppCalloutTextAnnotation(calloutAnnotation, (CalloutAnnotation)raAnnotation);
                    return calloutAnnotation;
                case Obnevio.RepositoryAccess.AnnotationType.Stamp:
                    Annotation stampAnnotation = new Annotation();
                    UpdateAppStampAnnotation(stampAnnotation, (StampAnnotation)raAnnotation);
                    return stampAnnotation;
                case Obnevio.RepositoryAccess.AnnotationType.FreeHand:
                    Annotation freehandAnnotation = new Annotation();
                    UpdateAppFreeHandAnnotation(freehandAnnotation, (FreeHandAnnotation)raAnnotation);
                    return freehandAnnotation;
                default:
                    // Same failure as in Update: a repository kind without a case throws a plain
                    // Exception formatted from RAAnnotationTypeError.
                    throw new Exception(String.Format(Resources.RAAnnotationTypeError, raAnnotation.AnnotationType));
            }
        }

        /// <summary>
        /// Reads the page's text as words and the page's location data through pageInfo, wraps both
        /// in a TextLinker and passes it to LinkTextToImage on the annotation. Both page reads run
        /// on every call, which is why the text-bound helpers call this only when a link is still
        /// missing.
        /// </summary>
        private static void LinkAnnotation(TextAnnotation textAnnotation, PageInfo pageInfo)
        {
            textAnnotation.LinkTextToImage(new TextLinker(pageInfo.ReadTextPagePartAsWords(), pageInfo.ReadLocationsPagePart()));
        }

        #region Connection to RepositoryAccess

        /// <summary>
        /// Highlight takes its color from FillColor, while strikeout and underline take LineColor;
        /// UpdateAppHighlightAnnotation maps it back to FillColor, so both directions must change
        /// together.
        /// </summary>
        private static void UpdateRAHighlightAnnotation(this HighlightAnnotation highlightAnnotation, Annotation annotation, PageInfo pageInfo)
        {
            SetCommonProperties(highlightAnnotation, annotation);

            highlightAnnotation.Color = Convert(annotation.FillColor);
            highlightAnnotation.ImageRectangles = Convert(annotation.Rectangles);
            // Text offsets below zero are clamped to 0: a Connection TextEnd of -1 is stored as 0,
            // while 12 stays 12. The reverse helpers copy the stored values back unchanged, so a
            // -1 comes back as 0 after a round trip.
            highlightAnnotation.TextEnd = annotation.TextEnd > -1 ? annotation.TextEnd : 0;
            highlightAnnotation.TextStart = annotation.TextStart > -1 ? annotation.TextStart : 0;

            // Linking happens only when the Connection side asks for it and the repository object
            // is not linked yet, so repeated updates do not rebuild the link. A Connection
            // IsLinked of false is not acted on: an already linked annotation stays linked.
            if (annotation.IsLinked && !highlightAnnotation.IsLinked)
            {
                LinkAnnotation(highlightAnnotation, pageInfo);
            }
        }

        private static void UpdateRARedactionAnnotation(this RedactionAnnotation redactionAnnotation, Annotation annotation, PageInfo pageInfo)
        {
            SetCommonProperties(redactionAnnotation, annotation);

            redactionAnnotation.Color = Convert(annotation.FillColor);
            redactionAnnotation.ImageRectangles = Convert(annotation.Rectangles);
            // IsSeeThru on the Connection side is stored as IsWhiteout here and is read back into
            // IsSeeThru by UpdateAppRedactionAnnotation.
            redactionAnnotation.IsWhiteout = annotation.IsSeeThru;
            redactionAnnotation.TextEnd = annotation.TextEnd > -1 ? annotation.TextEnd : 0;
            redactionAnnotation.TextStart = annotation.TextStart > -1 ? annotation.TextStart : 0;

            if (annotation.IsLinked && !redactionAnnotation.IsLinked)
            {
                LinkAnnotation(redactionAnnotation, pageInfo);
            }
        }

        private static void UpdateRAStrikeoutAnnotation(this StrikeoutAnnotation strikeoutAnnotation, Annotation annotation, PageInfo pageInfo)
        {
            SetCommonProperties(strikeoutAnnotation, annotation);

            strikeoutAnnotation.Color = Convert(annotation.LineColor);
            // The Connection Rotation is turned into a text direction through ConvertToDirection,
            // e.g. Rotate180 becomes UpSideDown; ConvertToRotation undoes this on the way back.
            strikeoutAnnotation.Direction = ConvertToDirection(annotation.Rotation);
            strikeoutAnnotation.ImageRectangles = Convert(annotation.Rectangles);
            strikeoutAnnotation.TextEnd = annotation.TextEnd > -1 ? annotation.TextEnd : 0;
            strikeoutAnnotation.TextStart = annotation.TextStart > -1 ? annotation.TextStart : 0;

            if (annotation.IsLinked && !strikeoutAnnotation.IsLinked)
            {
                LinkAnnotation(strikeoutAnnotation, pageInfo);
            }
        }

        private static void UpdateRAUnderlineAnnotation(this UnderlineAnnotation underlineAnnotation, Annotation annotation, PageInfo pageInfo)
        {
            SetCommonProperties(underlineAnnotation, annotation);

            underlineAnnotation.Color = Convert(annotation.LineColor);
            underlineAnnotation.Direction = ConvertToDirection(annotation.Rotation);
            underlineAnnotation.ImageRectangles = Convert(annotation.Rectangles);
            underlineAnnotation.TextEnd = annotation.TextEnd > -1 ? annotation.TextEnd : 0;
            underlineAnnotation.TextStart = annotation.TextStart > -1 ? annotation.TextStart : 0;

            if (annotation.IsLinked && !underlineAnnotation.IsLinked)
            {
                LinkAnnotation(underlineAnnotation, pageInfo);
            }
        }

        /// <summary>
        /// A note has no page text to link, so it takes no PageInfo; it is placed at a single
        /// point, and its color comes from FillColor.
        /// </summary>
        private static void UpdateRANoteAnnotation(this NoteAnnotation noteAnnotation, Annotation annotation)
        {
            SetCommonProperties(noteAnnotation, annotation);

            noteAnnotation.Color = Convert(annotation.FillColor);
            noteAnnotation.KeepHistory = annotation.KeepHistory;
            noteAnnotation.Position = Convert(annotation.Position);
            noteAnnotation.Text = annotation.Text;
        }

        /// <summary>
        /// AttachmentLength is read only in the other direction; this update leaves the repository
        /// object's own length as it is.
        /// </summary>
        private static void UpdateRAAttachmentAnnotation(this AttachmentAnnotation attachmentAnnotation, Annotation annotation)
        {
            SetCommonProperties(attachmentAnnotation, annotation);

            attachmentAnnotation.FileName = annotation.Filename;
            attachmentAnnotation.Icon = annotation.Icon;
            attachmentAnnotation.MimeType = annotation.MimeType;
            attachmentAnnotation.Position = Convert(annotation.Position);
        }

        private static void UpdateRATextBoxAnnotation(this TextBoxAnnotation textBoxAnnotation, Annotation annotation)
        {
            SetCommonProperties(textBoxAnnotation, annotation);

            // The box border is fed from the Connection line fields: LineColor, LineStyle and
            // Thickness become BorderColor, BorderStyle and BorderThickness.
            textBoxAnnotation.BorderColor = Convert(annotation.LineColor);
            textBoxAnnotation.BorderStyle = annotation.LineStyle;
            textBoxAnnotation.BorderThickness = annotation.Thickness;
            textBoxAnnotation.Coordinates = Convert(annotation.Rectangle);
            textBoxAnnotation.Direction = ConvertToDirection(annotation.Rotation);
            textBoxAnnotation.FillColor = Convert(annotation.FillColor);
            // A negative Opacity leaves the repository value untouched, which on a newly created
            // object means its default. Zero and positive values are copied as they are; the same
            // guard appears in every helper that sets opacity.
            if (annotation.Opacity >= 0)
                textBoxAnnotation.Opacity = annotation.Opacity;
            textBoxAnnotation.Text = annotation.Text;
            textBoxAnnotation.TextSize = annotation.TextSize;
        }

        private static void UpdateRABitmapAnnotation(this BitmapAnnotation bitmapAnnotation, Annotation annotation)
        {
            SetCommonProperties(bitmapAnnotation, annotation);

            bitmapAnnotation.ImageData = annotation.Data;
            if (annotation.Opacity >= 0)
                bitmapAnnotation.Opacity = annotation.Opacity;
            bitmapAnnotation.Position = Convert(annotation.Position);
            // The Rotation enum is stored as its underlying integer and cast back in
            // UpdateAppImageAnnotation, so both sides rely on the enum's numbering rather than on
            // the direction mapping used for text-bearing kinds.
            bitmapAnnotation.Rotation = (int)annotation.Rotation;
            bitmapAnnotation.Size = Convert(annotation.Size);
        }

        private static void UpdateRALineAnnotation(this LineAnnotation lineAnnotation, Annotation annotation)
        {
            SetCommonProperties(lineAnnotation, annotation);

            // The single Connection Position serves as the line's begin point; the end point
            // travels in the separate EndPosition field, and EndColor is mapped apart from the
            // main LineColor.
            lineAnnotation.BeginPosition = Convert(annotation.Position);
            lineAnnotation.BeginStyle = annotation.BeginStyle;
            lineAnnotation.Color = Convert(annotation.LineColor);
            lineAnnotation.EndColor = Convert(annotation.EndColor);
            lineAnnotation.EndPosition = Convert(annotation.EndPosition);
            lineAnnotation.EndStyle = annotation.EndStyle;
            if (annotation.Opacity >= 0)
                lineAnnotation.Opacity = annotation.Opacity;
            lineAnnotation.Style = annotation.LineStyle;
            lineAnnotation.Thickness = annotation.Thickness;
        }

        private static void UpdateRARectangleAnnotation(this RectangleAnnotation rectangleAnnotation, Annotation annotation)
        {
            SetCommonProperties(rectangleAnnotation, annotation);

            rectangleAnnotation.BorderColor = Convert(annotation.LineColor);
            rectangleAnnotation.BorderStyle = annotation.LineStyle;
            rectangleAnnotation.BorderThickness = annotation.Thickness;
            rectangleAnnotation.Coordinates = Convert(annotation.Rectangle);
            rectangleAnnotation.FillColor = Convert(annotation.FillColor);
            if (annotation.Opacity >= 0)
                rectangleAnnotation.Opacity = annotation.Opacity;
            // The Connection BoxStyle is stored as the rectangle's Style, and
            // UpdateAppRectangleAnnotation reads Style back into BoxStyle.
            rectangleAnnotation.Style = annotation.BoxStyle;
        }

        /// <summary>
        /// Points are replaced, not merged: the existing list is emptied from index 0 for
        /// PointCount items before the converted points are added. Adding first would make the
        /// removal delete the new points too.
        /// </summary>
        private static void UpdateRAPolylineAnnotation(this PolylineAnnotation polylineAnnotation, Annotation annotation)
        {
            SetCommonProperties(polylineAnnotation, annotation);

            polylineAnnotation.Color = Convert(annotation.LineColor);
            polylineAnnotation.FillColor = Convert(annotation.FillColor);
            polylineAnnotation.FillStyle = annotation.FillStyle;
            if (annotation.Opacity >= 0)
                polylineAnnotation.Opacity = annotation.Opacity;
            polylineAnnotation.Style = annotation.LineStyle;
            polylineAnnotation.Thickness = annotation.Thickness;

            // Clear existing points
            polylineAnnotation.RemovePoints(0, polylineAnnotation.PointCount);

            // Add the new points from the annotation
            polylineAnnotation.AddPoints(Convert(annotation.Points));
        }

        /// <summary>
        /// The Connection Rectangle becomes the callout box and Position becomes the focus point
        /// the callout points at, with FocusStyle carried across alongside it.
        /// </summary>
        private static void UpdateRACalloutAnnotation(this CalloutAnnotation calloutAnnotation, Annotation annotation)
        {
            SetCommonProperties(calloutAnnotation, annotation);

            calloutAnnotation.BorderColor = Convert(annotation.LineColor);
            calloutAnnotation.BorderStyle = annotation.LineStyle;
            calloutAnnotation.BorderThickness = annotation.Thickness;
            calloutAnnotation.BoxCoordinates = Convert(annotation.Rectangle);
            calloutAnnotation.Direction = ConvertToDirection(annotation.Rotation);
            calloutAnnotation.FillColor = Convert(annotation.FillColor);
            calloutAnnotation.FocusPosition = Convert(annotation.Position);
            calloutAnnotation.FocusStyle = annotation.FocusStyle;
            if (annotation.Opacity >= 0)
                calloutAnnotation.Opacity = annotation.Opacity;
            calloutAnnotation.Text = annotation.Text;
            calloutAnnotation.TextSize = annotation.TextSize;
        }

        /// <summary>
        /// Builds a new stamp instead of filling a default one, because a custom stamp needs its
        /// image and size at construction. Used only by ConvertToRAAnnotation; Update goes through
        /// UpdateRAStampAnnotation.
        /// </summary>
        private static AnnotationBase CreateRAStampAnnotation(Annotation annotation, PageInfo pageInfo)
        {
            // A positive StampId refers to an existing stamp, so the parameterless constructor is
            // enough. Otherwise the stamp is built as a custom one from the document info looked
            // up by pageInfo.EntryId in pageInfo.Session, the page number, the raw Data bytes, and
            // the rectangle's width and height. A StampId of 0 or -1 takes the custom branch.
            StampAnnotation raStampAnnotation = annotation.StampId > 0 ? new StampAnnotation() : new StampAnnotation(Obnevio.RepositoryAccess.Document.GetDocumentInfo(pageInfo.EntryId, pageInfo.Session), pageInfo.PageNumber, annotation.Data, annotation.Rectangle.Width, annotation.Rectangle.Height);
            SetCommonProperties(raStampAnnotation, annotation);

            // Only the id branch assigns StampId; a custom stamp keeps the id its constructor
            // leaves it with.
            if (annotation.StampId > 0)
            {
                raStampAnnotation.StampId = annotation.StampId;
            }

            raStampAnnotation.Color = Convert(annotation.FillColor);
            raStampAnnotation.Coordinates = Convert(annotation.Rectangle);
            if (annotation.Opacity >= 0)
                raStampAnnotation.Opacity = annotation.Opacity;
            raStampAnnotation.Position = Convert(annotation.Position);
            raStampAnnotation.Rotation = (int)annotation.Rotation;
            return raStampAnnotation;
        }

        /// <summary>
        /// Unlike CreateRAStampAnnotation, this keeps the existing object, so a custom stamp's
        /// image is replaced through CustomData instead of through the constructor.
        /// </summary>
        private static void UpdateRAStampAnnotation(this StampAnnotation stampAnnotation, Annotation annotation)
        {
            SetCommonProperties(stampAnnotation, annotation);

            stampAnnotation.Color = Convert(annotation.FillColor);
            stampAnnotation.Coordinates = Convert(annotation.Rectangle);
            if (annotation.Opacity >= 0)
                stampAnnotation.Opacity = annotation.Opacity;
            stampAnnotation.Position = Convert(annotation.Position);
            stampAnnotation.Rotation = (int)annotation.Rotation;
            if (annotation.StampId > 0)
            {
                stampAnnotation.StampId = annotation.StampId;
            }
            else
            {
                // The raw Data bytes are stored as Base64 text; Convert.ToBase64String throws
                // ArgumentNullException on a null array. The System prefix is needed because the
                // local Convert overloads hide the System.Convert class inside this type.
                stampAnnotation.CustomData = System.Convert.ToBase64String(annotation.Data);
            }
        }

        private static void UpdateRAFreeHandAnnotation(this FreeHandAnnotation freeHandAnnotation, Annotation annotation)
        {
            // Free-hand drawing mirrors the polyline update, except for the opacity rule below.
            SetCommonProperties(freeHandAnnotation, annotation);

            freeHandAnnotation.Color = Convert(annotation.LineColor);
            freeHandAnnotation.FillColor = Convert(annotation.FillColor);
            freeHandAnnotation.FillStyle = annotation.FillStyle;
            if (annotation.Opacity >= 0)
                freeHandAnnotation.Opacity = annotation.Opacity == 0 ? 100 : annotation.Opacity;
            freeHandAnnotation.Style = annotation.LineStyle;
            freeHandAnnotation.Thickness = annotation.Thickness;

            // Clear existing points
            freeHandAnnotation.RemovePoints(0, freeHandAnnotation.PointCount);

            // Add the new points from the annotation
            freeHandAnnotation.AddPoints(Convert(annotation.Points));
        }

        /// <summary>
        /// Builds a new list in input order, so an empty input gives an empty list; a null input
        /// throws when foreach reads it.
        /// </summary>
        private static IList<LfRectangle> Convert(this IList<Rectangle> rectangles)
        {
            List<LfRectangle> lfRectangles = new List<LfRectangle>();
            foreach (var rectangle in rectangles)
            {
                lfRectangles.Add(Convert(rectangle));
            }
            return lfRectangles;
        }

        /// <summary>
        /// Coordinates are copied field by field with no scaling or offset, so a Rectangle at (10,
        /// 20) sized 30 by 40 becomes an LfRectangle with the same four numbers.
        /// </summary>
        private static LfRectangle Convert(this Rectangle rectangle)
        {
            return new LfRectangle(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }

        private static LfSize Convert(this Size size)
        {
            return new LfSize(size.Width, size.Height);
        }

        /// <summary>
        /// Same pattern as the rectangle list: a new list in input order, empty in gives empty out.
        /// </summary>
        private static IList<LfPoint> Convert(this IList<Point> points)
        {
            List<LfPoint> lfPoints = new List<LfPoint>();
            foreach (var point in points)
            {
                lfPoints.Add(Convert(point));
            }
            return lfPoints;
        }

        private static LfPoint Convert(this Point point)
        {
            return new LfPoint(point.X, point.Y);
        }

        /// <summary>
        /// The color travels as one packed 32-bit ARGB integer, so alpha is kept; opaque red goes
        /// across as 0xFFFF0000 and comes back through the reverse overload with the same value.
        /// </summary>
        private static LfColor Convert(this Color color)
        {
            return LfColor.FromArgb(color.ToArgb());
        }

        /// <summary>
        /// Only the three quarter turns have their own direction; Rotate0 and any other Rotation
        /// value fall to Horizontal. For those three turns and Rotate0, ConvertToRotation is the
        /// exact inverse.
        /// </summary>
        private static TextDirection ConvertToDirection(this Rotation rotation)
        {
            switch (rotation)
            {
                case Rotation.Rotate90:
                    return TextDirection.Vertical;
                case Rotation.Rotate180:
                    return TextDirection.UpSideDown;
                case Rotation.Rotate270:
                    return TextDirection.Vertical270;
                default:
                    return TextDirection.Horizontal;
            }
        }

        /// <summary>
        /// Only Comment, IsPrivate, IsProtected and ZOrder are written into the repository object.
        /// Ids, page number, creator, dates and version flow only from the repository side into the
        /// Connection annotation.
        /// </summary>
        private static void SetCommonProperties(this AnnotationBase raAnnotation, Annotation annotation)
        {
            raAnnotation.Comment = annotation.Comment;
            raAnnotation.IsPrivate = annotation.IsPrivate;
            raAnnotation.IsProtected = annotation.IsProtected;
            raAnnotation.ZOrder = annotation.ZOrder;
        }

        #endregion Connection to RepositoryAccess

        #region RepositoryAccess to Connection

        /// <summary>
        /// Each helper in this region sets annotation.Type first, then copies the common fields,
        /// then the kind's own fields, so the returned annotation always carries the Connection
        /// name of its kind.
        /// </summary>
        private static void UpdateAppHighlightAnnotation(this Annotation annotation, HighlightAnnotation highlightAnnotation)
        {
            annotation.Type = AnnotationType.Highlight;
            SetCommonProperties(annotation, highlightAnnotation);

            // The repository highlight Color becomes FillColor, matching the forward mapping;
            // TextStart and TextEnd are copied as stored, already clamped to at least 0 if written
            // through this class.
            annotation.FillColor = Convert(highlightAnnotation.Color);
            annotation.Rectangles = Convert(highlightAnnotation.ImageRectangles);
            annotation.TextEnd = highlightAnnotation.TextEnd;
            annotation.TextStart = highlightAnnotation.TextStart;
            annotation.IsLinked = highlightAnnotation.IsLinked;
        }

        private static void UpdateAppRedactionAnnotation(this Annotation annotation, RedactionAnnotation redactionAnnotation)
        {
            annotation.Type = AnnotationType.Redaction;
            SetCommonProperties(annotation, redactionAnnotation);

            annotation.FillColor = Convert(redactionAnnotation.Color);
            annotation.Rectangles = Convert(redactionAnnotation.ImageRectangles);
            annotation.IsSeeThru = redactionAnnotation.IsWhiteout;
            annotation.TextEnd = redactionAnnotation.TextEnd;
            annotation.TextStart = redactionAnnotation.TextStart;
            annotation.IsLinked = redactionAnnotation.IsLinked;
        }

        private static void UpdateAppStrikethroughAnnotation(this Annotation annotation, StrikeoutAnnotation strikeoutAnnotation)
        {
            annotation.Type = AnnotationType.Strikethrough;
            SetCommonProperties(annotation, strikeoutAnnotation);

            // Strikeout and underline colors go back to LineColor, not FillColor, mirroring the
            // forward helpers.
            annotation.LineColor = Convert(strikeoutAnnotation.Color);
            annotation.Rotation = ConvertToRotation(strikeoutAnnotation.Direction);
            annotation.Rectangles = Convert(strikeoutAnnotation.ImageRectangles);
            annotation.TextEnd = strikeoutAnnotation.TextEnd;
            annotation.TextStart = strikeoutAnnotation.TextStart;
            annotation.IsLinked = strikeoutAnnotation.IsLinked;
        }

        private static void UpdateAppUnderlineAnnotation(this Annotation annotation, UnderlineAnnotation underlineAnnotation)
        {
            annotation.Type = AnnotationType.Underline;
            SetCommonProperties(annotation, underlineAnnotation);

            annotation.LineColor = Convert(underlineAnnotation.Color);
            annotation.Rotation = ConvertToRotation(underlineAnnotation.Direction);
            annotation.Rectangles = Convert(underlineAnnotation.ImageRectangles);
            annotation.TextEnd = underlineAnnotation.TextEnd;
            annotation.TextStart = underlineAnnotation.TextStart;
            annotation.IsLinked = underlineAnnotation.IsLinked;
        }

        private static void UpdateAppStickyNoteAnnotation(this Annotation annotation, NoteAnnotation noteAnnotation)
        {
            annotation.Type = AnnotationType.StickyNote;
            SetCommonProperties(annotation, noteAnnotation);

            // The note color returns in FillColor and the note's single point in Position,
            // matching UpdateRANoteAnnotation.
            annotation.FillColor = Convert(noteAnnotation.Color);
            annotation.KeepHistory = noteAnnotation.KeepHistory;
            annotation.Position = Convert(noteAnnotation.Position);
            annotation.Text = noteAnnotation.Text;
        }

        private static void UpdateAppAttachmentAnnotation(this Annotation annotation, AttachmentAnnotation attachmentAnnotation)
        {
            annotation.Type = AnnotationType.Attachment;
            SetCommonProperties(annotation, attachmentAnnotation);

            annotation.Filename = attachmentAnnotation.FileName;
            annotation.Icon = attachmentAnnotation.Icon;
            annotation.MimeType = attachmentAnnotation.MimeType;
            annotation.Position = Convert(attachmentAnnotation.Position);
            // The attachment length exists only in this direction; the forward helper never writes
            // it.
            annotation.AttachmentLength = attachmentAnnotation.AttachmentLength;
        }

        private static void UpdateAppTextBoxAnnotation(this Annotation annotation, TextBoxAnnotation textBoxAnnotation)
        {
            annotation.Type = AnnotationType.TextBox;
            SetCommonProperties(annotation, textBoxAnnotation);

            annotation.LineColor = Convert(textBoxAnnotation.BorderColor);
            annotation.LineStyle = textBoxAnnotation.BorderStyle;
            annotation.Thickness = textBoxAnnotation.BorderThickness;
            annotation.Rectangle = Convert(textBoxAnnotation.Coordinates);
            annotation.Rotation = ConvertToRotation(textBoxAnnotation.Direction);
            annotation.FillColor = Convert(textBoxAnnotation.FillColor);
            // Opacity is copied without the negative-value guard used in the forward helpers, so
            // whatever the repository object holds is passed on.
            annotation.Opacity = textBoxAnnotation.Opacity;
            annotation.Text = textBoxAnnotation.Text;
            annotation.TextSize = textBoxAnnotation.TextSize;
        }

        private static void UpdateAppImageAnnotation(this Annotation annotation, BitmapAnnotation bitmapAnnotation)
        {
            annotation.Type = AnnotationType.Image;
            SetCommonProperties(annotation, bitmapAnnotation);

            annotation.Data = bitmapAnnotation.ImageData;
            annotation.Opacity = bitmapAnnotation.Opacity;
            annotation.Position = Convert(bitmapAnnotation.Position);
            // Casts the stored integer back into the Rotation enum, the inverse of the forward
            // cast; a number with no named Rotation member still casts without error.
            annotation.Rotation = (Rotation)bitmapAnnotation.Rotation;
            annotation.Size = Convert(bitmapAnnotation.Size);
        }

        private static void UpdateAppLineAnnotation(this Annotation annotation, LineAnnotation lineAnnotation)
        {
            annotation.Type = AnnotationType.Line;
            SetCommonProperties(annotation, lineAnnotation);

            // The begin point goes into the general Position field, as in the forward mapping.
            annotation.Position = Convert(lineAnnotation.BeginPosition);
            annotation.BeginStyle = lineAnnotation.BeginStyle;
            annotation.LineColor = Convert(lineAnnotation.Color);
            annotation.EndColor = Convert(lineAnnotation.EndColor);
            annotation.EndPosition = Convert(lineAnnotation.EndPosition);
            annotation.EndStyle = lineAnnotation.EndStyle;
            annotation.Opacity = lineAnnotation.Opacity;
            annotation.LineStyle = lineAnnotation.Style;
            annotation.Thickness = lineAnnotation.Thickness;
        }

        private static void UpdateAppRectangleAnnotation(this Annotation annotation, RectangleAnnotation rectangleAnnotation)
        {
            annotation.Type = AnnotationType.Rectangle;
            SetCommonProperties(annotation, rectangleAnnotation);

            annotation.LineColor = Convert(rectangleAnnotation.BorderColor);
            annotation.LineStyle = rectangleAnnotation.BorderStyle;
            annotation.Thickness = rectangleAnnotation.BorderThickness;
            annotation.Rectangle = Convert(rectangleAnnotation.Coordinates);
            annotation.FillColor = Convert(rectangleAnnotation.FillColor);
            annotation.Opacity = rectangleAnnotation.Opacity;
            annotation.BoxStyle = rectangleAnnotation.Style;
        }

        private static void UpdateAppPolygonAnnotation(this Annotation annotation, PolylineAnnotation polylineAnnotation)
        {
            annotation.Type = AnnotationType.Polygon;
            SetCommonProperties(annotation, polylineAnnotation);

            annotation.LineColor = Convert(polylineAnnotation.Color);
            annotation.FillColor = Convert(polylineAnnotation.FillColor);
            annotation.FillStyle = polylineAnnotation.FillStyle;
            annotation.Opacity = polylineAnnotation.Opacity;
            annotation.LineStyle = polylineAnnotation.Style;
            annotation.Thickness = polylineAnnotation.Thickness;
            // Points are converted into a new list, and PointCount is copied from the repository
            // object rather than counted from that list.
            annotation.Points = Convert(polylineAnnotation.Points);
            annotation.PointCount = polylineAnnotation.PointCount;
        }

        private static void UpdateAppCalloutTextAnnotation(this Annotation annotation, CalloutAnnotation calloutAnnotation)
        {
            annotation.Type = AnnotationType.CalloutText;
            SetCommonProperties(annotation, calloutAnnotation);

            annotation.LineColor = Convert(calloutAnnotation.BorderColor);
            annotation.LineStyle = calloutAnnotation.BorderStyle;
            annotation.Thickness = calloutAnnotation.BorderThickness;
            annotation.Rectangle = Convert(calloutAnnotation.BoxCoordinates);
            annotation.Rotation = ConvertToRotation(calloutAnnotation.Direction);
            annotation.FillColor = Convert(calloutAnnotation.FillColor);
            annotation.Position = Convert(calloutAnnotation.FocusPosition);
            annotation.FocusStyle = calloutAnnotation.FocusStyle;
            annotation.Opacity = calloutAnnotation.Opacity;
            annotation.Text = calloutAnnotation.Text;
            annotation.TextSize = calloutAnnotation.TextSize;
        }

        /// <summary>
        /// Stamp image bytes come from the repository Bitmap property and are re-encoded as GIF
        /// before being placed in Data. The forward path sends Data without this conversion, either
        /// to the constructor or as Base64 CustomData.
        /// </summary>
        private static void UpdateAppStampAnnotation(this Annotation annotation, StampAnnotation stampAnnotation)
        {
            annotation.Type = AnnotationType.Stamp;
            SetCommonProperties(annotation, stampAnnotation);

            annotation.FillColor = Convert(stampAnnotation.Color);
            annotation.Rectangle = Convert(stampAnnotation.Coordinates);
            annotation.Opacity = stampAnnotation.Opacity;
            annotation.Position = Convert(stampAnnotation.Position);
            annotation.Rotation = (Rotation)stampAnnotation.Rotation;
            annotation.StampId = stampAnnotation.StampId;
            annotation.Data = ConvertToGif(stampAnnotation.Bitmap);
        }

        /// <summary>
        /// Returns one of three results: null for missing or too-short input, the GIF bytes on
        /// success, or an empty array when decoding or encoding fails and the exception handler
        /// returns.
        /// </summary>
        private static byte[] ConvertToGif(byte[] bmpData)
        {
            try
            {
                System.IO.Stream bmpStream = null;
                // Fewer than 2 bytes cannot hold even the two-letter signature, so such input
                // returns null, not an empty array.
                if (bmpData == null || bmpData.Length < 2) return null;
                // Data that already starts with the 'B' 'M' signature is treated as a complete BMP
                // file and read as it is.
                if (bmpData[0] == 'B' && bmpData[1] == 'M')
                {
                    bmpStream = new System.IO.MemoryStream(bmpData);
                }
                else
                {
                    bmpStream = new System.IO.MemoryStream();
                    // Otherwise a 14-byte header with the 'BM' signature is written ahead of the
                    // data so that System.Drawing can parse it as a BMP file; its bytes are used
                    // exactly as listed here.
                    byte[] header = new byte[] { (byte)'B', (byte)'M', 0, 0, 0, 0, 0, 0, 0, 0, 62, 0, 0, 0 };
                    bmpStream.Write(header, 0, header.Length);
                    bmpStream.Write(bmpData, 0, bmpData.Length);
                    // The stream is rewound after writing so the Bitmap reads from the header
                    // instead of from the end of the data.
                    bmpStream.Seek(0, System.IO.SeekOrigin.Begin);
                }
                // System.Drawing decodes the BMP and saves it again in GIF format into a separate
                // memory stream, whose full contents are returned.
                System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(bmpStream);
                System.IO.MemoryStream gifStream = new System.IO.MemoryStream();
                bmp.Save(gifStream, System.Drawing.Imaging.ImageFormat.Gif);

                return gifStream.ToArray();
            }
            catch (Exception ex)
            {
                // Decoding or encoding failures go to HandleApplicationException; if that call
                // returns instead of throwing, control falls through to the empty-array result
                // below.
                ex.HandleApplicationException();
            }

            return new byte[0];
        }


        private static void UpdateAppFreeHandAnnotation(this Annotation annotation, FreeHandAnnotation freeHandAnnotation)
        {
            // Free-hand drawing maps back like the polygon, with its Type set to FreeHand.
            annotation.Type = AnnotationType.FreeHand;
            SetCommonProperties(annotation, freeHandAnnotation);

            annotation.LineColor = Convert(freeHandAnnotation.Color);
            annotation.FillColor = Convert(freeHandAnnotation.FillColor);
            annotation.FillStyle = freeHandAnnotation.FillStyle;
            annotation.Opacity = freeHandAnnotation.Opacity;
            annotation.LineStyle = freeHandAnnotation.Style;
            annotation.Thickness = freeHandAnnotation.Thickness;
            annotation.Points = Convert(freeHandAnnotation.Points);
            annotation.PointCount = freeHandAnnotation.PointCount;
        }

        /// <summary>
        /// Same list pattern as the forward overloads: a new list in input order, empty in gives
        /// empty out.
        /// </summary>
        private static IList<Rectangle> Convert(this IList<LfRectangle> lfRectangles)
        {
            List<Rectangle> rectangles = new List<Rectangle>();
            foreach (var rectangle in lfRectangles)
            {
                rectangles.Add(Convert(rectangle));
            }
            return rectangles;
        }

        private static Rectangle Convert(this LfRectangle lfRectangle)
        {
            return new Rectangle(lfRectangle.X, lfRectangle.Y, lfRectangle.Width, lfRectangle.Height);
        }


        private static Size Convert(this LfSize lfSize)
        {
            return new Size(lfSize.Width, lfSize.Height);
        }

        private static IList<Point> Convert(this IList<LfPoint> lfPoints)
        {
            List<Point> points = new List<Point>();
            foreach (var point in lfPoints)
            {
                points.Add(Convert(point));
            }
            return points;
        }

        private static Point Convert(this LfPoint lfPoint)
        {
            return new Point(lfPoint.X, lfPoint.Y);
        }

        /// <summary>
        /// Unpacks the same ARGB integer the forward overload packed. The resulting
        /// System.Drawing.Color carries no known-color name, so comparing it with == to Color.Red
        /// gives false even when the ARGB values match.
        /// </summary>
        private static Color Convert(this LfColor lfColor)
        {
            return Color.FromArgb(lfColor.ToArgb());
        }

        /// <summary>
        /// Exact inverse of ConvertToDirection for the three turned directions; Horizontal and any
        /// other TextDirection value fall to Rotate0.
        /// </summary>
        private static Rotation ConvertToRotation(this TextDirection direction)
        {
            switch (direction)
            {
                case TextDirection.Vertical:
                    return Rotation.Rotate90;
                case TextDirection.UpSideDown:
                    return Rotation.Rotate180;
                case TextDirection.Vertical270:
                    return Rotation.Rotate270;
                default:
                    return Rotation.Rotate0;
            }
        }

        /// <summary>
        /// Copies identity, ownership and timestamp fields from the repository object: EntryId
        /// becomes DocumentId, ItemId becomes Id, and the creator is read through Creator.Value.
        /// None of these are written back by the forward overload, which copies only the four
        /// shared editable fields.
        /// </summary>
        private static void SetCommonProperties(this Annotation annotation, AnnotationBase raAnnotation)
        {
            annotation.CreationDate = raAnnotation.CreatedUtc;
            annotation.CreatorSid = raAnnotation.Creator.Value;
            annotation.Comment = raAnnotation.Comment;
            annotation.DocumentId = raAnnotation.EntryId;
            annotation.IsPrivate = raAnnotation.IsPrivate;
            annotation.IsProtected = raAnnotation.IsProtected;
            annotation.Id = raAnnotation.ItemId;
            annotation.ModificationDate = raAnnotation.LastModifiedUtc;
            annotation.PageNumber = raAnnotation.PageNumber;
            annotation.Version = raAnnotation.Version;
            annotation.ZOrder = raAnnotation.ZOrder;
        }

        #endregion RepositoryAccess to Connection
    }
}
