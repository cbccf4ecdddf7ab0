/*
 * Converts a token verification process. It adds the fixed-up SourceInformation, derives the
 * ClearToken and MarkToken flags from the Actions text, and copies the Verifications element.
 */
using System;
using System.Xml.Linq;
namespace Obnevio.QuickFields.Connection.Utilities
{
    internal class TokenVerificationProcessConverter : ProcessConverterBase
    {
        public override XElement Convert(XElement uiXMLElement)
        {
            XElement runtimeXMLElement = CreateBaseRuntimeElement(uiXMLElement, -1);
            runtimeXMLElement.Add(FixSourceInformation(uiXMLElement.Element("SourceInformation")));

            // The initial values match the "Default" case, so any Actions text not listed below
            // gives clear=false and mark=true.
            string clear = "false", mark = "true";
            string actions = uiXMLElement.Element("Actions").Value;
            // Whole strings are compared. "Default, ClearValue" gives true/true, "None" gives
            // false/false, and "ClearValue" gives clear=true with mark=false.
            switch(actions)
            {
                case "Default":
                    clear = "false";
                    mark = "true";
                    break;
                case "Default, ClearValue":
                    clear = "true";
                    mark = "true";
                    break;
                case "None":
                    clear = "false";
                    mark = "false";
                    break;
                case "ClearValue":
                    clear = "true";
                    mark = "false";
                    break;
            }

            // The flags are written in lower case, unlike the "True"/"False" text used by the
            // token collector and retriever.
            runtimeXMLElement.Add(new XElement("ClearToken", clear));            
            runtimeXMLElement.Add(new XElement("MarkToken", mark));
            runtimeXMLElement.Add(uiXMLElement.Element("Verifications"));

            return ConvertToGroupIfNecessary(runtimeXMLElement, uiXMLElement);
        }
    }
}
