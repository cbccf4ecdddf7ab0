/*
 * Translates annotations between the application model, the REST model and a forward-only XML
 * stream. Going to REST, Convert(Annotation) copies the shared fields and dispatches on the
 * annotation type to an Update method that writes type-specific values into a JObject. Coming
 * back, Convert(RestAnnotation) sets Type first and then dispatches to the matching Set method,
 * which reads its keys through GetValue or GetValues. Convert(XmlReader) builds a REST annotation
 * straight from XML attributes, moving the reader through child elements in a fixed order and
 * finishing with ReadCommonProperties. Colors travel as "#RRGGBB" strings, and points and
 * rectangles as comma-separated integer text.
 */
using Obnevio.QuickFields.Connection.Models.Application;
using Obnevio.QuickFields.Connection.Utilities;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;
using RestAnnotation = Obnevio.QuickFields.Connection.Models.Rest.Annotation;

namespace Obnevio.QuickFields.Connection
{
    /// <summary>
    /// No fields are kept; each method works only on its arguments and on the reader it is given.
    /// </summary>
    public static class AnnotationConverter
    {
        #region Public methods

        /// <summary>
        /// Builds the REST form. The type enum becomes its string name, and Properties receives a
        /// JObject whose keys depend on the type. A type with no case in ConvertPropertiesToJson
        /// yields an empty object.
        /// </summary>
        public static RestAnnotation Convert(Annotation appAnnotation)
        {
            return new RestAnnotation
            {
                Comment = appAnnotation.Comment,
                Id = appAnnotation.Id,
                Type = appAnnotation.Type.ConvertEnumToString(),
                ZOrder = appAnnotation.ZOrder,
                IsPrivate = appAnnotation.IsPrivate,
                IsProtected = appAnnotation.IsProtected,
                Properties = ConvertPropertiesToJson(appAnnotation)
            };
        }

        /// <summary>
        /// Rebuilds the application form from a REST annotation. Properties may be any object, and
        /// JObject.FromObject turns it into a JObject so the Set methods can look keys up by name.
        /// A missing or malformed required key makes GetValue throw an ArgumentException whose
        /// message is the key name.
        /// </summary>
        public static Annotation Convert(RestAnnotation restAnnotation)
        {
            var appAnnotation = new Annotation();
            appAnnotation.Comment = restAnnotation.Comment;
            appAnnotation.Id = restAnnotation.Id;
            // Type must be assigned before ConvertPropertiesFromJson runs, because that method
            // switches on appAnnotation.Type. The string is matched with
            // InvariantCultureIgnoreCase.
            appAnnotation.Type = restAnnotation.Type.ConvertStringToEnum<AnnotationType>(StringComparison.InvariantCultureIgnoreCase);
            appAnnotation.ZOrder = restAnnotation.ZOrder;
            appAnnotation.IsPrivate = restAnnotation.IsPrivate;
            appAnnotation.IsProtected = restAnnotation.IsProtected;
            ConvertPropertiesFromJson(JObject.FromObject(restAnnotation.Properties), appAnnotation);

            return appAnnotation;
        }

