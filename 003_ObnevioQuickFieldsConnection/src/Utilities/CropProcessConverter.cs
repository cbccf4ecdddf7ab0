using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    /// <summary>
    /// Convert document processing crop from ui to Runtime xml
    /// </summary>
    class CropProcessConverter : ProcessConverterBase
    {
        /// <summary>
        /// Convert document processing crop from ui xml to Runtime xml
        /// </summary>
        /// <param name="uiXMLElement">UI xml element</param>
        /// <returns>Runtime xml element</returns>
        public override XElement Convert(XElement uiXMLElement)
        {
            // This converter passes 4 to CreateBaseRuntimeElement.
            XElement runtimeProcess = CreateBaseRuntimeElement(uiXMLElement, 4);

            #region Process Configuration

            // RegionSelection element
            XElement regionSelection = uiXMLElement.Element("RegionSelection");

            // PropertyBag element
            XElement runtimeProcessPropertyBag = runtimeProcess.Element("PropertyBag");

            // Values are copied as text without parsing; a missing edge element throws a
            // NullReferenceException.
            AddProperty(runtimeProcessPropertyBag, "TOP", regionSelection.Element("Top").Value, "Integer");
            AddProperty(runtimeProcessPropertyBag, "BOTTOM", regionSelection.Element("Bottom").Value, "Integer");
            AddProperty(runtimeProcessPropertyBag, "LEFT", regionSelection.Element("Left").Value, "Integer");
            // Crop writes TOP, BOTTOM, LEFT and RIGHT, while border padding reads the same four UI
            // elements into CHANGE-prefixed names.
            AddProperty(runtimeProcessPropertyBag, "RIGHT", regionSelection.Element("Right").Value, "Integer");

            #endregion Process Configuration

            // convert to process group containing a single process if necessary (if we had to fall back to XTP 2.1)
            return ConvertToGroupIfNecessary(runtimeProcess, uiXMLElement);
        }
    }
}
