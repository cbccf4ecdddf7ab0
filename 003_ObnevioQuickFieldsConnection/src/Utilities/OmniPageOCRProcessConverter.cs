/*
 * Converts a full-page OmniPage OCR process into four PropertyBag entries. Optimization names are
 * mapped to numeric codes, and Language, Decolumnize and AutoOrientation are copied as text. No
 * zones are added.
 */
using System;
using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    internal class OmniPageOCRProcessConverter : ProcessConverterBase
    {
        public override XElement Convert(XElement uiXMLElement)
        {
            // The count 4 matches the four AddProperty calls below.
            XElement runtimeXMLElement = CreateBaseRuntimeElement(uiXMLElement, 4);
            XElement innerBag = runtimeXMLElement.Element("PropertyBag");
            string optimization;
            string optim = uiXMLElement.Element("Optimization").Value;
            // Speed maps to 1, Balanced to 2 and Accuracy to 3. Any other text, including
            // differently cased names, maps to 2.
            if (optim == "Speed")
                optimization = "1";
            else if (optim == "Balanced")
                optimization = "2";
            else if (optim == "Accuracy")
                optimization = "3";
            else
                optimization = "2";

            AddProperty(innerBag, "Language", uiXMLElement.Element("Language").Value, "String");
            // The element text is passed through unchanged and is only tagged with the Bool type.
            AddProperty(innerBag, "Decolumnize", uiXMLElement.Element("Decolumnize").Value, "Bool");
            AddProperty(innerBag, "AutoOrientation", uiXMLElement.Element("AutoOrientation").Value, "Bool");
            // The key is written as OPTIMIZATION in upper case here, while the zone OCR converter
            // uses Optimization.
            AddProperty(innerBag, "OPTIMIZATION", optimization, "Integer");
            
            return ConvertToGroupIfNecessary(runtimeXMLElement, uiXMLElement);
        }
    }
}