        /// <summary>
        /// Reads one annotation from XML. The reader must sit on the annotation element, whose Type
        /// and ZOrder attributes are read first. Each case then reads further attributes of that
        /// element and, where the type has children, advances into them in document order. Every
        /// case ends with ReadCommonProperties and one more Read. Highlight, Redaction,
        /// Strikethrough and Underline return null when no Linked element follows. Id is not
        /// assigned here.
        /// </summary>
        public static RestAnnotation Convert(XmlReader reader)
        {
            var annotation = new RestAnnotation();
            // The Type attribute holds the enum's integer value and is cast without a range check.
            // A value that matches no case falls through the switch and yields an annotation with
            // an empty Properties object.
            var type = (AnnotationType)reader.GetAttributeAsInt32("Type");
            annotation.ZOrder = reader.GetAttributeAsInt32("ZOrder");            
            annotation.Type = type.ConvertEnumToString();

            // Type-specific values collect here and are assigned to Properties only after the
            // switch, using the same key names the Update methods write.
            var annotationProperties = new JObject();

            switch (type)
            {
                // Highlight and Redaction share one layout: a Linked element carrying Color, Start
                // and End, optionally followed by a Rectangles element.
                case AnnotationType.Highlight:
                case AnnotationType.Redaction:                
                    // ReadToFollowing scans forward past any nodes. If Linked never appears, the
                    // reader is left at the end of the input and the method returns null.
                    if (reader.ReadToFollowing("Linked"))
                    {
                        var color = reader.GetAttributeAsInt32("Color");
                        // Color is an OLE color integer, and GetHexColor(int) turns it into
                        // "#RRGGBB", so 255 becomes "#FF0000".
                        var hexColor = GetHexColor(color);
                        annotationProperties.Add("fillColor", hexColor);
                        annotationProperties.Add("textStart", reader.GetAttributeAsInt32("Start"));
                        annotationProperties.Add("textEnd", reader.GetAttributeAsInt32("End"));
                        if (type == AnnotationType.Redaction)
                        {
                            // See-through is inferred from the color alone: an OLE color of 0
                            // gives false, and any other value gives true.
                            annotationProperties.Add("isSeeThru", (color != 0));
                        }
                        // A negative Start marks text that is not linked. For example, Start = -1
                        // gives isLinked false, while Start = 0 gives true. The raw textStart and
                        // textEnd values are stored either way.
                        annotationProperties.Add("isLinked", (reader.GetAttributeAsInt32("Start") >= 0));

                        IEnumerable<Rectangle> rectangles;
                        // If no Rectangles element follows, imageRectangles is still written, as
                        // an empty array.
                        if (reader.ReadToFollowing("Rectangles"))
                        {
                            rectangles = ReadRectangles(reader);
                        }
                        else
                        {
                            rectangles = new List<Rectangle>();
                        }

                        // Json.NET writes each System.Drawing.Rectangle through its type converter
                        // as text such as "10, 20, 100, 50" (X, Y, width, height). The Rectangle
                        // branch of GetJTokenValue splits that form back.
                        var rectanglesJson = new JArray(rectangles.Select(r => JToken.FromObject(r)));
                        annotationProperties.Add("imageRectangles", rectanglesJson);
                        // ReadCommonProperties finds the LfData element after the rectangles and
                        // already reads once past it. The following Read advances the reader one
                        // node further before the method returns.
                        ReadCommonProperties(annotation, reader);
                        reader.Read();
                    }
                    else
                    {
                        // Null tells the caller that no annotation could be built; the Type and
                        // ZOrder read so far are discarded.
                        return null;
                    }

                    break;
                // Strikethrough and Underline follow the highlight layout but write lineColor and
                // a fixed rotation instead of fillColor and isSeeThru.
                case AnnotationType.Strikethrough:
                case AnnotationType.Underline:
                    if (reader.ReadToFollowing("Linked"))
                    {
                        var linecolor = reader.GetAttributeAsInt32("Color");
                        var hexColor = GetHexColor(linecolor);
                        annotationProperties.Add("lineColor", hexColor);
                        // degree of rotation always 0 for underline
                        annotationProperties.Add("rotation", 0);
                        annotationProperties.Add("textStart", reader.GetAttributeAsInt32("Start"));
                        annotationProperties.Add("textEnd", reader.GetAttributeAsInt32("End"));
                        // This uses the same rule as highlights: a Start below 0 means the marked
                        // text is not linked.
                        annotationProperties.Add("isLinked", (reader.GetAttributeAsInt32("Start") >= 0));

                        IEnumerable<Rectangle> rectangles;
                        if (reader.ReadToFollowing("Rectangles"))
                        {
                            rectangles = ReadRectangles(reader);
                        }
                        else
                        {
                            rectangles = new List<Rectangle>();
                        }

                        var rectanglesJson = new JArray(rectangles.Select(r => JToken.FromObject(r)));
                        annotationProperties.Add("imageRectangles", rectanglesJson);
                        ReadCommonProperties(annotation, reader);
                        reader.Read();
                    }
                    else
                    {
                        return null;
                    }

                    break;
                // Sticky notes have no child elements to walk. Color, the Left/Top position, Text
                // and KeepHistory are all attributes of the annotation element itself.
                case AnnotationType.StickyNote:
                    {
                        var color = reader.GetAttributeAsInt32("Color");
                        var hexColor = GetHexColor(color);
                        annotationProperties.Add("fillColor", hexColor);
                        // The Point is serialized as text such as "40, 60", which the Point branch
                        // of GetJTokenValue splits back.
                        annotationProperties.Add("position", JToken.FromObject(GetPosition(reader)));
                        annotationProperties.Add("text", reader.GetAttribute("Text"));
                        // Any nonzero KeepHistory, not only 1, is treated as true.
                        annotationProperties.Add("keepHistory", !(reader.GetAttributeAsInt32("KeepHistory") == 0));
                        ReadCommonProperties(annotation, reader);
                        reader.Read();
                    }
                    break;
                // Text boxes are read entirely from attributes of the annotation element.
                // LineColor, LineStyle and Thickness become the border* keys that
                // UpdateTextBoxProperties also writes.
                case AnnotationType.TextBox:                       
                    var lineColor = GetHexColor(reader.GetAttributeAsInt32("LineColor"));
                    annotationProperties.Add("borderColor", lineColor);                 
                    // LineStyle arrives as an integer, is cast to the enum and stored by name. The
                    // JSON therefore holds a name string, which SetTextBoxProperties parses back
                    // with ConvertStringToEnum.
                    annotationProperties.Add("borderStyle", ((LineStyle)reader.GetAttributeAsInt32("LineStyle")).ConvertEnumToString());     
                    annotationProperties.Add("borderThickness", reader.GetAttributeAsInt32("Thickness"));   
                    // Direction is kept as a raw integer; on the application side
                    // SetTextBoxProperties casts it to the Rotation enum.
                    annotationProperties.Add("textDirection", reader.GetAttributeAsInt32("Direction"));      
                    var fillColor = GetHexColor(reader.GetAttributeAsInt32("FillColor"));        
                    annotationProperties.Add("fillColor", fillColor);                                        
                    annotationProperties.Add("opacity", reader.GetAttributeAsInt32("Opacity"));             
                    annotationProperties.Add("text", reader.GetAttribute("Text"));                          
                    annotationProperties.Add("textSize", reader.GetAttributeAsInt32("TextSize"));           
                    // GetRectangle reads the Left, Top, Right and Bottom edges but stores width
                    // and height, so the JSON rectangle is in X, Y, width, height form.
                    annotationProperties.Add("boxCoordinates", JToken.FromObject(GetRectangle(reader)));
                    ReadCommonProperties(annotation, reader);
                    reader.Read();
                    break;
                // Stamps read their placement attributes first, then inspect the first child to
                // decide where the stamp content comes from.
                case AnnotationType.Stamp:
                    reader.GetAttributeAsInt32("IsCustom", 0);
                    var fillcolor = GetHexColor(reader.GetAttributeAsInt32("FillColor"));
                    annotationProperties.Add("fillColor", fillcolor);
                    annotationProperties.Add("opacity", reader.GetAttributeAsInt32("Opacity"));
                    annotationProperties.Add("position", JToken.FromObject(GetPosition(reader)));
                    // Rotation is a named string here and is mapped to degrees by GetRotation; for
                    // example, "BPRotate90" becomes 90.
                    annotationProperties.Add("rotation", GetRotation(reader));
                    annotationProperties.Add("rectangle", JToken.FromObject(GetRectangle(reader)));

                    // read in stampId
                    reader.Read();
                    // An empty first child means there is no inline content. The stamp is then
                    // identified by the Id on the next StampData element, and data is an empty
                    // string. Otherwise the child's text is kept as data, still as a string, and
                    // stampId is 0.
                    if (reader.IsEmptyElement)
                    {
                        reader.ReadToFollowing("StampData");
                        annotationProperties.Add("stampId", reader.GetAttributeAsInt32("Id"));
                        annotationProperties.Add("data", string.Empty);
                        reader.Read();
                    }
                    else
                    {
                        annotationProperties.Add("stampId", 0);
                        // Data stays a string in the JSON, and SetStampProperties later
                        // Base64-decodes it. Attachment and image data, by contrast, are decoded
                        // here.
                        annotationProperties.Add("data", reader.ReadElementContentAsString());
                        // Skips any whitespace after the content element, so ReadCommonProperties
                        // starts from the following node.
                        reader.MoveToContent();
                    }
                    ReadCommonProperties(annotation, reader);
                    reader.Read();
                    break;
                // Attachments have two content children in order: an optional icon and then the
                // data, both as Base64 text.
                case AnnotationType.Attachment:
                    {
                        annotationProperties.Add("filename", reader.GetAttribute("Filename"));
                        annotationProperties.Add("mimeType", reader.GetAttribute("MimeType"));                                                                    
                        annotationProperties.Add("position", JToken.FromObject(GetPosition(reader)));                                                          
                        reader.Read();
                        // A non-empty first child is the icon; ReadElementContentAsString returns
                        // its text and moves the reader past it. An empty icon element is only
                        // stepped over, and no icon key is written.
                        if (!reader.IsEmptyElement)
                        {
                            annotationProperties.Add("icon", System.Convert.FromBase64String(reader.ReadElementContentAsString()));
                        }
                        else
                        {
                            reader.Read();
                        }
                        // The data is decoded to bytes, and attachmentLength is the decoded byte
                        // count. For example, four Base64 characters with no padding give 3 bytes
                        // and attachmentLength 3.
                        var data = System.Convert.FromBase64String(reader.ReadElementContentAsString());
                        annotationProperties.Add("data", data);
                        annotationProperties.Add("attachmentLength", data.Length);
                        ReadCommonProperties(annotation, reader);
                        reader.Read();
                    }                  
                    break;
                // For images, Opacity, Rotation and the Left/Top/Right/Bottom box are attributes,
                // and the image bytes are the Base64 text of the first child.
                case AnnotationType.Image:                    
                    annotationProperties.Add("opacity", reader.GetAttributeAsInt32("Opacity"));                                                            
                    annotationProperties.Add("position", JToken.FromObject(GetPosition(reader)));                                                         
                    // Unlike stamps, image Rotation is read as an integer attribute, not through
                    // GetRotation's named values.
                    annotationProperties.Add("rotation", reader.GetAttributeAsInt32("Rotation"));
                    // GetSize keeps only width and height: Left=10, Top=20, Right=110, Bottom=70
                    // gives 100 by 50. The position key carries Left and Top separately.
                    annotationProperties.Add("imageSize", JToken.FromObject(GetSize(reader)));
                    reader.Read();
                    annotationProperties.Add("data", System.Convert.FromBase64String(reader.ReadElementContentAsString()));
                    ReadCommonProperties(annotation, reader);
                    reader.Read();                   
                    break;
                // Lines read their style and color attributes, then the Points child. The first
                // point becomes beginPosition and the second endPosition.
                case AnnotationType.Line:
                    {
                        // Begin and end styles are LineEndingStyle integers stored by enum name.
                        annotationProperties.Add("beginStyle", ((LineEndingStyle)reader.GetAttributeAsInt32("BeginStyle")).ConvertEnumToString());
                        annotationProperties.Add("endStyle", ((LineEndingStyle)reader.GetAttributeAsInt32("EndStyle")).ConvertEnumToString());
                        annotationProperties.Add("lineStyle", ((LineStyle)reader.GetAttributeAsInt32("LineStyle")).ConvertEnumToString());
                        // Line color goes to the key "color", not "lineColor" as in other types;
                        // SetLineProperties reads the same key.
                        annotationProperties.Add("color", GetHexColor(reader.GetAttributeAsInt32("LineColor")));
                        annotationProperties.Add("endColor", GetHexColor(reader.GetAttributeAsInt32("EndColor")));
                        annotationProperties.Add("opacity", reader.GetAttributeAsInt32("Opacity"));
                        annotationProperties.Add("thickness", reader.GetAttributeAsInt32("Thickness"));

                        // read in points
                        reader.Read();
                        // GetPoints runs after one Read, with the reader either on the Points
                        // element or before it. With fewer than two points, the indexing below
                        // throws ArgumentOutOfRangeException; points after the second are dropped.
                        var points = GetPoints(reader);
                        annotationProperties.Add("beginPosition", JToken.FromObject(points[0]));
                        annotationProperties.Add("endPosition", JToken.FromObject(points[1]));

                        ReadCommonProperties(annotation, reader);
                        reader.Read();
                    }
                    break;
                // Rectangle annotations are read wholly from attributes. BoxStyle is stored by
                // enum name, like the line style.
                case AnnotationType.Rectangle:                                                          
                    annotationProperties.Add("lineColor", GetHexColor(reader.GetAttributeAsInt32("LineColor")));  
                    annotationProperties.Add("fillColor", GetHexColor(reader.GetAttributeAsInt32("FillColor")));  
                    annotationProperties.Add("lineStyle", ((LineStyle)reader.GetAttributeAsInt32("LineStyle")).ConvertEnumToString());                 
                    annotationProperties.Add("opacity", reader.GetAttributeAsInt32("Opacity"));               
                    annotationProperties.Add("thickness", reader.GetAttributeAsInt32("Thickness"));           
                    annotationProperties.Add("boxStyle", ((BoxStyle)reader.GetAttributeAsInt32("BoxStyle")).ConvertEnumToString());                    
                    annotationProperties.Add("rectangle", JToken.FromObject(GetRectangle(reader)));
                    ReadCommonProperties(annotation, reader);
                    reader.Read();
                    break;
                // Polygon and FreeHand share an identical layout: style and color attributes, then
                // a Points child turned into a JSON array of point strings.
                case AnnotationType.Polygon:
                    {
                        annotationProperties.Add("lineColor", GetHexColor(reader.GetAttributeAsInt32("LineColor")));
                        annotationProperties.Add("lineStyle", ((LineStyle)reader.GetAttributeAsInt32("LineStyle")).ConvertEnumToString());
                        annotationProperties.Add("fillColor", GetHexColor(reader.GetAttributeAsInt32("FillColor")));
                        annotationProperties.Add("fillStyle", ((FillStyle)reader.GetAttributeAsInt32("FillStyle")).ConvertEnumToString());
                        annotationProperties.Add("opacity", reader.GetAttributeAsInt32("Opacity"));
                        annotationProperties.Add("thickness", reader.GetAttributeAsInt32("Thickness"));
                        reader.Read();
                        // Every point returned by GetPoints is kept in document order, and
                        // SetPolygonProperties reads them back through GetValues.
                        var points = new JArray(GetPoints(reader).Select(p => JToken.FromObject(p)));
                        annotationProperties.Add("points", points);
                        ReadCommonProperties(annotation, reader);
                        reader.Read();
                    }
                    break;
                case AnnotationType.FreeHand:
                    {
                        annotationProperties.Add("lineColor", GetHexColor(reader.GetAttributeAsInt32("LineColor")));
                        annotationProperties.Add("lineStyle", ((LineStyle)reader.GetAttributeAsInt32("LineStyle")).ConvertEnumToString());
                        annotationProperties.Add("fillColor", GetHexColor(reader.GetAttributeAsInt32("FillColor")));
                        annotationProperties.Add("fillStyle", ((FillStyle)reader.GetAttributeAsInt32("FillStyle")).ConvertEnumToString());
                        annotationProperties.Add("opacity", reader.GetAttributeAsInt32("Opacity"));
                        annotationProperties.Add("thickness", reader.GetAttributeAsInt32("Thickness"));
                        reader.Read();
                        var points = new JArray(GetPoints(reader).Select(p => JToken.FromObject(p)));
                        annotationProperties.Add("points", points);
                        ReadCommonProperties(annotation, reader);
                        reader.Read();
                    }
                    break;                                
                // Callout text combines a text box's border, box and text attributes with a focus
                // point taken from FocusX and FocusY and a focus ending style.
                case AnnotationType.CalloutText:                                                                       
                    annotationProperties.Add("borderColor", GetHexColor(reader.GetAttributeAsInt32("LineColor")));               
                    annotationProperties.Add("borderStyle", ((LineStyle)reader.GetAttributeAsInt32("LineStyle")).ConvertEnumToString());                  
                    annotationProperties.Add("borderThickness", reader.GetAttributeAsInt32("Thickness"));                       
                    annotationProperties.Add("boxCoordinates", JToken.FromObject(GetRectangle(reader)));      
                    annotationProperties.Add("textDirection", reader.GetAttributeAsInt32("Direction"));                      
                    annotationProperties.Add("fillColor", GetHexColor(reader.GetAttributeAsInt32("FillColor")));                         
                    // The focus point, not the box corner, goes to position.
                    // UpdateCalloutProperties and SetCalloutProperties map that same key to
                    // Annotation.Position.
                    annotationProperties.Add("position", JToken.FromObject(new Point(reader.GetAttributeAsInt32("FocusX"), reader.GetAttributeAsInt32("FocusY"))));                 
                    annotationProperties.Add("focusStyle", ((LineEndingStyle)reader.GetAttributeAsInt32("FocusStyle")).ConvertEnumToString());                 
                    annotationProperties.Add("opacity", reader.GetAttributeAsInt32("Opacity"));             
                    annotationProperties.Add("text", reader.GetAttribute("Text"));                          
                    annotationProperties.Add("textSize", reader.GetAttributeAsInt32("TextSize"));           
                    ReadCommonProperties(annotation, reader);
                    reader.Read();
                    break;
            }
            // A type matched by no case reaches this point with an empty JObject.
            annotation.Properties = annotationProperties;
            return annotation;
        }

