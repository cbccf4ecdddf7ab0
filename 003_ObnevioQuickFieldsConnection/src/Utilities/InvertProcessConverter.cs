using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    /// <summary>
    /// Convert document processing invert from ui to Runtime xml
    /// </summary>
    class InvertProcessConverter : ProcessConverterBase
    {
        /// <summary>
        /// Convert document processing invert from ui xml to Runtime xml
        /// </summary>
        /// <param name="uiXMLElement">UI xml element</param>
        /// <returns>Runtime xml element</returns>
        public override XElement Convert(XElement uiXMLElement)
        {
            // no Runtime elements are created for this process
            XElement runtimeProcess = CreateBaseRuntimeElement(uiXMLElement, -1);

            #region Process Configuration

            // Unlike the other region converters, this one builds only the zone layout and no
            // property bag.
            XElement regionTypeValue = uiXMLElement.Element("RegionType");

            // if the entire page region type is selected use a ZoneManager with no element declaring the entire page
            // entire page is the default when there is no ZoneManager element
            if (string.Equals(@"EntirePage", regionTypeValue.Value))
            {
                // An empty ZoneManager stands for the whole page, so no zones are copied.
                runtimeProcess.Add(new XElement(@"ZoneManager"));
            }
            else
            {
                // restricted region, add zones
                AddZones(runtimeProcess, uiXMLElement);
            }

            #endregion Process Configuration

            // convert to process group containing a single process if necessary (if we had to fall back to XTP 2.1)
            return ConvertToGroupIfNecessary(runtimeProcess, uiXMLElement);
        }
    }
}
