/*
 * Converts a lookup process by adding its SourceInformation, passed through FixSourceInformation,
 * and a copy of its Criteria to the base runtime element. It writes no PropertyBag entries.
 */
using System;
using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    internal class LookupProcessConverter : ProcessConverterBase
    {
        public override XElement Convert(XElement uiXMLElement)
        {
            XElement runtimeXMLElement = CreateBaseRuntimeElement(uiXMLElement, -1);

            runtimeXMLElement.Add(FixSourceInformation(uiXMLElement.Element("SourceInformation")));
            runtimeXMLElement.Add(uiXMLElement.Element("Criteria"));

            return ConvertToGroupIfNecessary(runtimeXMLElement, uiXMLElement);
        }
    }
}