        #endregion

        #region Conversion methods

        /// <summary>
        /// Dispatches on the Type already set by Convert(RestAnnotation), and each Set method reads
        /// only the keys for its type. A type with no case leaves the type-specific fields as the
        /// new Annotation has them.
        /// </summary>
        private static void ConvertPropertiesFromJson(JObject restAnnProperties, Annotation appAnnotation)
        {
            switch (appAnnotation.Type)
            {
                case AnnotationType.Attachment:
                    SetAttachmentProperties(appAnnotation, restAnnProperties);
                    break;
                case AnnotationType.CalloutText:
                    SetCalloutProperties(appAnnotation, restAnnProperties);
                    break;
                case AnnotationType.FreeHand:
                    SetFreeHandProperties(appAnnotation, restAnnProperties);
                    break;
                case AnnotationType.Highlight:
                    SetHighlightProperties(appAnnotation, restAnnProperties);
                    break;
                case AnnotationType.Image:
                    SetImageProperties(appAnnotation, restAnnProperties);
                    break;
                case AnnotationType.Line:
                    SetLineProperties(appAnnotation, restAnnProperties);
                    break;
                case AnnotationType.Polygon:
                    SetPolygonProperties(appAnnotation, restAnnProperties);
                    break;
                case AnnotationType.Rectangle:
                    SetRectangleProperties(appAnnotation, restAnnProperties);
                    break;
                case AnnotationType.Redaction:
                    SetRedactionProperties(appAnnotation, restAnnProperties);
                    break;
                case AnnotationType.Stamp:
                    SetStampProperties(appAnnotation, restAnnProperties);
                    break;
                case AnnotationType.StickyNote:
                    SetStickyNoteProperties(appAnnotation, restAnnProperties);
                    break;
                case AnnotationType.Strikethrough:
                    SetStrikethroughProperties(appAnnotation, restAnnProperties);
                    break;
                case AnnotationType.TextBox:
                    SetTextBoxProperties(appAnnotation, restAnnProperties);
                    break;
                case AnnotationType.Underline:
                    SetUnderlineProperties(appAnnotation, restAnnProperties);
                    break;
            }
        }

