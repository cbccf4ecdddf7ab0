using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    /// <summary>
    /// Convert document processing bates numbering from ui to Runtime xml
    /// </summary>
    class BatesNumberingProcessConverter : ProcessConverterBase
    {
        /// <summary>
        /// Convert document processing bates numbering from ui xml to Runtime xml
        /// </summary>
        /// <param name="uiXMLElement">UI xml element</param>
        /// <returns>Runtime xml element</returns>
        public override XElement Convert(XElement uiXMLElement)
        {
            // This converter passes -1 to CreateBaseRuntimeElement.
            XElement runtimeProcess = CreateBaseRuntimeElement(uiXMLElement, -1);
            
            #region Process Configuration

            // add NumberingFormat pattern
            runtimeProcess.Add(uiXMLElement.Element("NumberingFormat").Element("Format"));

            // add NumberingFormat count
            runtimeProcess.Add(uiXMLElement.Element("NumberingFormat").Element("Count"));

            // add Numbering
            runtimeProcess.Add(uiXMLElement.Element("Numbering"));

            // add Increment
            runtimeProcess.Add(uiXMLElement.Element("Increment"));

            #endregion Process Configuration

            // unused elements in the schema, generate empty elements
            runtimeProcess.Add(new XElement("DocumentClassGuid", @"null"));
            // The literal text "null" is written, not an empty element.
            runtimeProcess.Add(new XElement("SessionGuid", @"null"));

            // convert to process group containing a single process if necessary (if we had to fall back to XTP 2.1)
            return ConvertToGroupIfNecessary(runtimeProcess, uiXMLElement);
        }
    }
}
