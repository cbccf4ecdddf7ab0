using System;
using System.Globalization;
using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    /// <summary>
    /// Convert document processing smooth from ui to Runtime xml
    /// </summary>
    class SmoothProcessConverter : ProcessConverterBase
    {
        /// <summary>
        /// Convert document processing smooth from ui xml to Runtime xml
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

            // A disabled step stays at 0 in its runtime property.
            int dilationSpecifiedValue = 0;
            int erosionSpecifiedValue = 0;
            int smoothSpecifiedValue = 0;

            // ProcessOrder is read even when Grow is off, so the element must still exist.
            string processOrder = uiXMLElement.Element("ProcessOrder").Value;

            XElement grow = uiXMLElement.Element("Grow");
            XElement erode = uiXMLElement.Element("Erode");
            XElement sandAndFill = uiXMLElement.Element("SandAndFill");

            // The enable flags are compared without regard to case, so "true" and "TRUE" both
            // count as enabled.
            if (grow.Element("Grow").Value.Equals("True", StringComparison.InvariantCultureIgnoreCase))
            {
                // The order is encoded in the sign of the value: grow 3 processed Before sends 3,
                // and any other order sends -3.
                dilationSpecifiedValue = int.Parse(grow.Element("SpecifiedValue").Value);
                // a negative value means grow is not processed before the other steps
                if (!processOrder.Equals("Before", StringComparison.InvariantCultureIgnoreCase)) 
                    dilationSpecifiedValue = -dilationSpecifiedValue;
            }

            if (erode.Element("Erode").Value.Equals("True", StringComparison.InvariantCultureIgnoreCase))
            {
                erosionSpecifiedValue = int.Parse(erode.Element("SpecifiedValue").Value);
            }

            if (sandAndFill.Element("SandAndFill").Value.Equals("True", StringComparison.InvariantCultureIgnoreCase))
            {
                smoothSpecifiedValue = int.Parse(sandAndFill.Element("SpecifiedValue").Value);
            }
            
            // The property name is spelled DIALATION, and this exact text is what the runtime
            // receives.
            AddProperty(runtimeProcessPropertyBag, "DIALATION", dilationSpecifiedValue.ToString(CultureInfo.InvariantCulture), "Integer");
            AddProperty(runtimeProcessPropertyBag, "EROSION", erosionSpecifiedValue.ToString(CultureInfo.InvariantCulture), "Integer");
            AddProperty(runtimeProcessPropertyBag, "SMOOTH", smoothSpecifiedValue.ToString(CultureInfo.InvariantCulture), "Integer");

            #endregion Process Configuration

            // convert to process group containing a single process if necessary (if we had to fall back to XTP 2.1)
            return ConvertToGroupIfNecessary(runtimeProcess, uiXMLElement);
        }
    }
}
