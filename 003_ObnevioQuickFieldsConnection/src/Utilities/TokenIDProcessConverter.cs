/*
 * Converts a token identification process. PageRange is removed from the base element. The UI
 * Condition is copied in as a Property element named IdentificationCondition, and the Type
 * attributes of nested conditions are rewritten. The result passes through
 * ProcessConverter.StripLFBatchProcessorVersions before grouping.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    internal class TokenIDProcessConverter : ProcessConverterBase
    {
        public override XElement Convert(XElement uiXMLElement)
        {
            XElement runtimeXMLElement = CreateBaseRuntimeElement(uiXMLElement, -1);
            // This assumes the base element contains a PageRange. Otherwise Remove is called on
            // null and throws.
            runtimeXMLElement.Element("PageRange").Remove();

            runtimeXMLElement.Add(uiXMLElement.Element("Condition"));
            runtimeXMLElement.Element("Condition").Add(new XAttribute("Name", "IdentificationCondition"));
            // The rename happens before the Descendants pass, so the top-level element is no
            // longer matched there. Only nested Condition elements are rewritten.
            runtimeXMLElement.Element("Condition").Name = "Property";

            // Every nested Condition needs a Type attribute. For example, a Type of
            // "X.ProcessTokenCondition, Y" becomes "X.TokenCondition, Y".
            foreach (XElement condition in runtimeXMLElement.Descendants("Condition"))
            {
                condition.Attribute("Type").Value = condition.Attribute("Type").Value.Replace("ProcessTokenCondition", "TokenCondition");
                condition.Attribute("Type").Value = condition.Attribute("Type").Value.Replace("IdentificationCondition", "TokenCondition");
            }

            return ConvertToGroupIfNecessary(ProcessConverter.StripLFBatchProcessorVersions(runtimeXMLElement), uiXMLElement);
        }
    }
}