        /// <summary>
        /// Mirrors ConvertPropertiesFromJson. The JObject is returned as object to match the
        /// Properties assignment in Convert(Annotation), and an unlisted type gives an empty
        /// object.
        /// </summary>
        private static object ConvertPropertiesToJson(Annotation appAnnotation)
        {
            var annotationProperties = new JObject();

            switch (appAnnotation.Type)
            {
                case AnnotationType.Attachment:
                    UpdateAttachmentProperties(appAnnotation, annotationProperties);
                    break;
                case AnnotationType.CalloutText:
                    UpdateCalloutProperties(appAnnotation, annotationProperties);
                    break;
                case AnnotationType.FreeHand:
                    UpdateFreeHandProperties(appAnnotation, annotationProperties);
                    break;
                case AnnotationType.Highlight:
                    UpdateHighlightProperties(appAnnotation, annotationProperties);
                    break;
                case AnnotationType.Image:
                    UpdateImageProperties(appAnnotation, annotationProperties);
                    break;
                case AnnotationType.Line:
                    UpdateLineProperties(appAnnotation, annotationProperties);
                    break;
                case AnnotationType.Polygon:
                    UpdatePolygonProperties(appAnnotation, annotationProperties);
                    break;
                case AnnotationType.Rectangle:
                    UpdateRectangleProperties(appAnnotation, annotationProperties);
                    break;
                case AnnotationType.Redaction:
                    UpdateRedactionProperties(appAnnotation, annotationProperties);
                    break;
                case AnnotationType.Stamp:
                    UpdateStampProperties(appAnnotation, annotationProperties);
                    break;
                case AnnotationType.StickyNote:
                    UpdateStickyNoteProperties(appAnnotation, annotationProperties);
                    break;                    
                case AnnotationType.Strikethrough:
                    UpdateStrikethroughProperties(appAnnotation, annotationProperties);
                    break;
                case AnnotationType.TextBox:
                    UpdateTextBoxProperties(appAnnotation, annotationProperties);
                    break;
                case AnnotationType.Underline:
                    UpdateUnderlineProperties(appAnnotation, annotationProperties);
                    break;
            }

            return annotationProperties;
        }

        #endregion

        #region Update Annotation Properties Methods

        /// <summary>
        /// Callout keys are the text box keys plus position and focusStyle. Rotation is written as
        /// its underlying integer under textDirection, and SetCalloutProperties casts that number
        /// back.
        /// </summary>
        private static void UpdateCalloutProperties(Annotation appAnnotation, JObject annotationProperties)
        {
            annotationProperties.Add("borderColor", GetHexColor(appAnnotation.LineColor));
            annotationProperties.Add("borderStyle", appAnnotation.LineStyle.ConvertEnumToString());
            annotationProperties.Add("borderThickness", appAnnotation.Thickness);
            annotationProperties.Add("boxCoordinates", JToken.FromObject(appAnnotation.Rectangle));
            annotationProperties.Add("textDirection", (int)appAnnotation.Rotation);
            annotationProperties.Add("fillColor", GetHexColor(appAnnotation.FillColor));
            annotationProperties.Add("position", JToken.FromObject(appAnnotation.Position));
            annotationProperties.Add("focusStyle", appAnnotation.FocusStyle.ConvertEnumToString());
            annotationProperties.Add("opacity", appAnnotation.Opacity);              
            annotationProperties.Add("text", appAnnotation.Text);                           
            annotationProperties.Add("textSize", appAnnotation.TextSize);
        }

        /// <summary>
        /// Reads back what UpdateCalloutProperties writes. A missing or unparsable key throws
        /// ArgumentException at that key, leaving appAnnotation partly filled with the values
        /// assigned before it.
        /// </summary>
        private static void SetCalloutProperties(Annotation appAnnotation, JObject restAnnProperties)
        {
            appAnnotation.LineColor = GetValue<Color>(restAnnProperties, "borderColor");
            appAnnotation.LineStyle = GetValue<string>(restAnnProperties, "borderStyle").ConvertStringToEnum<LineStyle>(StringComparison.InvariantCultureIgnoreCase);
            appAnnotation.Thickness = GetValue<int>(restAnnProperties, "borderThickness");
            appAnnotation.Rectangle = GetValue<Rectangle>(restAnnProperties, "boxCoordinates");
            appAnnotation.Rotation = (Rotation)GetValue<int>(restAnnProperties, "textDirection");
            appAnnotation.FillColor = GetValue<Color>(restAnnProperties, "fillColor");
            appAnnotation.Position = GetValue<Point>(restAnnProperties, "position");
            appAnnotation.FocusStyle = GetValue<string>(restAnnProperties, "focusStyle").ConvertStringToEnum<LineEndingStyle>(StringComparison.InvariantCultureIgnoreCase);
            appAnnotation.Opacity = GetValue<int>(restAnnProperties, "opacity");
            appAnnotation.Text = GetValue<string>(restAnnProperties, "text");
            appAnnotation.TextSize = GetValue<int>(restAnnProperties, "textSize");
        }

        /// <summary>
        /// Writes textStart and textEnd even when the highlight is not linked, but
        /// SetHighlightProperties reads them back only when isLinked is true.
        /// </summary>
        private static void UpdateHighlightProperties(Annotation appAnnotation, JObject annotationProperties)
        {
            annotationProperties.Add("fillColor", GetHexColor(appAnnotation.FillColor));
            annotationProperties.Add("textStart", appAnnotation.TextStart);
            annotationProperties.Add("textEnd", appAnnotation.TextEnd);
            annotationProperties.Add("isLinked", appAnnotation.IsLinked);

            var rectanglesJson = new JArray(appAnnotation.Rectangles.Select(r => JToken.FromObject(r)));
            annotationProperties.Add("imageRectangles", rectanglesJson);
        }

        /// <summary>
        /// imageRectangles is read through GetValues, so a missing or non-array value gives an
        /// empty list rather than an error.
        /// </summary>
        private static void SetHighlightProperties(Annotation appAnnotation, JObject restAnnProperties)
        {
            appAnnotation.FillColor = GetValue<Color>(restAnnProperties, "fillColor");
            appAnnotation.IsLinked = GetValue<bool>(restAnnProperties, "isLinked");
            appAnnotation.Rectangles = GetValues<Rectangle>(restAnnProperties, "imageRectangles");

            // When the highlight is not linked, TextStart and TextEnd keep the new Annotation's
            // values, and the textStart and textEnd keys may be absent from the JSON.
            if (appAnnotation.IsLinked)
            {
                appAnnotation.TextStart = GetValue<int>(restAnnProperties, "textStart");
                appAnnotation.TextEnd = GetValue<int>(restAnnProperties, "textEnd");
            }
        }

