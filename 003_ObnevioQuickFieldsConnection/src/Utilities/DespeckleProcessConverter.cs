using System.Globalization;
using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    /// <summary>
    /// Convert document processing despeckle from ui to Runtime xml
    /// </summary>
    class DespeckleProcessConverter : ProcessConverterBase
    {
        /// <summary>
        /// Convert document processing despeckle from ui xml to Runtime xml
        /// </summary>
        /// <param name="uiXMLElement">UI xml element</param>
        /// <returns>Runtime xml element</returns>
        public override XElement Convert(XElement uiXMLElement)
        {
            // This converter passes 2 to CreateBaseRuntimeElement.
            XElement runtimeProcess = CreateBaseRuntimeElement(uiXMLElement, 2);

            #region Process Configuration

            // PropertyBag element
            XElement runtimeProcessPropertyBag = runtimeProcess.Element("PropertyBag");

            // bool.Parse accepts only True or False in any case, and throws on other text or an
            // empty value.
            bool characterPreservation = bool.Parse(uiXMLElement.Element("CharacterPreservation").Value);

            // SpecifiedValue is parsed before the size is checked, so it must be a valid integer
            // even when a preset replaces it.
            int specifiedValue = int.Parse(uiXMLElement.Element("SpeckleSize").Element("SpecifiedValue").Value);
            string sizeValue = uiXMLElement.Element("SpeckleSize").Element("Size").Value;
            // Any size name other than Small, Medium or Large keeps the parsed custom value.
            switch (sizeValue)
            {
                case "Small":
                    specifiedValue = 2;
                    break;
                case "Medium":
                    specifiedValue = 4;
                    break;
                case "Large":
                    specifiedValue = 8;
                    break;
            }

            // Small, Medium and Large give 2, 4 and 8, each double the last.
            AddProperty(runtimeProcessPropertyBag, "SIZE", specifiedValue.ToString(CultureInfo.InvariantCulture), "Integer");
            AddProperty(runtimeProcessPropertyBag, "CHARPRESERVE", characterPreservation ? "True" : "False", "Bool");

            #endregion Process Configuration

            // convert to process group containing a single process if necessary (if we had to fall back to XTP 2.1)
            return ConvertToGroupIfNecessary(runtimeProcess, uiXMLElement);
        }
    }
}
