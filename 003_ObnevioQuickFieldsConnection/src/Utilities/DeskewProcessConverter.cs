using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    /// <summary>
    /// Convert document processing deskew from ui to Runtime xml
    /// </summary>
    class DeskewProcessConverter : ProcessConverterBase
    {
        /// <summary>
        /// Convert document processing deskew from ui xml to Runtime xml
        /// </summary>
        /// <param name="uiXMLElement">UI xml element</param>
        /// <returns>Runtime xml element</returns>
        public override XElement Convert(XElement uiXMLElement)
        {
            // This converter passes 1 to CreateBaseRuntimeElement.
            XElement runtimeProcess = CreateBaseRuntimeElement(uiXMLElement, 1);

            #region Process Configuration

            // PropertyBag element
            XElement runtimeProcessPropertyBag = runtimeProcess.Element("PropertyBag");

            // The detection type text is forwarded verbatim as a String property, so UI and
            // runtime must share the same type names.
            string skewDetection = uiXMLElement.Element("SkewDetection").Element("DetectionType").Value;

            AddProperty(runtimeProcessPropertyBag, "DetectionType", skewDetection, "String");

            #endregion Process Configuration

            // convert to process group containing a single process if necessary (if we had to fall back to XTP 2.1)
            return ConvertToGroupIfNecessary(runtimeProcess, uiXMLElement);
        }
    }
}
