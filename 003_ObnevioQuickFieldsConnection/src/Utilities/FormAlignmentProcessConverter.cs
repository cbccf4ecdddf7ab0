/*
 * Converts a form alignment process into runtime XML. It writes six PropertyBag entries and then
 * adds zones. The alignment options come from substring tests on AlignType, and the master form
 * path comes from an optional Image attribute.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    internal class FormAlignmentProcessConverter : ProcessConverterBase
    {
        public override XElement Convert(XElement uiXMLElement)
        {
            // The count 6 matches the number of AddProperty calls made on innerBag below.
            XElement runtimeXMLElement = CreateBaseRuntimeElement(uiXMLElement, 6);
            XElement innerBag = runtimeXMLElement.Element("PropertyBag");

            string align = uiXMLElement.Element("AlignType").Value;

            string filepath = string.Empty;
            // Each level is checked because the master form, its image and the FilePath attribute
            // may all be absent. In that case the path stays empty.
            if (uiXMLElement.Element("MasterForm") != null && uiXMLElement.Element("MasterForm").Element("Image") != null && uiXMLElement.Element("MasterForm").Element("Image").Attribute("FilePath") != null)
            {
                filepath = uiXMLElement.Element("MasterForm").Element("Image").Attribute("FilePath").Value;
            }


            // Contains is a case-sensitive substring test. AlignType "Lines, Text" yields
            // Lines=True and Text=True.
            AddProperty(innerBag, "Lines", (align.Contains("Lines")) ? "True" : "False", "String");
            AddProperty(innerBag, "Text", (align.Contains("Text")) ? "True" : "False", "String");            
            // Sift is always written as False, whatever the UI XML holds.
            AddProperty(innerBag, "Sift", "False", "String");
            AddProperty(innerBag, "Optimization", uiXMLElement.Element("Optimization").Value, "String");
            AddProperty(innerBag, "MasterForm", filepath, "String");
            
            
            AddProperty(innerBag, "ProcessType", "Registration", "String");
            AddZones(runtimeXMLElement, uiXMLElement);

            return ConvertToGroupIfNecessary(runtimeXMLElement, uiXMLElement);
        }
    }
}
