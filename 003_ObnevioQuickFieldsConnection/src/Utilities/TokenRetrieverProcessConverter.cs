/*
 * Converts a token retriever process into RetrieveToken=True, a copy of the UI TokenName, and an
 * empty DefaultValue.
 */
using System;
using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    internal class TokenRetrieverProcessConverter : ProcessConverterBase
    {
        public override XElement Convert(XElement uiXMLElement)
        {
            XElement runtimeXMLElement = CreateBaseRuntimeElement(uiXMLElement, -1);

            // Unlike the collector, the DefaultValue is always written empty instead of being
            // taken from the UI.
            runtimeXMLElement.Add(new XElement("RetrieveToken", "True"));
            runtimeXMLElement.Add(uiXMLElement.Element("TokenName"));
            runtimeXMLElement.Add(new XElement("DefaultValue"));

            return ConvertToGroupIfNecessary(runtimeXMLElement, uiXMLElement);
        }
    }
}
