using System;
using System.Xml;
using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    /// <summary>
    /// Convert document processing auto annotation from ui to Runtime xml
    /// </summary>
    class AutoAnnotationProcessConverter : ProcessConverterBase
    {
        /// <summary>
        /// Convert document processing auto annotation from ui xml to Runtime xml
        /// </summary>
        /// <param name="uiXMLElement">UI xml element</param>
        /// <returns>Runtime xml element</returns>
        public override XElement Convert(XElement uiXMLElement)
        {
            // This converter passes -1 to CreateBaseRuntimeElement.
            XElement runtimeProcess = CreateBaseRuntimeElement(uiXMLElement, -1);

            #region Process Configuration
            
            XElement uiAnnotationsElement = uiXMLElement.Element("Annotations");

            XElement runtimeElement = new XElement("Annotations");

            // No Annotation children produce an empty Annotations element rather than none.
            foreach (XElement annotation in uiAnnotationsElement.Elements("Annotation"))
            {
                XElement newAnnotation = new XElement("Annotation");
                // The xml:space attribute keeps whitespace in names and patterns intact.
                newAnnotation.Add(new XAttribute(XNamespace.Xml + "space", "preserve"));
                
                newAnnotation.Add(new XAttribute("Name", annotation.Element("Name").Value));
                newAnnotation.Add(new XAttribute("Regexp", annotation.Element("RegExp").Value));
                // MatchCase is normalised, so any casing of "true" becomes True and anything else
                // becomes False.
                newAnnotation.Add(new XAttribute("MatchCase", annotation.Element("MatchCase").Value.Equals("true", StringComparison.InvariantCultureIgnoreCase) ? "True" : "False"));

                runtimeElement.Add(newAnnotation);
            }

            runtimeProcess.Add(runtimeElement);
            
            // there's not really a good way to generically pull the color off of these ui elements to carry over to the runtime. Have to process it specifically for each one.
            XElement annoationType = uiXMLElement.Element("AnnotationType");

            // An unknown annotation type leaves the color empty, and an empty Color element is
            // still written.
            string color = string.Empty;
            switch (annoationType.Value)
            {
                case "Redaction":
                    color = uiXMLElement.Element("RedactionColor").Value;
                    break;
                case "Highlight":
                    color = uiXMLElement.Element("HighlightColor").Value;
                    break;
                case "Strikeout":
                    color = uiXMLElement.Element("StrikeOutColor").Value;
                    break;
                case "Underline":
                    color = uiXMLElement.Element("UnderlineColor").Value;
                    break;
            }

            // The UI AnnotationType element is attached, which copies it because it is already
            // parented.
            runtimeProcess.Add(annoationType);
            runtimeProcess.Add(new XElement("Color", color));
            // AnnotationError no longer used in the UI, but might still be present.
            runtimeProcess.Add(uiXMLElement.Element("AnnotationError"));
            // Either element may be absent; XElement.Add skips null.
            runtimeProcess.Add(uiXMLElement.Element("AnnotationProtection"));
            
            #endregion Process Configuration

            // convert to process group containing a single process if necessary (if we had to fall back to XTP 2.1)
            return ConvertToGroupIfNecessary(runtimeProcess, uiXMLElement);
        }
    }
}
