/*
 * Builds the runtime XML for retrieving PDF form content. It adds a numeric PDFPostProcess code
 * and, when the input has a master PDF form, that form's PDFProperties element, both as direct
 * children of the base element rather than as PropertyBag entries.
 */
using System;
using Newtonsoft.Json.Linq;
using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    class RetrievePDFFormContentProcessConverter : ProcessConverterBase
    {
        public override XElement Convert(XElement uiXMLElement)
        {
            XElement runtimeXmlElement = CreateBaseRuntimeElement(uiXMLElement, -1);

            // Only the exact, case-sensitive text "DoNothing" yields "0"; every other value yields
            // "2".
            if (uiXMLElement.Element("PDFPostProcess").Value.Equals("DoNothing"))
            {
                runtimeXmlElement.Add(new XElement("PDFPostProcess", "0"));
            }
            else
            {
                runtimeXmlElement.Add(new XElement("PDFPostProcess", "2"));
            }

            XElement pdfFormElement = uiXMLElement.Element("MasterPdfForm");
            if (pdfFormElement != null)
            {
                runtimeXmlElement.Add(pdfFormElement.Element("PDFProperties"));
            }

            return ConvertToGroupIfNecessary(runtimeXmlElement, uiXMLElement);
        }
    }
}
