/*
 * Builds the runtime XML for a text extraction step by adding settings as direct children of the
 * base element. These are a fixed ExtractAllTypes text, the PDF filter flag, the LinesPerPage
 * element copied from the input, and one Type element per requested file type under FileTypes.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    class TextExtractionProcessConverter : ProcessConverterBase
    {
        public override XElement Convert(XElement uiXMLElement)
        {
            XElement runtimeXmlElement = CreateBaseRuntimeElement(uiXMLElement, -1);

            runtimeXmlElement.Add(new XElement("ExtractAllTypes", "System.Collections.Generic.List`1[System.String]"));
            runtimeXmlElement.Add(new XElement("FileTypes"));

            // use pdfi filter element
            if (uiXMLElement.Element("UsePDFIFilter").Value.Equals("false", StringComparison.InvariantCultureIgnoreCase))
            {
                // Only "false", in any case, turns the filter off; any other text, an empty one
                // included, turns it on.
                runtimeXmlElement.Add(new XElement("UsePDFIFilter", "False"));
            }
            else
            {
                runtimeXmlElement.Add(new XElement("UsePDFIFilter", "True"));
            }

            // lines per page
            runtimeXmlElement.Add(uiXMLElement.Element("LinesPerPage"));

            XElement fileTypesRunTimeElement = runtimeXmlElement.Element("FileTypes");

            // Types are split on '|', so "pdf|docx" gives two Type elements, and an empty value
            // gives one empty Type.
            foreach (string type in uiXMLElement.Element("ExtractTypes").Value.Split('|'))
            {
                fileTypesRunTimeElement.Add(new XElement("Type", type));
            }

            return ConvertToGroupIfNecessary(runtimeXmlElement, uiXMLElement);
        }
    }
}
