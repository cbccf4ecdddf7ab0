using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    /// <summary>
    /// Convert document processing border padding from ui to Runtime xml
    /// </summary>
    class BorderPaddingProcessConverter : ProcessConverterBase
    {
        /// <summary>
        /// Convert document processing border padding from ui xml to Runtime xml
        /// </summary>
        /// <param name="uiXMLElement">UI xml element</param>
        /// <returns>Runtime xml element</returns>
        public override XElement Convert(XElement uiXMLElement)
        {
            // The second argument is passed to CreateBaseRuntimeElement as an integer; this
            // converter always uses 4, the same as crop, border removal and barcode use their own
            // fixed values.
            XElement runtimeProcess = CreateBaseRuntimeElement(uiXMLElement, 4);

            #region Process Configuration

            // RegionSelection element
            XElement regionSelection = uiXMLElement.Element("RegionSelection");

            // PropertyBag element
            XElement runtimeProcessPropertyBag = runtimeProcess.Element("PropertyBag");

            // Each edge value is copied as text without parsing, so a missing Top, Bottom, Left or
            // Right element throws a NullReferenceException rather than producing a default.
            AddProperty(runtimeProcessPropertyBag, "CHANGETOP", regionSelection.Element("Top").Value, "Integer");
            AddProperty(runtimeProcessPropertyBag, "CHANGEBOTTOM", regionSelection.Element("Bottom").Value, "Integer");
            AddProperty(runtimeProcessPropertyBag, "CHANGELEFT", regionSelection.Element("Left").Value, "Integer");
            // The four CHANGE properties are written in top, bottom, left, right order, matching
            // the crop converter's order.
            AddProperty(runtimeProcessPropertyBag, "CHANGERIGHT", regionSelection.Element("Right").Value, "Integer");

            #endregion Process Configuration

            // convert to process group containing a single process if necessary (if we had to fall back to XTP 2.1)
            return ConvertToGroupIfNecessary(runtimeProcess, uiXMLElement);
        }
    }
}
