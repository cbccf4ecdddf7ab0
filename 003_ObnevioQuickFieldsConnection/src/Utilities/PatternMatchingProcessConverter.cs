/*
 * Converts a pattern matching process. Each UI Pattern is rebuilt as a runtime Pattern with nine
 * copied attributes and the xml:space="preserve" marker. The patterns are collected under a new
 * Patterns element. A Patterns element is always added, even when the UI has no Pattern children.
 */
using System;
using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    internal class PatternMatchingProcessConverter : ProcessConverterBase
    {
        public override XElement Convert(XElement uiXMLElement)
        {
            XElement runtimeXMLElement = CreateBaseRuntimeElement(uiXMLElement, -1);
            XElement Patterns = uiXMLElement.Element("Patterns");

            XElement tempPatterns = new XElement("Patterns");

            // Each Pattern needs all nine source attributes. A missing one throws a
            // NullReferenceException.
            foreach (XElement pattern in Patterns.Elements("Pattern"))
            {
                XElement tempPattern = new XElement("Pattern");
                // The xml:space marker is added before the other attributes, so it appears first
                // on each rebuilt Pattern.
                tempPattern.Add(new XAttribute(XNamespace.Xml + "space",
                                         "preserve"));
                tempPattern.Add(new XAttribute("Name", pattern.Attribute("Name").Value));
                tempPattern.Add(new XAttribute("Type", pattern.Attribute("Type").Value));
                tempPattern.Add(new XAttribute("Lines", pattern.Attribute("Lines").Value));
                tempPattern.Add(new XAttribute("Value", pattern.Attribute("Value").Value));
                tempPattern.Add(new XAttribute("Regexp", pattern.Attribute("Regexp").Value));
                tempPattern.Add(new XAttribute("MatchCase", pattern.Attribute("MatchCase").Value));
                // The UI attribute ReturnType is written out under the name MatchAll. The other
                // attributes keep their names.
                tempPattern.Add(new XAttribute("MatchAll", pattern.Attribute("ReturnType").Value));
                tempPattern.Add(new XAttribute("MarkInvalid", pattern.Attribute("MarkInvalid").Value));
                tempPattern.Add(new XAttribute("ClearInvalid", pattern.Attribute("ClearInvalid").Value));
                tempPatterns.Add(tempPattern);
            }

            runtimeXMLElement.Add(tempPatterns);

            return ConvertToGroupIfNecessary(runtimeXMLElement, uiXMLElement);
        }
    }
}
