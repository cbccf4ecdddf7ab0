using System;
using System.Globalization;
using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    /// <summary>
    /// Convert document processing border removal from ui to Runtime xml
    /// </summary>
    class BorderRemovalProcessConverter : ProcessConverterBase
    {
        /// <summary>
        /// Convert document processing border removal from ui xml to Runtime xml
        /// </summary>
        /// <param name="uiXMLElement">Roundtrip xml element</param>
        /// <returns>Runtime xml element</returns>
        public override XElement Convert(XElement uiXMLElement)
        {
            // use the latest version of BorderRemovalProcess, which supports all necessary features
            XElement runtimeProcess = CreateBaseRuntimeElement(uiXMLElement, 4);

            #region Process Configuration

            // PropertyBag element
            XElement runtimeProcessPropertyBag = runtimeProcess.Element("PropertyBag");

            // Both elements are required; if either is absent the Value reads below throw a
            // NullReferenceException.
            XElement borderSelection = uiXMLElement.Element("BorderSelection");
            XElement borderSensitivity = uiXMLElement.Element("BorderSensitivity");

            // Exactly one of CROPBLACK, CROPWHITE and INVERTBLACK becomes 1 for a known selection;
            // any other text sets all three to 0.
            string borderSelectionValue = borderSelection.Value;
            string sensitivityValue = borderSensitivity.Element("Sensitivity").Value;
            string sizeValue = borderSensitivity.Element("Size").Value;

            // The following values can be sent directly to UI as Integer: CropBlackBorders, CropWhiteBorders, InvertBlack
            AddProperty(runtimeProcessPropertyBag, "CROPBLACK", borderSelectionValue.Equals(@"CropBlackBorders") ? @"1" : @"0", "Integer");
            // The comparison is ordinal and case-sensitive, so "cropwhiteborders" would not match.
            AddProperty(runtimeProcessPropertyBag, "CROPWHITE", borderSelectionValue.Equals(@"CropWhiteBorders") ? @"1" : @"0", "Integer");
            AddProperty(runtimeProcessPropertyBag, "INVERTBLACK", borderSelectionValue.Equals(@"FillBlackBorders") ? @"1" : @"0", "Integer");

            // map the sensitivity setting to the runtime value
            int sensitivity = 4;
            // The initial 4 is always overwritten, since the default branch also assigns a value.
            switch (sensitivityValue)
            {
                case "Low":
                    sensitivity = 8;
                    break;

                case "Medium":
                    sensitivity = 6;
                    break;

                case "High":
                    sensitivity = 0;
                    break;

                // Specified inverts the size, so a size of 3 gives 10 - 3 = 7; a non-numeric size
                // throws FormatException here and only here.
                case "Specified":
                    sensitivity = 10 - int.Parse(sizeValue);
                    break;

                // An unrecognised sensitivity name is sent to the runtime as -1.
                default:
                    sensitivity = -1;
                    break;
            }

            // add final sensitivity value
            AddProperty(runtimeProcessPropertyBag, "BORDERSENSITIVITY", sensitivity.ToString(CultureInfo.InvariantCulture), "Integer");

            #endregion Process Configuration

            // convert to process group containing a single process if necessary (if we had to fall back to XTP 2.1)
            return ConvertToGroupIfNecessary(runtimeProcess, uiXMLElement);
        }
    }
}
