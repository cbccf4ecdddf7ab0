/*
 * Turns a resize step from the UI XML into a runtime process element. The chosen sizing mode
 * becomes a RESIZE_MODE number, and quality becomes a number too. All six resize properties are
 * always written, and the settings the mode does not use keep their defaults.
 */
using System.Globalization;
using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    /// <summary>
    /// Convert document processing resize from ui to Runtime xml
    /// </summary>
    class ResizeProcessConverter : ProcessConverterBase
    {
        /// <summary>
        /// Convert document processing resize from ui xml to Runtime xml
        /// </summary>
        /// <param name="uiXMLElement">UI xml element</param>
        /// <returns>Runtime xml element</returns>
        public override XElement Convert(XElement uiXMLElement)
        {
            // Later code writes the resize properties into the PropertyBag of this base element.
            XElement runtimeProcess = CreateBaseRuntimeElement(uiXMLElement, 6);

            #region Process Configuration

            // PropertyBag element
            XElement runtimeProcessPropertyBag = runtimeProcess.Element("PropertyBag");

            XElement imageSize = uiXMLElement.Element("ImageSize");

            // Defaults stand for "not used by this mode": -1 for width, height, DPI and quality,
            // 100 for percent and 0 for the mode.
            int manualWidth = -1;
            int manualHeight = -1;
            int percentageResize = 0;
            int percentageValue = 100;
            int resolutionDPI = -1;
            int qualityValue = -1;

            // Manual leaves the mode at 0 and sets width and height. Percentage sets the mode to 1
            // and DPI sets it to 2. For example, Percentage with 50 gives RESIZE_MODE 1,
            // RESIZE_PERCENT 50 and -1 for DPI, width and height. An unrecognised Sizing value
            // keeps mode 0 with width and height at -1.
            switch (imageSize.Element("Sizing").Value)
            {
                case "Manual":
                    manualWidth = int.Parse(imageSize.Element("ManualWidth").Value);
                    manualHeight = int.Parse(imageSize.Element("ManualHeight").Value);
                    break;

                case "Percentage":
                    percentageResize = 1;
                    percentageValue = int.Parse(imageSize.Element("Percentage").Value);
                    break;

                case "DPI":
                    percentageResize = 2;
                    resolutionDPI = int.Parse(imageSize.Element("DPI").Value);
                    break;
            }

            // Low/Medium/High map to 1/2/3, and any other value leaves RESIZE_QUALITY at -1.
            switch (uiXMLElement.Element("Quality").Value)
            {
                case "Low":
                    qualityValue = 1;
                    break;

                case "Medium":
                    qualityValue = 2;
                    break;

                case "High":
                    qualityValue = 3;
                    break;
            }

            // All six properties are added whatever the mode, so the runtime always receives a
            // complete set.
            AddProperty(runtimeProcessPropertyBag, "RESIZE_MODE", percentageResize.ToString(CultureInfo.InvariantCulture), "Integer");
            AddProperty(runtimeProcessPropertyBag, "RESIZE_PERCENT", percentageValue.ToString(CultureInfo.InvariantCulture), "Integer");
            AddProperty(runtimeProcessPropertyBag, "RESIZE_DPI", resolutionDPI.ToString(CultureInfo.InvariantCulture), "Integer");
            AddProperty(runtimeProcessPropertyBag, "RESIZE_WIDTH", manualWidth.ToString(CultureInfo.InvariantCulture), "Integer");
            AddProperty(runtimeProcessPropertyBag, "RESIZE_HEIGHT", manualHeight.ToString(CultureInfo.InvariantCulture), "Integer");
            AddProperty(runtimeProcessPropertyBag, "RESIZE_QUALITY", qualityValue.ToString(CultureInfo.InvariantCulture), "Integer");

            #endregion Process Configuration

            // convert to process group containing a single process if necessary (if we had to fall back to XTP 2.1)
            return ConvertToGroupIfNecessary(runtimeProcess, uiXMLElement);
        }
    }
}