        /// <summary>
        /// Uses the same keys as highlights, plus isSeeThru.
        /// </summary>
        private static void UpdateRedactionProperties(Annotation appAnnotation, JObject annotationProperties)
        {
            annotationProperties.Add("fillColor", GetHexColor(appAnnotation.FillColor));
            annotationProperties.Add("textStart", appAnnotation.TextStart);
            annotationProperties.Add("textEnd", appAnnotation.TextEnd);
            annotationProperties.Add("isSeeThru", appAnnotation.IsSeeThru);
            annotationProperties.Add("isLinked", appAnnotation.IsLinked);

            var rectanglesJson = new JArray(appAnnotation.Rectangles.Select(r => JToken.FromObject(r)));
            annotationProperties.Add("imageRectangles", rectanglesJson);
        }

        /// <summary>
        /// isSeeThru is required and a missing key throws, whereas a missing imageRectangles only
        /// gives an empty list.
        /// </summary>
        private static void SetRedactionProperties(Annotation appAnnotation, JObject restAnnProperties)
        {
            appAnnotation.FillColor = GetValue<Color>(restAnnProperties, "fillColor");
            appAnnotation.IsSeeThru = GetValue<bool>(restAnnProperties, "isSeeThru");
            appAnnotation.IsLinked = GetValue<bool>(restAnnProperties, "isLinked");
            appAnnotation.Rectangles = GetValues<Rectangle>(restAnnProperties, "imageRectangles");

            if (appAnnotation.IsLinked)
            {
                appAnnotation.TextStart = GetValue<int>(restAnnProperties, "textStart");
                appAnnotation.TextEnd = GetValue<int>(restAnnProperties, "textEnd");
            }
        }

        /// <summary>
        /// Writes the Rotation enum's integer value under rotation; the XML reader always writes 0
        /// there for these types.
        /// </summary>
        private static void UpdateStrikethroughProperties(Annotation appAnnotation, JObject annotationProperties)
        {
            annotationProperties.Add("lineColor", GetHexColor(appAnnotation.LineColor));
            // degree of rotation
            annotationProperties.Add("rotation", (int)appAnnotation.Rotation);
            annotationProperties.Add("textStart", appAnnotation.TextStart);
            annotationProperties.Add("textEnd", appAnnotation.TextEnd);
            annotationProperties.Add("isLinked", appAnnotation.IsLinked);

            var rectanglesJson = new JArray(appAnnotation.Rectangles.Select(r => JToken.FromObject(r)));
            annotationProperties.Add("imageRectangles", rectanglesJson);
        }

        /// <summary>
        /// Follows the same link rule as highlights: textStart and textEnd are read only when
        /// isLinked is true.
        /// </summary>
        private static void SetStrikethroughProperties(Annotation appAnnotation, JObject restAnnProperties)
        {
            appAnnotation.LineColor = GetValue<Color>(restAnnProperties, "lineColor");
            appAnnotation.Rotation = (Rotation)GetValue<int>(restAnnProperties, "rotation");
            appAnnotation.IsLinked = GetValue<bool>(restAnnProperties, "isLinked");
            appAnnotation.Rectangles = GetValues<Rectangle>(restAnnProperties, "imageRectangles");

            if (appAnnotation.IsLinked)
            {
                appAnnotation.TextStart = GetValue<int>(restAnnProperties, "textStart");
                appAnnotation.TextEnd = GetValue<int>(restAnnProperties, "textEnd");
            }
        }

        /// <summary>
        /// Identical in keys and format to UpdateStrikethroughProperties.
        /// </summary>
        private static void UpdateUnderlineProperties(Annotation appAnnotation, JObject annotationProperties)
        {
            annotationProperties.Add("lineColor", GetHexColor(appAnnotation.LineColor));
            // degree of rotation
            annotationProperties.Add("rotation", (int)appAnnotation.Rotation);
            annotationProperties.Add("textStart", appAnnotation.TextStart);
            annotationProperties.Add("textEnd", appAnnotation.TextEnd);
            annotationProperties.Add("isLinked", appAnnotation.IsLinked);

            var rectanglesJson = new JArray(appAnnotation.Rectangles.Select(r => JToken.FromObject(r)));
            annotationProperties.Add("imageRectangles", rectanglesJson);
        }

        /// <summary>
        /// Identical in keys and rules to SetStrikethroughProperties.
        /// </summary>
        private static void SetUnderlineProperties(Annotation appAnnotation, JObject restAnnProperties)
        {
            appAnnotation.LineColor = GetValue<Color>(restAnnProperties, "lineColor");
            appAnnotation.Rotation = (Rotation)GetValue<int>(restAnnProperties, "rotation");
            appAnnotation.IsLinked = GetValue<bool>(restAnnProperties, "isLinked");
            appAnnotation.Rectangles = GetValues<Rectangle>(restAnnProperties, "imageRectangles");

            if (appAnnotation.IsLinked)
            {
                appAnnotation.TextStart = GetValue<int>(restAnnProperties, "textStart");
                appAnnotation.TextEnd = GetValue<int>(restAnnProperties, "textEnd");
            }
        }

        /// <summary>
        /// Position is written as Point text, while keepHistory and text go in as plain values.
        /// </summary>
        private static void UpdateStickyNoteProperties(Annotation appAnnotation, JObject annotationProperties)
        {
            annotationProperties.Add("fillColor", GetHexColor(appAnnotation.FillColor));
            annotationProperties.Add("position", JToken.FromObject(appAnnotation.Position));
            annotationProperties.Add("keepHistory", appAnnotation.KeepHistory);
            annotationProperties.Add("text", appAnnotation.Text);
        }

        /// <summary>
        /// keepHistory is written by UpdateStickyNoteProperties and is read back here.
        /// </summary>
        private static void SetStickyNoteProperties(Annotation appAnnotation, JObject restAnnProperties)
        {
            appAnnotation.FillColor = GetValue<Color>(restAnnProperties, "fillColor");
            appAnnotation.Position = GetValue<Point>(restAnnProperties, "position");
            appAnnotation.KeepHistory = GetValue<bool>(restAnnProperties, "keepHistory");
            // A JSON null text gives a null Text, but a missing text key throws ArgumentException.
            appAnnotation.Text = GetValue<string>(restAnnProperties, "text");
        }

        /// <summary>
        /// Icon bytes go in as a raw byte value. Once the JObject is serialized to JSON text they
        /// become Base64, which is why GetJTokenValue accepts both forms for byte[].
        /// </summary>
        private static void UpdateAttachmentProperties(Annotation appAnnotation, JObject annotationProperties)
        {
            annotationProperties.Add("filename", appAnnotation.Filename);
            annotationProperties.Add("mimeType", appAnnotation.MimeType);
            annotationProperties.Add("attachmentLength", appAnnotation.AttachmentLength);  
            annotationProperties.Add("position", JToken.FromObject(appAnnotation.Position));                                           
            annotationProperties.Add("icon", appAnnotation.Icon);
        }

        /// <summary>
        /// Icon is read with GetValue, so the key must be present. Its value may be either Base64
        /// text or raw bytes.
        /// </summary>
        private static void SetAttachmentProperties(Annotation appAnnotation, JObject restAnnProperties)
        {
            appAnnotation.Filename = GetValue<string>(restAnnProperties, "filename");
            appAnnotation.MimeType = GetValue<string>(restAnnProperties, "mimeType");
            appAnnotation.AttachmentLength = GetValue<long>(restAnnProperties, "attachmentLength");
            appAnnotation.Position = GetValue<Point>(restAnnProperties, "position");
            appAnnotation.Icon = GetValue<byte[]>(restAnnProperties, "icon");
        }

