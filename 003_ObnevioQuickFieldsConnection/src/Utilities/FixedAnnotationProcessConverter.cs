/*
 * Converts an annotation process from its UI XML into runtime XML. The base runtime element is
 * built first. The annotation's Type is copied, followed by the type-specific children read from
 * the AnnotationType node. Protection settings and zones are appended last, and the result is
 * handed to ConvertToGroupIfNecessary. Elements added straight from the UI tree already have a
 * parent, so LINQ to XML clones them and the input stays unchanged.
 */
using System;
using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    internal class FixedAnnotationProcessConverter : ProcessConverterBase
    {
        public override XElement Convert(XElement uiXMLElement)
        {
            // Passes -1, as do the other converters here that add nothing to the PropertyBag.
            XElement runtimeXMLElement = CreateBaseRuntimeElement(uiXMLElement, -1);
            XElement typeNode = uiXMLElement.Element("AnnotationType");
            // A missing AnnotationType or Type element throws a NullReferenceException here,
            // before anything type-specific runs.
            string type = typeNode.Element("Type").Value;
            runtimeXMLElement.Add(new XElement("Type", type));

            // The match is exact and case-sensitive. For example, "highlight" falls to the default
            // branch.
            switch (type)
            {
                case "Redaction":
                    // Redaction and Highlight each write their own color as Color, plus an empty
                    // Text element.
                    runtimeXMLElement.Add(new XElement("Color", typeNode.Element("RedactionColor").Value));
                    runtimeXMLElement.Add(new XElement("Text"));
                    break;
                case "Highlight":
                    runtimeXMLElement.Add(new XElement("Color", typeNode.Element("HighlightColor").Value));
                    runtimeXMLElement.Add(new XElement("Text"));
                    break;
                case "Stamp":
                    runtimeXMLElement.Add(new XElement("Color", typeNode.Element("StampColor").Value));
                    runtimeXMLElement.Add(new XElement("Rotation", typeNode.Element("StampRotation").Value));
                    // The XElement copy constructor keeps the source name, so StampId and
                    // StampName appear under their own names, unlike the renamed Color and
                    // Rotation.
                    runtimeXMLElement.Add(new XElement(typeNode.Element("StampId")));
                    runtimeXMLElement.Add(new XElement(typeNode.Element("StampName")));
                    break;
                case "CustomTextStamp":
                    // CustomTextStamp writes no Color element, only the copied CustomStampInfo.
                    runtimeXMLElement.Add(typeNode.Element("CustomStampInfo"));
                    break;
                case "StickyNote":
                    runtimeXMLElement.Add(new XElement("Color", typeNode.Element("StickyNoteColor").Value));
                    runtimeXMLElement.Add(typeNode.Element("Text"));
                    break;
                case "TextBox":
                    // For a TextBox, Color holds the fill color, and the line color is copied
                    // under its own name, TextBoxLineColor.
                    runtimeXMLElement.Add(new XElement("Color", typeNode.Element("TextBoxFillColor").Value));
                    runtimeXMLElement.Add(typeNode.Element("TextBoxLineColor"));
                    runtimeXMLElement.Add(new XElement("Text", typeNode.Element("TextboxText").Value));

                    // Only FontSize is marked with xml:space="preserve" among the TextBox
                    // children.
                    XElement fontSize = new XElement("FontSize", typeNode.Element("TextboxFontSize").Value);
                    fontSize.Add(new XAttribute(XNamespace.Xml + "space",
                                             "preserve"));                    
                    runtimeXMLElement.Add(fontSize);
                    runtimeXMLElement.Add(typeNode.Element("TextBoxLineStyle"));
                    runtimeXMLElement.Add(typeNode.Element("TextBoxLineThickness"));
                    runtimeXMLElement.Add(typeNode.Element("TextBoxOpacity"));
                    runtimeXMLElement.Add(new XElement("Rotation", typeNode.Element("TextBoxRotation").Value));
                    break;
                default:
                    // Any unrecognized type is written exactly like Redaction, so it still needs a
                    // RedactionColor element.
                    runtimeXMLElement.Add(new XElement("Color", typeNode.Element("RedactionColor").Value));
                    runtimeXMLElement.Add(new XElement("Text"));
                    break;
            }
     
            // Added for every type after the switch. XContainer.Add ignores null, so a missing
            // AnnotationProtection is simply left out.
            runtimeXMLElement.Add(uiXMLElement.Element("AnnotationProtection"));
            AddZones(runtimeXMLElement, uiXMLElement);
            
            return ConvertToGroupIfNecessary(runtimeXMLElement, uiXMLElement);
        }
    }
}
