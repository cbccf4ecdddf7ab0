/*
 * Converts a page removal process into exactly one Threshold entry. For removal by page number, it
 * also copies the page criteria into the base element's PageRange Range attribute.
 */
using System;
using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    internal class PageRemovalProcessConverter : ProcessConverterBase
    {
        public override XElement Convert(XElement uiXMLElement)
        {
            // The count 1 matches the single Threshold property written on either branch.
            XElement runtimeXMLElement = CreateBaseRuntimeElement(uiXMLElement, 1);
            XElement innerBag = runtimeXMLElement.Element("PropertyBag");

            // The comparison is ordinal and case-sensitive, so only the exact text "PageNumber"
            // takes this branch. Any other criteria text is treated as a size threshold.
            if (uiXMLElement.Element("PageRemovalCriteria").Element("Criteria").Value.Equals("PageNumber"))
            {
                AddProperty(innerBag, "Threshold", "0", "Integer");
                // This assumes the base element contains a PageRange element with a Range
                // attribute. Otherwise it throws a NullReferenceException.
                runtimeXMLElement.Element("PageRange").Attribute("Range").Value = uiXMLElement.Element("PageRemovalCriteria").Element("PageCriteria").Value;
            }
            else
            {
                AddProperty(innerBag, "Threshold", uiXMLElement.Element("PageRemovalCriteria").Element("SizeCriteria").Value, "Integer");                
            }

            return ConvertToGroupIfNecessary(runtimeXMLElement, uiXMLElement);
        }
    }
}
