using System;
using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    /// <summary>
    /// Convert document processing custom process from ui to Runtime xml
    /// </summary>
    class CustomProcessProcessConverter : ProcessConverterBase
    {
        /// <summary>
        /// Convert document processing custom process from ui xml to Runtime xml
        /// </summary>
        /// <param name="uiXMLElement">UI xml element</param>
        /// <returns>Runtime xml element</returns>
        public override XElement Convert(XElement uiXMLElement)
        {
            // This converter passes -1 to CreateBaseRuntimeElement.
            XElement runtimeProcess = CreateBaseRuntimeElement(uiXMLElement, -1);
            
            #region Process Configuration

            // add ExePath
            runtimeProcess.Add(uiXMLElement.Element("ExePath"));

            // add Arguments
            runtimeProcess.Add(uiXMLElement.Element("Arguments"));

            // add WritesText
            runtimeProcess.Add(uiXMLElement.Element("WritesText"));
            // The WritesText flag is always copied, but the output path only when the flag is true
            // in any case; a missing flag element throws NullReferenceException.
            if (uiXMLElement.Element(@"WritesText").Value.Equals(@"True", StringComparison.InvariantCultureIgnoreCase))
            {
                // add TextPath
                runtimeProcess.Add(uiXMLElement.Element("TextPath"));
            }

            // add WritesAnnotations
            runtimeProcess.Add(uiXMLElement.Element("WritesAnnotations"));
            // AnnotationPath follows the same rule: it is written only when WritesAnnotations is
            // true.
            if (uiXMLElement.Element(@"WritesAnnotations").Value.Equals(@"True", StringComparison.InvariantCultureIgnoreCase))
            {
                // add AnnotationPath
                runtimeProcess.Add(uiXMLElement.Element("AnnotationPath"));
            }

            // add WritesLocations
            runtimeProcess.Add(uiXMLElement.Element("WritesLocations"));
            // LocationPath is written only when WritesLocations is true.
            if (uiXMLElement.Element(@"WritesLocations").Value.Equals(@"True", StringComparison.InvariantCultureIgnoreCase))
            {
                // add LocationPath
                runtimeProcess.Add(uiXMLElement.Element("LocationPath"));
            }

            #endregion Process Configuration

            // convert to process group containing a single process if necessary (if we had to fall back to XTP 2.1)
            return ConvertToGroupIfNecessary(runtimeProcess, uiXMLElement);
        }
    }
}
