/*
 * Converts a token accumulator process by copying the UI TokenCapture element unchanged into the
 * base runtime element.
 */
using System;
using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    internal class TokenAccumulatorProcessConverter : ProcessConverterBase
    {
        public override XElement Convert(XElement uiXMLElement)
        {
            XElement runtimeXMLElement = CreateBaseRuntimeElement(uiXMLElement, -1);                                

            runtimeXMLElement.Add(uiXMLElement.Element("TokenCapture"));

            
            return ConvertToGroupIfNecessary(runtimeXMLElement, uiXMLElement);
        }
    }
}
