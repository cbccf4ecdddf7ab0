/*
 * Builds the runtime XML for an automatic OMR step from its UI XML, starting from the element
 * returned by CreateBaseRuntimeElement and filling that element's PropertyBag. Named confidence
 * and anchor-radius levels become numbers, and the alignment choices are summed into one code.
 * Each entry under Groups becomes a Group definition of token values, and the whole
 * GroupProperties tree is stored as one string property. Zones are added last, and the element
 * then goes through ConvertToGroupIfNecessary before it is returned.
 */
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Xml.Linq;
using System.Xml;

namespace Obnevio.QuickFields.Connection.Utilities
{
    class AutoOMRProcessConverter : ProcessConverterBase
    {
        /// <summary>
        /// Confidence, AnchorRadius, AlignType and Groups must all exist; a missing one makes
        /// .Value or Elements() throw NullReferenceException.
        /// </summary>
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
            // Small maps to 65, Medium to 80, and any other name, including a misspelt one, to 95.
            // Specified reads ConfidenceSpecifiedValue, and Int32.Parse throws FormatException on
            // text that is not an integer.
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
            // Unrecognised radius levels fall to 10, which is above the "Medium" value of 5.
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
            // Lines adds 1 and Text adds 2 by substring match, so a value containing both words
            // gives 3, one word alone gives 1 or 2, and neither gives 0.
            if (alignType.Contains("Lines"))
            {
                alignTypeValue++;
            }
            if (alignType.Contains("Text"))
            {
                alignTypeValue += 2;
            }

            // The path stays empty unless MasterForm, its Image child and the FilePath attribute
            // are all present.
            string masterImagePath = string.Empty;
            if (uiXMLElement.Element("MasterForm") != null &&
                uiXMLElement.Element("MasterForm").Element("Image") != null &&
                uiXMLElement.Element("MasterForm").Element("Image").Attribute("FilePath") != null)
            {
                masterImagePath = uiXMLElement.Element("MasterForm").Element("Image").Attribute("FilePath").Value;
            }
            
            // The percent is divided as a double, so 80 becomes "0.8" and 72 becomes "0.72". The
            // invariant culture keeps a period as the decimal separator.
            AddProperty(propertyBag, "Confidence", ((double)detectionAccuracyValue/100).ToString(CultureInfo.InvariantCulture), "String");
            AddProperty(propertyBag, "AnchorRadius", toleranceDistanceValue.ToString(CultureInfo.InvariantCulture), "String");
            AddProperty(propertyBag, "MasterForm", masterImagePath, "String");
            AddProperty(propertyBag, "AlignType", alignTypeValue.ToString(CultureInfo.InvariantCulture), "String");

            AddProperty(propertyBag, "SimpleOMR", "False", "Bool");
            AddProperty(propertyBag, "FirstZone", "0", "Integer");

            XElement groupsElement = uiXMLElement.Element("Groups");
            XElement groupPropertiesRootElement = new XElement("GroupProperties");
            // Each child of Groups yields one Group carrying its Name, Count and UseGrouping. Only
            // the text "True", in any case, selects the grouped branch.
            foreach (XElement groupElement in groupsElement.Elements())
            {
                XElement groupPropertiesElement = new XElement("Group");
                groupPropertiesElement.Add(groupElement.Element("Name"));
                groupPropertiesElement.Add(groupElement.Element("Count"));
                groupPropertiesElement.Add(groupElement.Element("UseGrouping"));
                if (groupElement.Element("UseGrouping").Value.Equals("True", StringComparison.InvariantCultureIgnoreCase))
                {
                    // add group values
                    XElement tokenRoot = new XElement("TokenValues");
                    // Every GroupValues child becomes one Token, in document order.
                    foreach (var lineElement in groupElement.Element("GroupValues").Elements())
                    {
                        XElement tokenElement = new XElement("Token", lineElement.Value);
                        tokenRoot.Add(tokenElement);
                    }
                    XElement noneElement = new XElement("NoneTokenValue", groupElement.Element("NoneValue").Value);
                    // xml:space="preserve" marks the value's whitespace as significant under the
                    // XML standard, so a blank none value is kept as written.
                    noneElement.Add(new XAttribute(XNamespace.Xml + "space", "preserve"));
                    groupPropertiesElement.Add(tokenRoot);
                    groupPropertiesElement.Add(noneElement);

                   // subgroups
                    XElement subGroupsRootElement = new XElement("SubGroups");
                    foreach (var subGroupElement in groupElement.Element("SubGroups").Elements())
                    {
                        subGroupsRootElement.Add(new XElement(subGroupElement.Element("Name")));
                        subGroupsRootElement.Add(new XElement(subGroupElement.Element("Count")));
                    }
                    groupPropertiesElement.Add(subGroupsRootElement);
                }
                else
                {
                    // An ungrouped entry holds exactly two Tokens, with the true value first and
                    // the false value second, so their position carries their meaning.
                    XElement tokenValueElement = new XElement("TokenValues");
                    XElement tokenValueTrueElement = new XElement("Token", groupElement.Element("TrueValue").Value);
                    XElement tokenValueFalseElement = new XElement("Token", groupElement.Element("FalseValue").Value);
                    tokenValueTrueElement.Add(new XAttribute(XNamespace.Xml + "space", "preserve"));
                    tokenValueFalseElement.Add(new XAttribute(XNamespace.Xml + "space", "preserve"));
                    tokenValueElement.Add(tokenValueTrueElement);
                    tokenValueElement.Add(tokenValueFalseElement);
                    groupPropertiesElement.Add(tokenValueElement);
                }
                groupPropertiesRootElement.Add(groupPropertiesElement);
            }
            // The assembled tree is stored as its XML text in a single string property, not as
            // child elements.
            AddProperty(propertyBag, "GroupProperties", groupPropertiesRootElement.ToString(), "String");

            AddZones(runtimeXmlElement, uiXMLElement);

            return ConvertToGroupIfNecessary(runtimeXmlElement, uiXMLElement);
        }
    }
}
