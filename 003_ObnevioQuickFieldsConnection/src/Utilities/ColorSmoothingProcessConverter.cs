using System;
using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    /// <summary>
    /// Convert document processing color smoothing from ui to Runtime xml
    /// </summary>
    class ColorSmoothingProcessConverter : ProcessConverterBase
    {
        /// <summary>
        /// Convert document processing color smoothing from ui xml to Runtime xml
        /// </summary>
        /// <param name="uiXMLElement">UI xml element</param>
        /// <returns>Runtime xml element</returns>
        public override XElement Convert(XElement uiXMLElement)
        {
            // This converter passes 1 to CreateBaseRuntimeElement.
            XElement runtimeProcess = CreateBaseRuntimeElement(uiXMLElement, 1);

            #region Process Configuration

            // PropertyBag element within
            XElement runtimeProcessPropertyBag = runtimeProcess.Element("PropertyBag");

            // The variation text is forwarded unparsed as TOLERANCE.
            string tolerance = uiXMLElement.Element("BackgroundColorVariation").Value;

            AddProperty(runtimeProcessPropertyBag, "TOLERANCE", tolerance, "Integer");

            // Zones are always added here, with no EntirePage check as in color removal or invert.
            AddZones(runtimeProcess, uiXMLElement);

            #endregion Process Configuration

            // convert to process group containing a single process if necessary (if we had to fall back to XTP 2.1)
            return ConvertToGroupIfNecessary(runtimeProcess, uiXMLElement);
        }
    }
}
