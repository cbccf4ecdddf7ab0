using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    /// <summary>
    /// Convert document processing assign token value from ui to Runtime xml
    /// </summary>
    class AssignTokenValueProcessConverter : ProcessConverterBase
    {
        /// <summary>
        /// Convert document processing assign token value from ui xml to Runtime xml
        /// </summary>
        /// <param name="uiXMLElement">UI xml element</param>
        /// <returns>Runtime xml element</returns>
        public override XElement Convert(XElement uiXMLElement)
        {
            // This converter passes -1 to CreateBaseRuntimeElement.
            XElement runtimeProcess = CreateBaseRuntimeElement(uiXMLElement, -1);
            // A missing AssignedTokens gives null, and XElement.Add ignores null, so the process
            // is then written with no tokens.
            XElement tokenValues = uiXMLElement.Element("AssignedTokens");

            #region Process Configuration

            // The existing element is attached as-is; because it already has a parent, LINQ to XML
            // adds a copy and leaves the UI document unchanged.
            runtimeProcess.Add(tokenValues);

            #endregion Process Configuration

            // convert to process group containing a single process if necessary (if we had to fall back to XTP 2.1)
            return ConvertToGroupIfNecessary(runtimeProcess, uiXMLElement);
        }
    }
}
