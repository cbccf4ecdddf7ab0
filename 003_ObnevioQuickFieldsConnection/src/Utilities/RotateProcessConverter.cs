using System;
using System.Globalization;
using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    /// <summary>
    /// Convert document processing rotate from ui to Runtime xml
    /// </summary>
    class RotateProcessConverter : ProcessConverterBase
    {
        /// <summary>
        /// Convert document processing rotate from ui xml to Runtime xml
        /// </summary>
        /// <param name="uiXMLElement">UI xml element</param>
        /// <returns>Runtime xml element</returns>
        public override XElement Convert(XElement uiXMLElement)
        {
            // The rotation is read first because the base element's version argument depends on
            // it.
            string rotateValue = uiXMLElement.Element("Rotation").Value;

            int rotateDegrees = 0;

            // Any value other than the three clockwise names, including a zero rotation, leaves 0
            // degrees.
            switch (rotateValue)
            {
                case "Clockwise90":
                    rotateDegrees = 90;
                    break;

                case "Clockwise180":
                    rotateDegrees = 180;
                    break;

                case "Clockwise270":
                    rotateDegrees = 270;
                    break;
            }

            // A 0-degree rotation passes 0 to CreateBaseRuntimeElement, and a real rotation passes
            // 1.
            XElement runtimeProcess = CreateBaseRuntimeElement(uiXMLElement, rotateDegrees == 0 ? 0 : 1);

            XElement runtimeProcessPropertyBag = runtimeProcess.Element("PropertyBag");

            if (rotateDegrees == 0)
            {
                // special situation, this is RotateProcess, and it has no property bag, since there's nothing to configure. We still need a process, though.
                // change this runtime element to use RotateWrapper
                // RotateWrapper is used for the Reset button and for the Resolution step
                runtimeProcess.Attribute(@"ProgID").Value = @"QFRotateWrapper.ProcessServer.1";
            }
            else
            {
                // RotationAngle is only added for 90, 180 or 270.
                AddProperty(runtimeProcessPropertyBag, "RotationAngle", rotateDegrees.ToString(CultureInfo.InvariantCulture), "Integer");
            }

            // Unlike the other converters, this one has no Process Configuration region.
            return ConvertToGroupIfNecessary(runtimeProcess, uiXMLElement);
        }
    }
}
