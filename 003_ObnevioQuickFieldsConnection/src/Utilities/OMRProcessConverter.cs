/*
 * Builds the runtime XML for a simple OMR step. Confidence, anchor radius and alignment are mapped
 * the same way as in the automatic OMR converter. In place of group definitions, it stores the
 * identified and not-identified token names and sets SimpleOMR to True. Zones are added next, and
 * the element goes through ConvertToGroupIfNecessary.
 */
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    class OMRProcessConverter : ProcessConverterBase
    {
        public override XElement Convert(XElement uiXMLElement)
        {
            XElement runtimeXmlElement = CreateBaseRuntimeElement(uiXMLElement, 7);

            var propertyBag = runtimeXmlElement.Element("PropertyBag");

            string detectionAccuracy = uiXMLElement.Element("Confidence").Value;
            string toleranceDistance = uiXMLElement.Element("AnchorRadius").Value;
            string alignType = uiXMLElement.Element("AlignType").Value;

            int detectionAccuracyValue = 0;
            int toleranceDistanceValue = 0;
            int alignTypeValue = 0;
            // Small maps to 65, Medium to 80, and any other name to 95. Specified parses
            // ConfidenceSpecifiedValue as a whole percent.
            switch (detectionAccuracy)
            {
                case "Specified":
                    detectionAccuracyValue = Int32.Parse(uiXMLElement.Element("ConfidenceSpecifiedValue").Value);
                    break;
                case "Small":
                    detectionAccuracyValue = 65;
                    break;
                case "Medium":
                    detectionAccuracyValue = 80;
                    break;
                default:
                    detectionAccuracyValue = 95;
                    break;
            }
            // None maps to 0, Small to 1, Medium to 5, and any other name to 10. Specified parses
            // AnchorSpecifiedValue, and Int32.Parse throws on text that is not an integer.
            switch (toleranceDistance)
            {
                case "Specified":
                    toleranceDistanceValue = Int32.Parse(uiXMLElement.Element("AnchorSpecifiedValue").Value);
                    break;
                case "None":
                    toleranceDistanceValue = 0;
                    break;
                case "Small":
                    toleranceDistanceValue = 1;
                    break;
                case "Medium":
                    toleranceDistanceValue = 5;
                    break;
                default:
                    toleranceDistanceValue = 10;
                    break;
            }
            // By substring match, Lines adds 1 and Text adds 2, giving a code from 0 to 3. A value
            // containing both words gives 3.
            if (alignType.Contains("Lines"))
            {
                alignTypeValue++;
            }
            if (alignType.Contains("Text"))
            {
                alignTypeValue += 2;
            }

            // The path stays empty unless MasterForm, Image and FilePath are all present.
            string masterImagePath = string.Empty;
            if (uiXMLElement.Element("MasterForm") != null &&
                uiXMLElement.Element("MasterForm").Element("Image") != null &&
                uiXMLElement.Element("MasterForm").Element("Image").Attribute("FilePath") != null)
            {
                masterImagePath = uiXMLElement.Element("MasterForm").Element("Image").Attribute("FilePath").Value;
            }

            // Dividing as a double turns 95 into "0.95". The invariant culture keeps a period as
            // the separator.
            AddProperty(propertyBag, "Confidence", ((double)detectionAccuracyValue / 100).ToString(CultureInfo.InvariantCulture), "String");
            AddProperty(propertyBag, "AnchorRadius", toleranceDistanceValue.ToString(CultureInfo.InvariantCulture), "String");
            AddProperty(propertyBag, "MasterForm", masterImagePath, "String");
            AddProperty(propertyBag, "AlignType", alignTypeValue.ToString(CultureInfo.InvariantCulture), "String");

            // Both token names are required; a missing element makes .Value throw
            // NullReferenceException.
            AddProperty(propertyBag, "IdentifiedTokenName", uiXMLElement.Element("IdentifiedTokenName").Value, "String");
            AddProperty(propertyBag, "NotIdentifiedTokenName", uiXMLElement.Element("NotIdentifiedTokenName").Value, "String");
            AddProperty(propertyBag, "SimpleOMR", "True", "Bool");

            AddZones(runtimeXmlElement, uiXMLElement);

            return ConvertToGroupIfNecessary(runtimeXmlElement, uiXMLElement);
        }
    }
}