        /// <summary>
        /// Uses the same border, box and text keys as the callout, without position and focusStyle.
        /// </summary>
        private static void UpdateTextBoxProperties(Annotation appAnnotation, JObject annotationProperties)
        {            
            annotationProperties.Add("borderColor", GetHexColor(appAnnotation.LineColor));                 
            annotationProperties.Add("borderStyle", appAnnotation.LineStyle.ConvertEnumToString());     
            annotationProperties.Add("borderThickness", appAnnotation.Thickness);   
            annotationProperties.Add("boxCoordinates", JToken.FromObject(appAnnotation.Rectangle));                              
            annotationProperties.Add("textDirection", (int)appAnnotation.Rotation);                      
            annotationProperties.Add("fillColor", GetHexColor(appAnnotation.FillColor));      
            annotationProperties.Add("opacity", appAnnotation.Opacity);                            
            annotationProperties.Add("text", appAnnotation.Text);                             
            annotationProperties.Add("textSize", appAnnotation.TextSize);
        }

        /// <summary>
        /// Reads back exactly the keys UpdateTextBoxProperties writes, casting textDirection to
        /// Rotation as the callout does.
        /// </summary>
        private static void SetTextBoxProperties(Annotation appAnnotation, JObject restAnnProperties)
        {
            appAnnotation.LineColor = GetValue<Color>(restAnnProperties, "borderColor");
            appAnnotation.LineStyle = GetValue<string>(restAnnProperties, "borderStyle").ConvertStringToEnum<LineStyle>(StringComparison.InvariantCultureIgnoreCase);
            appAnnotation.Thickness = GetValue<int>(restAnnProperties, "borderThickness");
            appAnnotation.Rectangle = GetValue<Rectangle>(restAnnProperties, "boxCoordinates");
            appAnnotation.Rotation = (Rotation)GetValue<int>(restAnnProperties, "textDirection");
            appAnnotation.FillColor = GetValue<Color>(restAnnProperties, "fillColor");
            appAnnotation.Opacity = GetValue<int>(restAnnProperties, "opacity");
            appAnnotation.Text = GetValue<string>(restAnnProperties, "text");
            appAnnotation.TextSize = GetValue<int>(restAnnProperties, "textSize");
        }

        /// <summary>
        /// Image data is written as bytes, not as a Base64 string as for stamps. SetImageProperties
        /// reads it back through the byte[] branch of GetJTokenValue.
        /// </summary>
        private static void UpdateImageProperties(Annotation appAnnotation, JObject annotationProperties)
        {
            annotationProperties.Add("opacity", appAnnotation.Opacity);
            annotationProperties.Add("position", JToken.FromObject(appAnnotation.Position));
            annotationProperties.Add("rotation", (int)appAnnotation.Rotation);
            annotationProperties.Add("imageSize", JToken.FromObject(appAnnotation.Size));
            annotationProperties.Add("data", appAnnotation.Data);
        }

        /// <summary>
        /// imageSize has no dedicated branch in GetJTokenValue and goes through the generic
        /// token.Value&lt;T&gt;() fallback.
        /// </summary>
        private static void SetImageProperties(Annotation appAnnotation, JObject restAnnProperties)
        {
            appAnnotation.Opacity = GetValue<int>(restAnnProperties, "opacity");
            appAnnotation.Position = GetValue<Point>(restAnnProperties, "position");
            appAnnotation.Rotation = (Rotation)GetValue<int>(restAnnProperties, "rotation");
            appAnnotation.Size = GetValue<Size>(restAnnProperties, "imageSize");
            appAnnotation.Data = GetValue<byte[]>(restAnnProperties, "data");
        }

        /// <summary>
        /// Position serves as the line's start point and EndPosition as its end.
        /// </summary>
        private static void UpdateLineProperties(Annotation appAnnotation, JObject annotationProperties)
        {
            annotationProperties.Add("beginPosition", JToken.FromObject(appAnnotation.Position));
            annotationProperties.Add("endPosition", JToken.FromObject(appAnnotation.EndPosition));
            annotationProperties.Add("beginStyle", appAnnotation.BeginStyle.ConvertEnumToString());
            annotationProperties.Add("endStyle", appAnnotation.EndStyle.ConvertEnumToString());
            annotationProperties.Add("lineStyle", appAnnotation.LineStyle.ConvertEnumToString());
            annotationProperties.Add("color", GetHexColor(appAnnotation.LineColor));
            annotationProperties.Add("endColor", GetHexColor(appAnnotation.EndColor));
            annotationProperties.Add("opacity", appAnnotation.Opacity);
            annotationProperties.Add("thickness", appAnnotation.Thickness);
        }

        /// <summary>
        /// The begin, end and line style names are parsed with InvariantCultureIgnoreCase, against
        /// the enum names that UpdateLineProperties writes.
        /// </summary>
        private static void SetLineProperties(Annotation appAnnotation, JObject restAnnProperties)
        {
            appAnnotation.Position = GetValue<Point>(restAnnProperties, "beginPosition");
            appAnnotation.EndPosition = GetValue<Point>(restAnnProperties, "endPosition");
            appAnnotation.BeginStyle = GetValue<string>(restAnnProperties, "beginStyle").ConvertStringToEnum<LineEndingStyle>(StringComparison.InvariantCultureIgnoreCase);
            appAnnotation.EndStyle = GetValue<string>(restAnnProperties, "endStyle").ConvertStringToEnum<LineEndingStyle>(StringComparison.InvariantCultureIgnoreCase);
            appAnnotation.LineStyle = GetValue<string>(restAnnProperties, "lineStyle").ConvertStringToEnum<LineStyle>(StringComparison.InvariantCultureIgnoreCase);
            appAnnotation.LineColor = GetValue<Color>(restAnnProperties, "color");
            appAnnotation.EndColor = GetValue<Color>(restAnnProperties, "endColor");
            appAnnotation.Opacity = GetValue<int>(restAnnProperties, "opacity");
            appAnnotation.Thickness = GetValue<int>(restAnnProperties, "thickness");
        }

        /// <summary>
        /// Rectangle geometry goes out as X, Y, width, height text.
        /// </summary>
        private static void UpdateRectangleProperties(Annotation appAnnotation, JObject annotationProperties)
        {
            annotationProperties.Add("lineColor", GetHexColor(appAnnotation.LineColor));
            annotationProperties.Add("fillColor", GetHexColor(appAnnotation.FillColor));
            annotationProperties.Add("lineStyle", appAnnotation.LineStyle.ConvertEnumToString());
            annotationProperties.Add("opacity", appAnnotation.Opacity);
            annotationProperties.Add("thickness", appAnnotation.Thickness);
            annotationProperties.Add("boxStyle", appAnnotation.BoxStyle.ConvertEnumToString());
            annotationProperties.Add("rectangle", JToken.FromObject(appAnnotation.Rectangle));
        }

        /// <summary>
        /// Each key is required, and BoxStyle is parsed by name like LineStyle.
        /// </summary>
        private static void SetRectangleProperties(Annotation appAnnotation, JObject restAnnProperties)
        {
            appAnnotation.LineColor = GetValue<Color>(restAnnProperties, "lineColor");
            appAnnotation.FillColor = GetValue<Color>(restAnnProperties, "fillColor");
            appAnnotation.LineStyle = GetValue<string>(restAnnProperties, "lineStyle").ConvertStringToEnum<LineStyle>(StringComparison.InvariantCultureIgnoreCase);
            appAnnotation.Opacity = GetValue<int>(restAnnProperties, "opacity");
            appAnnotation.Thickness = GetValue<int>(restAnnProperties, "thickness");
            appAnnotation.BoxStyle = GetValue<string>(restAnnProperties, "boxStyle").ConvertStringToEnum<BoxStyle>(StringComparison.InvariantCultureIgnoreCase);
            appAnnotation.Rectangle = GetValue<Rectangle>(restAnnProperties, "rectangle");
        }

