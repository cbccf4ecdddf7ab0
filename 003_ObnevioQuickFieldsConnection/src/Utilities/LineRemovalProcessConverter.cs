/*
 * Turns a line-removal step from the UI XML into a runtime process element. The line orientation
 * is copied as it is. Each of the five size-type settings is mapped to an integer: a preset name
 * replaces the typed-in SpecifiedValue, and any other name keeps it. The six results go into the
 * PropertyBag that CreateBaseRuntimeElement creates, and ConvertToGroupIfNecessary may then wrap
 * the element in a group.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    /// <summary>
    /// Convert document processing line removal from ui to Runtime xml
    /// </summary>
    class LineRemovalProcessConverter : ProcessConverterBase
    {
        /// <summary>
        /// Convert document processing line removal from ui xml to Runtime xml
        /// </summary>
        /// <param name="uiXMLElement">UI xml element</param>
        /// <returns>Runtime xml element</returns>
        public override XElement Convert(XElement uiXMLElement)
        {
            // The PropertyBag child of this base element receives every property written below.
            XElement runtimeProcess = CreateBaseRuntimeElement(uiXMLElement, 6);

            #region Process Configuration

            // PropertyBag element
            XElement runtimeProcessPropertyBag = runtimeProcess.Element("PropertyBag");

            // The orientation text is passed straight through as a String property, so whatever
            // the UI stores is what the runtime receives.
            string orientation = uiXMLElement.Element("LineOrientation").Value;

            // Each of these child elements is read with .Value below; if one is absent, Element
            // returns null and the conversion throws.
            XElement lineSize = uiXMLElement.Element("LineSize");
            XElement lineThickness = uiXMLElement.Element("LineThickness");
            XElement lineGap = uiXMLElement.Element("LineGap");
            XElement lineCleanup = uiXMLElement.Element("LineCleanup");
            XElement characterReconstruction = uiXMLElement.Element("CharacterReconstruction");

            // SpecifiedValue is parsed before the preset is checked, so it must hold an integer
            // even when a preset will replace it, or int.Parse throws. For example, Size "Medium"
            // with SpecifiedValue 40 gives MINLENGTH 150, while a Size name with no case here
            // keeps 40.
            int specifiedValue = int.Parse(lineSize.Element("SpecifiedValue").Value);
            string sizeValue = lineSize.Element("Size").Value;
            switch (sizeValue)
            {
                case "Short":
                    specifiedValue = 75;
                    break;
                case "Medium":
                    specifiedValue = 150;
                    break;
                case "Long":
                    specifiedValue = 300;
                    break;
            }
            // Reconstruction presets None/Small/Medium/Large map to 0/10/20/30, and any other name
            // keeps the parsed SpecifiedValue.
            int characterSpecifiedValue = int.Parse(characterReconstruction.Element("SpecifiedValue").Value);
            string characterSizeValue = characterReconstruction.Element("Reconstruction").Value;
            switch (characterSizeValue)
            {
                case "None":
                    characterSpecifiedValue = 0;
                    break;
                case "Small":
                    characterSpecifiedValue = 10;
                    break;
                case "Medium":
                    characterSpecifiedValue = 20;
                    break;
                case "Large":
                    characterSpecifiedValue = 30;
                    break;
            }
            // Cleanup presets map to 0/1/2/4. Large is 4 rather than 3, so the steps are not
            // evenly spaced.
            int cleanupSpecifiedValue = int.Parse(lineCleanup.Element("SpecifiedValue").Value);
            string cleanupSizeValue = lineCleanup.Element("Cleanup").Value;
            switch (cleanupSizeValue)
            {
                case "None":
                    cleanupSpecifiedValue = 0;
                    break;
                case "Small":
                    cleanupSpecifiedValue = 1;
                    break;
                case "Medium":
                    cleanupSpecifiedValue = 2;
                    break;
                case "Large":
                    cleanupSpecifiedValue = 4;
                    break;
            }

            // Gap uses the same 0/1/2/4 scale as cleanup. For example, Gap "Small" gives MAXGAP 1
            // whatever SpecifiedValue holds.
            int gapSpecifiedValue = int.Parse(lineGap.Element("SpecifiedValue").Value);
            string gapValue = lineGap.Element("Gap").Value;
            switch (gapValue)
            {
                case "None":
                    gapSpecifiedValue = 0;
                    break;
                case "Small":
                    gapSpecifiedValue = 1;
                    break;
                case "Medium":
                    gapSpecifiedValue = 2;
                    break;
                case "Large":
                    gapSpecifiedValue = 4;
                    break;
            }

            // Thickness presets Thin/Medium/Thick map to 10/20/40, and other names keep the parsed
            // value.
            int thicknessSpecifiedValue = int.Parse(lineThickness.Element("SpecifiedValue").Value);
            string thicknessValue = lineThickness.Element("Thickness").Value;
            switch (thicknessValue)
            {
                case "Thin":
                    thicknessSpecifiedValue = 10;
                    break;
                case "Medium":
                    thicknessSpecifiedValue = 20;
                    break;
                case "Thick":
                    thicknessSpecifiedValue = 40;
                    break;
            }

            // Runtime property names do not match the UI element names: LineSize becomes
            // MINLENGTH, LineThickness becomes MAXTHICKNESS, LineGap becomes MAXGAP, LineCleanup
            // becomes CLEANUP and CharacterReconstruction becomes RECONSTRUCTION.
            AddProperty(runtimeProcessPropertyBag, "ORIENTATION", orientation, "String");
            // Invariant-culture formatting keeps these integers free of culture-specific digits or
            // separators.
            AddProperty(runtimeProcessPropertyBag, "MINLENGTH", specifiedValue.ToString(CultureInfo.InvariantCulture), "Integer");
            AddProperty(runtimeProcessPropertyBag, "MAXTHICKNESS", thicknessSpecifiedValue.ToString(CultureInfo.InvariantCulture), "Integer");
            AddProperty(runtimeProcessPropertyBag, "MAXGAP", gapSpecifiedValue.ToString(CultureInfo.InvariantCulture), "Integer");
            AddProperty(runtimeProcessPropertyBag, "CLEANUP", cleanupSpecifiedValue.ToString(CultureInfo.InvariantCulture), "Integer");
            AddProperty(runtimeProcessPropertyBag, "RECONSTRUCTION", characterSpecifiedValue.ToString(CultureInfo.InvariantCulture), "Integer");

            #endregion Process Configuration

            // convert to process group containing a single process if necessary (if we had to fall back to XTP 2.1)
            return ConvertToGroupIfNecessary(runtimeProcess, uiXMLElement);
        }
    }
}
