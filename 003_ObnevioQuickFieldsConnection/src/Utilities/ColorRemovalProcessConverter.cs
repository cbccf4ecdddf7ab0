using System;
using System.Globalization;
using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    /// <summary>
    /// Convert document processing color removal from ui to Runtime xml
    /// </summary>
    class ColorRemovalProcessConverter : ProcessConverterBase
    {
        /// <summary>
        /// Convert document processing color removal from ui xml to Runtime xml
        /// </summary>
        /// <param name="uiXMLElement">UI xml element</param>
        /// <returns>Runtime xml element</returns>
        public override XElement Convert(XElement uiXMLElement)
        {
            // This converter passes 3 to CreateBaseRuntimeElement.
            XElement runtimeProcess = CreateBaseRuntimeElement(uiXMLElement, 3);

            #region Process Configuration

            // PropertyBag element
            XElement runtimeProcessPropertyBag = runtimeProcess.Element("PropertyBag");
            
            XElement regionType = uiXMLElement.Element("RegionType");
            
            // ShadedBackgrounds and both its children must exist; SpecifiedValue is parsed even
            // when a preset or None overrides it, so it must always be a valid integer.
            string shadedBackgrounds = uiXMLElement.Element("ShadedBackgrounds").Element("Compensation").Value;
            int shadedBackgroundsSpecifiedValue = int.Parse(uiXMLElement.Element("ShadedBackgrounds").Element("SpecifiedValue").Value);
            string constrast = uiXMLElement.Element("Contrast").Value;

            // Case-sensitive match, so only the exact text "None" turns local thresholding off.
            bool noShadedBackgrounds = shadedBackgrounds.Equals("None");

            if (!noShadedBackgrounds)
            {
                // A compensation name other than Low, Medium or High keeps the parsed
                // SpecifiedValue, which is how a user-specified box size passes through.
                switch (shadedBackgrounds)
                {
                    case "Low":
                        shadedBackgroundsSpecifiedValue = 80;
                        break;

                    case "Medium":
                        shadedBackgroundsSpecifiedValue = 84;
                        break;

                    case "High":
                        shadedBackgroundsSpecifiedValue = 94;
                        break;
                }
            }
            else
            {
                // With no compensation the box size is forced to 0 to match LOCALTHRESH False.
                shadedBackgroundsSpecifiedValue = 0;
            }
                // The contrast text is passed through unparsed, so its format is left for the
                // runtime to accept or reject.
                AddProperty(runtimeProcessPropertyBag, "CONTRASTSHIFT", constrast, "Integer");
                AddProperty(runtimeProcessPropertyBag, "LOCALTHRESH", noShadedBackgrounds ? @"False" : "True", "Bool");
                AddProperty(runtimeProcessPropertyBag, "LOCALTHRESHBOXSIZE", shadedBackgroundsSpecifiedValue.ToString(CultureInfo.InvariantCulture), "Integer");

            // An empty ZoneManager marks the whole page; any other region type reads zones from
            // the UI element.
            if (string.Equals(@"EntirePage", regionType.Value))
            {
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