        /// <summary>
        /// Each Point becomes its own string token inside the points array, so three vertices give
        /// an array of three strings.
        /// </summary>
        private static void UpdatePolygonProperties(Annotation appAnnotation, JObject annotationProperties)
        {
            annotationProperties.Add("lineColor", GetHexColor(appAnnotation.LineColor));
            annotationProperties.Add("lineStyle", appAnnotation.LineStyle.ConvertEnumToString());
            annotationProperties.Add("fillColor", GetHexColor(appAnnotation.FillColor));
            annotationProperties.Add("fillStyle", appAnnotation.FillStyle.ConvertEnumToString());
            annotationProperties.Add("opacity", appAnnotation.Opacity);
            annotationProperties.Add("thickness", appAnnotation.Thickness);

            var points = new JArray(appAnnotation.Points.Select(p => JToken.FromObject(p)));
            annotationProperties.Add("points", points);
        }

        /// <summary>
        /// Points come back through GetValues, so a missing points key gives an empty list. A
        /// malformed entry throws from the Point branch directly, without the key name that
        /// GetValue would attach.
        /// </summary>
        private static void SetPolygonProperties(Annotation appAnnotation, JObject restAnnProperties)
        {
            appAnnotation.LineColor = GetValue<Color>(restAnnProperties, "lineColor");
            appAnnotation.LineStyle = GetValue<string>(restAnnProperties, "lineStyle").ConvertStringToEnum<LineStyle>(StringComparison.InvariantCultureIgnoreCase);
            appAnnotation.FillColor = GetValue<Color>(restAnnProperties, "fillColor");
            appAnnotation.FillStyle = GetValue<string>(restAnnProperties, "fillStyle").ConvertStringToEnum<FillStyle>(StringComparison.InvariantCultureIgnoreCase);
            appAnnotation.Opacity = GetValue<int>(restAnnProperties, "opacity");
            appAnnotation.Thickness = GetValue<int>(restAnnProperties, "thickness");
            appAnnotation.Points = GetValues<Point>(restAnnProperties, "points");
        }

        /// <summary>
        /// Stamp data leaves as Base64 text, or as JSON null when Data is null; SetStampProperties
        /// reverses that.
        /// </summary>
        private static void UpdateStampProperties(Annotation appAnnotation, JObject annotationProperties)
        {
            annotationProperties.Add("fillColor", GetHexColor(appAnnotation.FillColor));
            annotationProperties.Add("rectangle", JToken.FromObject(appAnnotation.Rectangle));
            annotationProperties.Add("opacity", appAnnotation.Opacity);
            annotationProperties.Add("position", JToken.FromObject(appAnnotation.Position));
            annotationProperties.Add("rotation", (int)appAnnotation.Rotation);
            annotationProperties.Add("stampId", appAnnotation.StampId);            
            annotationProperties.Add("data", appAnnotation.Data != null ? System.Convert.ToBase64String(appAnnotation.Data) : null);
        }

        private static void SetStampProperties(Annotation appAnnotation, JObject restAnnProperties)
        {
            appAnnotation.FillColor = GetValue<Color>(restAnnProperties, "fillColor");
            appAnnotation.Rectangle = GetValue<Rectangle>(restAnnProperties, "rectangle");
            appAnnotation.Opacity = GetValue<int>(restAnnProperties, "opacity");
            // Rotation is set to Rotate0 here and the rotation key is not read. A rotation written
            // by UpdateStampProperties or the XML reader therefore does not reach the application
            // model.
            appAnnotation.Rotation = Rotation.Rotate0;
            appAnnotation.Position = GetValue<Point>(restAnnProperties, "position");
            appAnnotation.StampId = GetValue<int>(restAnnProperties, "stampId");
            // A JSON null gives null Data. An empty string decodes to an empty byte array, which
            // is what the XML reader's empty-element case produces.
            var data = GetValue<string>(restAnnProperties, "data");
            appAnnotation.Data = data != null ? System.Convert.FromBase64String(data) : null;
        }

        /// <summary>
        /// Same layout as UpdatePolygonProperties.
        /// </summary>
        private static void UpdateFreeHandProperties(Annotation appAnnotation, JObject annotationProperties)
        {
            annotationProperties.Add("lineColor", GetHexColor(appAnnotation.LineColor));
            annotationProperties.Add("lineStyle", appAnnotation.LineStyle.ConvertEnumToString());
            annotationProperties.Add("fillColor", GetHexColor(appAnnotation.FillColor));
            annotationProperties.Add("fillStyle", appAnnotation.FillStyle.ConvertEnumToString());
            annotationProperties.Add("opacity", appAnnotation.Opacity);
            annotationProperties.Add("thickness", appAnnotation.Thickness);

            var points = new JArray(appAnnotation.Points.Select(p => JToken.FromObject(p)));
            annotationProperties.Add("points", points);
        }

        /// <summary>
        /// Same rules as SetPolygonProperties.
        /// </summary>
        private static void SetFreeHandProperties(Annotation appAnnotation, JObject restAnnProperties)
        {
            appAnnotation.LineColor = GetValue<Color>(restAnnProperties, "lineColor");
            appAnnotation.LineStyle = GetValue<string>(restAnnProperties, "lineStyle").ConvertStringToEnum<LineStyle>(StringComparison.InvariantCultureIgnoreCase);
            appAnnotation.FillColor = GetValue<Color>(restAnnProperties, "fillColor");
            appAnnotation.FillStyle = GetValue<string>(restAnnProperties, "fillStyle").ConvertStringToEnum<FillStyle>(StringComparison.InvariantCultureIgnoreCase);
            appAnnotation.Opacity = GetValue<int>(restAnnProperties, "opacity");
            appAnnotation.Thickness = GetValue<int>(restAnnProperties, "thickness");
            appAnnotation.Points = GetValues<Point>(restAnnProperties, "points");
        }

        #endregion

        #region Get properties from JSON methods

        /// <summary>
        /// Wraps GetJTokenValue so that any failure surfaces as an ArgumentException carrying only
        /// the key name. This covers both a missing key, which reaches it as a null token, and text
        /// that cannot be parsed. The original exception is not kept as an inner exception.
        /// </summary>
        private static T GetValue<T>(JObject restAnnProperties, string propName)
        {
            try
            {
                return GetJTokenValue<T>(restAnnProperties.GetValue(propName));
            }
            catch (Exception)
            {
                throw new ArgumentException(propName);
            }
        }

        /// <summary>
        /// Lenient counterpart of GetValue: a missing key or a token that is not an array gives an
        /// empty list. Elements are parsed one by one with GetJTokenValue, so a bad element throws
        /// its own exception unwrapped.
        /// </summary>
        private static IList<T> GetValues<T>(JObject restAnnProperties, string propName)
        {
            var values = new List<T>();
            var token = restAnnProperties.GetValue(propName);

            if (token is JArray)
            {
                foreach (var subToken in ((JArray)token))
                {
                    var value = GetJTokenValue<T>(subToken);
                    values.Add(value);
                }
            }
            return values;
        }

