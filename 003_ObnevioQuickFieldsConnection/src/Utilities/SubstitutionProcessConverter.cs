/*
 * Converts a substitution process. Each UI Substitution, whose settings are child elements, is
 * turned into a runtime Substitution that holds the same nine settings as attributes and carries
 * xml:space="preserve". The results are gathered under a new Substitutions element.
 */
using System;
using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    internal class SubstitutionProcessConverter : ProcessConverterBase
    {
        public override XElement Convert(XElement uiXMLElement)
        {
            XElement runtimeXMLElement = CreateBaseRuntimeElement(uiXMLElement, -1);
            XElement Substitutions = uiXMLElement.Element("Substitutions");

            XElement tempSubstitutions = new XElement("Substitutions");

            // The loop variable is named pattern but holds a Substitution element. Each of its
            // nine child elements is required, and a missing one throws a NullReferenceException.
            foreach (XElement pattern in Substitutions.Elements("Substitution"))
            {
                XElement tempSubstitution = new XElement("Substitution");
                tempSubstitution.Add(new XAttribute(XNamespace.Xml + "space",
                                         "preserve"));

                // Each child's text becomes an attribute of the same name. For example,
                // <SearchText>abc</SearchText> becomes SearchText="abc".
                tempSubstitution.Add(new XAttribute("Name", pattern.Element("Name").Value));
                tempSubstitution.Add(new XAttribute("Type", pattern.Element("Type").Value));
                tempSubstitution.Add(new XAttribute("SearchText", pattern.Element("SearchText").Value));
                tempSubstitution.Add(new XAttribute("Lines", pattern.Element("Lines").Value));
                tempSubstitution.Add(new XAttribute("RegExp", pattern.Element("RegExp").Value));
                tempSubstitution.Add(new XAttribute("Replacement", pattern.Element("Replacement").Value));
                tempSubstitution.Add(new XAttribute("MatchCase", pattern.Element("MatchCase").Value));
                tempSubstitution.Add(new XAttribute("SubstituteInPlace", pattern.Element("SubstituteInPlace").Value));
                tempSubstitution.Add(new XAttribute("ClearNotFound", pattern.Element("ClearNotFound").Value));

                tempSubstitutions.Add(tempSubstitution);
            }
            
            runtimeXMLElement.Add(tempSubstitutions);
            
            return ConvertToGroupIfNecessary(runtimeXMLElement, uiXMLElement);
        }
    }
}
