/*
 * Builds PropertyBag entries for a page-size identification step: the target size, the allowed
 * error and its unit, and an orientation code. The size is either a standard size name passed
 * through unchanged, or custom text built from the width, the height and a unit marker.
 */
using System;
using Newtonsoft.Json.Linq;
using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    class PageSizeIdentificationProcessConverter : ProcessConverterBase
    {
        public override XElement Convert(XElement uiXMLElement)
        {
            XElement runtimeXmlElement = CreateBaseRuntimeElement(uiXMLElement, 5);

            var propertyBag = runtimeXmlElement.Element("PropertyBag");

            string size = string.Empty;
            // Only "True" in UseCustom, in any case, selects a custom size. Inch input with width
            // 8.5 and height 11 gives "CUSTOMI 8.5 11", and millimetre input gives the CUSTOMM
            // form. The numbers are copied as text without checks.
            if (uiXMLElement.Element("UseCustom").Value.Equals("True", StringComparison.InvariantCultureIgnoreCase))
            {
                if (uiXMLElement.Element("UseInches").Value.Equals("True", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Let i denote inches, and m denote millimeters
                    size = "CUSTOMI " + uiXMLElement.Element("CustomWidth").Value + " " + uiXMLElement.Element("CustomHeight").Value;
                }
                else
                {
                    size = "CUSTOMM " + uiXMLElement.Element("CustomWidth").Value + " " + uiXMLElement.Element("CustomHeight").Value;
                }
            }
            else
            {
                size = uiXMLElement.Element("StandardSize").Value;
            }
            AddProperty(propertyBag, "Size", size, "String");
            AddProperty(propertyBag, "UseFixedError", uiXMLElement.Element("UseFixedError").Value, "Bool");
            // UseFixedError is stored as given, and it also decides which field fills ErrorRange:
            // FixedError for "True" in any case, and RatioError otherwise.
            if (uiXMLElement.Element("UseFixedError").Value.Equals("True", StringComparison.InvariantCultureIgnoreCase))
            {
                AddProperty(propertyBag, "ErrorRange", uiXMLElement.Element("FixedError").Value, "String");
            }
            else
            {
                AddProperty(propertyBag, "ErrorRange", uiXMLElement.Element("RatioError").Value, "String");
            }
            AddProperty(propertyBag, "UseInchesForError", uiXMLElement.Element("UseInchesForError").Value, "Bool");

            string orientationValue = "1";
            // Portrait maps to 1, Landscape to 2 and Either to 3. Any other text, matched
            // case-sensitively, keeps the default of 1.
            switch (uiXMLElement.Element("Orientation").Value)
            {
                case "Portrait":
                    orientationValue = "1";
                    break;
                case "Landscape":
                    orientationValue = "2";
                    break;
                case "Either":
                    orientationValue = "3";
                    break;
            }
            AddProperty(propertyBag, "Orientation", orientationValue, "Integer");

            return ConvertToGroupIfNecessary(runtimeXmlElement, uiXMLElement);
        }
    }
}