        /// <summary>
        /// Parses one token into T. Color, Point, Rectangle and byte[] get custom handling for the
        /// text forms this class writes; any other T falls back to Json.NET's Value&lt;T&gt;
        /// conversion.
        /// </summary>
        private static T GetJTokenValue<T>(JToken token)
        {
            if (typeof(T) == typeof(Color))
            {
                // Expects "#RRGGBB" or "RRGGBB"; for example, "#1A2B3C" gives R=26, G=43, B=60.
                // Alpha is always 255. Fewer than six hex digits makes Substring throw, and
                // characters after the sixth are ignored.
                var hexStr = token.Value<string>().TrimStart('#');
                var r = System.Convert.ToInt32(hexStr.Substring(0, 2), 16);
                var g = System.Convert.ToInt32(hexStr.Substring(2, 2), 16);
                var b = System.Convert.ToInt32(hexStr.Substring(4, 2), 16);
                var color = Color.FromArgb(r, g, b);
                return (T)((object)color);
            }
            else if (typeof(T) == typeof(Point))
            {
                // Splits on spaces and commas with empty parts dropped, so "40, 60" and "40 60"
                // both give (40, 60). Anything other than exactly two numbers throws.
                var pointArr = token.Value<string>().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (pointArr.Length == 2)
                {
                    var point = new Point(System.Convert.ToInt32(pointArr[0]), System.Convert.ToInt32(pointArr[1]));
                    return (T)((object)point);
                }
                else
                {
                    throw new ArgumentException();
                }
            }
            else if (typeof(T) == typeof(Rectangle))
            {
                // The four numbers are X, Y, width and height, in the order of Rectangle's
                // constructor. For example, "10, 20, 100, 50" gives a rectangle whose Right is 110
                // and Bottom is 70.
                var rectArr = token.Value<string>().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (rectArr.Length == 4)
                {
                    var rectangle = new Rectangle(System.Convert.ToInt32(rectArr[0]), System.Convert.ToInt32(rectArr[1]),
                        System.Convert.ToInt32(rectArr[2]), System.Convert.ToInt32(rectArr[3]));
                    return (T)((object)rectangle);
                }
                else
                {
                    throw new ArgumentException();
                }
            }
            else if (typeof(T) == typeof(byte[]))
            {
                // Bytes arrive either as a String token holding Base64, after the JSON has passed
                // through text, or as some other token type handed to Json.NET's own byte[]
                // conversion. A String token whose value is null yields null.
                if (token.Type == JTokenType.String)
                {
                    var str = token.Value<string>();
                    if (null == str)
                    {
                        return default(T);
                    }
                    return (T)(object)System.Convert.FromBase64String(str);
                }
                else
                {
                    return (T)(object)token.Value<byte[]>();
                }
            }
            // Covers the plain types such as int, long, bool and string. A token that cannot
            // convert to T throws, and GetValue turns that into an ArgumentException.
            return token.Value<T>();
        }

        #endregion

        #region Get string from other properties methods

        /// <summary>
        /// Drops alpha and writes two uppercase hex digits per channel, so R=26, G=43, B=60 gives
        /// "#1A2B3C".
        /// </summary>
        private static string GetHexColor(Color color)
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
        }

        /// <summary>
        /// OLE colors store red in the low byte, and ColorTranslator.FromOle handles that byte
        /// order. So 0x0000FF (255) gives "#FF0000", and 0xFF0000 gives "#0000FF".
        /// </summary>
        private static string GetHexColor(int oleColor)
        {
            var color = ColorTranslator.FromOle(oleColor);
            return string.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
        }


        /// <summary>
        /// Reads each Rectangle child of the current Rectangles element. An empty Rectangles
        /// element returns an empty list. Otherwise the first Rectangle is found with
        /// ReadToFollowing and the rest by walking its siblings.
        /// </summary>
        private static IEnumerable<Rectangle> ReadRectangles(XmlReader reader)
        {
            var rectangles = new List<Rectangle>();
            if (!reader.IsEmptyElement)
            {
                if (reader.ReadToFollowing("Rectangle"))
                {
                    do
                    {
                        var rectangle = GetRectangle(reader);
                        rectangles.Add(rectangle);
                    }
                    while (reader.ReadToNextSibling("Rectangle"));
                }
            }
            return rectangles;
        }

        /// <summary>
        /// Builds a Point from the current element's Left and Top attributes without moving the
        /// reader.
        /// </summary>
        private static Point GetPosition(XmlReader reader)
        {
            var left = reader.GetAttributeAsInt32("Left");
            var top = reader.GetAttributeAsInt32("Top");

            return new Point(left, top);
        }

        /// <summary>
        /// Accepts a reader already on Points or finds the next Points element. After one Read, the
        /// node reached is taken as the first point without checking its name, and further points
        /// are its Point siblings. If no Points element exists, the list is empty.
        /// </summary>
        private static IList<Point> GetPoints(XmlReader reader)
        {
            var points = new List<Point>();

            if (reader.Name == "Points" || reader.ReadToFollowing("Points"))
            {
                reader.Read();
                do
                {
                    var left = reader.GetAttributeAsInt32("Left");
                    var top = reader.GetAttributeAsInt32("Top");

                    var point = new Point(left, top);
                    points.Add(point);
                } while (reader.ReadToNextSibling("Point"));
            }
            return points;
        }

        /// <summary>
        /// Converts edge coordinates to an origin plus a size. For example, Left=10, Top=20,
        /// Right=110, Bottom=70 gives X=10, Y=20, width 100 and height 50.
        /// </summary>
        private static Rectangle GetRectangle(XmlReader reader)
        {
            var left = reader.GetAttributeAsInt32("Left");
            var top = reader.GetAttributeAsInt32("Top");
            var right = reader.GetAttributeAsInt32("Right");
            var bottom = reader.GetAttributeAsInt32("Bottom");

            return Rectangle.FromLTRB(left, top, right, bottom);
        }

        /// <summary>
        /// Keeps only the differences of the edges, so a Right less than Left gives a negative
        /// width.
        /// </summary>
        private static Size GetSize(XmlReader reader)
        {
            var left = reader.GetAttributeAsInt32("Left");
            var top = reader.GetAttributeAsInt32("Top");
            var right = reader.GetAttributeAsInt32("Right");
            var bottom = reader.GetAttributeAsInt32("Bottom");

            var width = right - left;
            var height = bottom - top;

            return new Size(width, height);
        }

        /// <summary>
        /// Maps the named rotation strings to degrees; a missing attribute or any other name gives
        /// 0.
        /// </summary>
        private static int GetRotation(XmlReader reader)
        {
            var rotationEnum = reader.GetAttribute("Rotation");
            int rotationInt = 0;

            switch (rotationEnum)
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
            }

            return rotationInt;
        }

        /// <summary>
        /// Fills Comment and the privacy flags from the LfData element, whether the reader is
        /// already on it or it lies ahead. A nonzero IsPublic leaves both flags untouched. IsPublic
        /// 0 sets IsProtected when IsProtected is nonzero and IsPrivate otherwise, so at most one
        /// flag is set. Without LfData nothing is set, and the reader stays wherever the search
        /// stopped.
        /// </summary>
        private static void ReadCommonProperties(RestAnnotation annotation, XmlReader reader)
        {
            if (reader.Name == "LfData" || reader.ReadToFollowing("LfData"))
            {
                annotation.Comment = reader.GetAttribute("Comment");
                int publicFlag = reader.GetAttributeAsInt32("IsPublic");
                if (publicFlag == 0)
                {
                    int protectedFlag = reader.GetAttributeAsInt32("IsProtected");
                    if (protectedFlag == 0)
                        annotation.IsPrivate = true;
                    else
                        annotation.IsProtected = true;
                }
                // Moves off the LfData element so the caller's next Read continues beyond it.
                reader.Read();
            }
        }

        #endregion
    }
}
