/*
 * Converts a token collector process into RetrieveToken=False plus copies of the UI TokenName and
 * DefaultValue. TokenRetrieverProcessConverter builds the same three elements with the flag set to
 * True.
 */
using System;
using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    internal class TokenCollectorProcessConverter : ProcessConverterBase
    {
        public override XElement Convert(XElement uiXMLElement)
        {
            XElement runtimeXMLElement = CreateBaseRuntimeElement(uiXMLElement, -1);

            // RetrieveToken is added first, so it comes before TokenName and DefaultValue in the
            // output.
            runtimeXMLElement.Add(new XElement("RetrieveToken", "False"));
            runtimeXMLElement.Add(uiXMLElement.Element("TokenName"));
            runtimeXMLElement.Add(uiXMLElement.Element("DefaultValue"));           

            return ConvertToGroupIfNecessary(runtimeXMLElement, uiXMLElement);
        }
    }
}
