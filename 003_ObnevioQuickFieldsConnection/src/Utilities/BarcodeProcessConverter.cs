using System;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    /// <summary>
    /// Convert document processing barcode from ui to Runtime xml
    /// </summary>
    class BarcodeProcessConverter : ProcessConverterBase
    {
        /// <summary>
        /// The detection result is cached in a static for the process lifetime, so a file added
        /// later is not seen until restart.
        /// </summary>
        private static bool? HasPixelBarcode = null;

        /// <summary>
        /// Convert document processing barcode from ui xml to Runtime xml
        /// </summary>
        /// <param name="uiXMLElement">UI xml element</param>
        /// <returns>Runtime xml element</returns>
        public override XElement Convert(XElement uiXMLElement)
        {
            // The nullable flag separates an unchecked state from a cached false, so the file
            // check runs once.
            if (!HasPixelBarcode.HasValue)
            {
                HasPixelBarcode = CheckForBarcode91();
            }

            XElement runtimeProcess = CreateBaseRuntimeElement(uiXMLElement, 5);

            #region Process Configuration

            XElement runtimeProcessPropertyBag = runtimeProcess.Element("PropertyBag");

            // set ProgID this on RTE:
            runtimeProcess.Attribute(@"ProgID").Value = HasPixelBarcode.Value ? @"PixBarcode10.BPProcessEx.1" : @"QFBarcode10.BPProcessEx.1";

            // pass the barcode settings from the UI to the runtime
            AddProperty(runtimeProcessPropertyBag, "BarcodeType", uiXMLElement.Element("BarcodeType").Value, "Integer");
            // These values are forwarded as text, so the UI must already store the forms the
            // runtime expects.
            AddProperty(runtimeProcessPropertyBag, "UseCheckSum", uiXMLElement.Element("UseChecksum").Value, "Bool");
            AddProperty(runtimeProcessPropertyBag, "Decode", uiXMLElement.Element("ConvertToAscii").Value, "Bool");
            AddProperty(runtimeProcessPropertyBag, "Direction", uiXMLElement.Element("BarcodeDirection").Value, "Integer");

            // 4 is the fallback both for unknown names and for a failed parse of a specified
            // length.
            int mappedValue = 4;
            switch (uiXMLElement.Element("MinimumLength").Element("MinimumLength").Value)
            {
                case "Small":
                    mappedValue = 2;
                    break;

                case "Medium":
                    mappedValue = 4;
                    break;

                case "Large":
                    mappedValue = 8;
                    break;

                case "Specified":
                    try
                    {
                        // Any parse failure, including a missing element, is swallowed and keeps
                        // the value of 4.
                        mappedValue = int.Parse(uiXMLElement.Element("MinimumLength").Element("SpecifiedValue").Value, CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                    }

                    break;
            }

            AddProperty(runtimeProcessPropertyBag, "MinLength", mappedValue.ToString(CultureInfo.InvariantCulture), "Integer");

            // add Zones
            AddZones(runtimeProcess, uiXMLElement);

            #endregion Process Configuration

            // convert to process group containing a single process if necessary (if we had to fall back to XTP 2.1)
            return ConvertToGroupIfNecessary(runtimeProcess, uiXMLElement);
        }

        /// <summary>
        /// Uses the Pixtran folder and current Barcode Library |1820102.CHN check to see if Pixel supported
        /// </summary>
        /// <returns>If PixTran/Barcode version is found</returns>
        private bool CheckForBarcode91()
        {
            // Any failure to resolve the folder or check the file is treated as not found.
            bool bRet = false;

            try
            {
                string pixTranPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Pixtran");
                bRet = System.IO.File.Exists(Path.Combine(pixTranPath, "1820102.CHN"));
            }
            catch
            {
            }

            return bRet;
        }
    }
}
