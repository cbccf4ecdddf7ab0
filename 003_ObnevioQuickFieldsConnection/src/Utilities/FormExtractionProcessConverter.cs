/*
 * Builds the runtime XML for a form extraction step. It fills the base element's PropertyBag with
 * two alignment flags, the master image path, a fixed process type, and integer line-cleanup and
 * reconstruction levels mapped from named choices. Zones are added next, and the element then
 * passes through ConvertToGroupIfNecessary.
 */
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    class FormExtractionProcessConverter : ProcessConverterBase
    {
        public override XElement Convert(XElement uiXMLElement)
        {
            XElement runtimeXmlElement = CreateBaseRuntimeElement(uiXMLElement, 7);

            var propertyBag = runtimeXmlElement.Element("PropertyBag");

            string alignType = uiXMLElement.Element("AlignType").Value;

            // The path stays empty unless MasterForm, Image and FilePath are all present.
            string masterImagePath = string.Empty;
            if (uiXMLElement.Element("MasterForm") != null &&
                uiXMLElement.Element("MasterForm").Element("Image") != null &&
                uiXMLElement.Element("MasterForm").Element("Image").Attribute("FilePath") != null)
            {
                masterImagePath = uiXMLElement.Element("MasterForm").Element("Image").Attribute("FilePath").Value;
            }

            string removeLines = uiXMLElement.Element("LineCleanup").Value;
            string reconstructLines = uiXMLElement.Element("Reconstruction").Value;

            int lineCleanupValue = 0;
            int reconstructionValue = 0;
            // Low maps to 2, Medium to 4, and every other name, unrecognised ones included, to 8.
            // Specified parses CleanupSpecifiedValue and throws on text that is not an integer.
            switch (removeLines)
            {
                case "Specified":
                    lineCleanupValue = Int32.Parse(uiXMLElement.Element("CleanupSpecifiedValue").Value);
                    break;
                case "Low":
                    lineCleanupValue = 2;
                    break;
                case "Medium":
                    lineCleanupValue = 4;
                    break;
                default:
                    lineCleanupValue = 8;
                    break;
            }
            // None maps to 0, Small to 10, Medium to 20, and anything else to 30. Specified parses
            // ReconstructionSpecifiedValue.
            switch (reconstructLines)
            {
                case "Specified":
                    reconstructionValue = Int32.Parse(uiXMLElement.Element("ReconstructionSpecifiedValue").Value);
                    break;
                case "None":
                    reconstructionValue = 0;
                    break;
                case "Small":
                    reconstructionValue = 10;
                    break;
                case "Medium":
                    reconstructionValue = 20;
                    break;
                default:
                    reconstructionValue = 30;
                    break;
            }

        
            
            // Unlike the OMR converters, alignment is written as two separate "True"/"False" flags
            // taken from substring checks, so a value containing both words sets both flags.
            AddProperty(propertyBag, "Lines", alignType.Contains("Lines") ? "True" : "False", "String");
            AddProperty(propertyBag, "Text", alignType.Contains("Text") ? "True" : "False", "String");
            AddProperty(propertyBag, "Sift", "False", "String");
            AddProperty(propertyBag, "MasterForm", masterImagePath, "String");
            AddProperty(propertyBag, "ProcessType", "Extraction", "String");
            // These two are written as invariant-culture integer text and typed Integer, while the
            // properties above are typed String.
            AddProperty(propertyBag, "LineCleanup", lineCleanupValue.ToString(CultureInfo.InvariantCulture), "Integer");
            AddProperty(propertyBag, "Reconstruction", reconstructionValue.ToString(CultureInfo.InvariantCulture), "Integer");

            AddZones(runtimeXmlElement, uiXMLElement);

            return ConvertToGroupIfNecessary(runtimeXmlElement, uiXMLElement);
        }
    }
}
