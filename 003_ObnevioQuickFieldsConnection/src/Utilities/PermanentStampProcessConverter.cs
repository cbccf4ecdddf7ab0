/*
 * Converts a permanent stamp process. A new StampType is built from five selected children of the
 * UI StampType. Alignment, ShadeRegion and KeepBitDepth are then copied and zones are added.
 */
using System;
using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    internal class PermanentStampProcessConverter : ProcessConverterBase
    {
        public override XElement Convert(XElement uiXMLElement)
        {
            XElement runtimeXMLElement = CreateBaseRuntimeElement(uiXMLElement, -1);

            XElement stampType = uiXMLElement.Element("StampType");
            // Only Type, Text, Font, FontColor and ImageLocation are carried over, and other
            // StampType children are dropped. A missing child is skipped, because Add ignores
            // null.
            XElement newStampType = new XElement("StampType");
            newStampType.Add(stampType.Element("Type"));
            newStampType.Add(stampType.Element("Text"));
            newStampType.Add(stampType.Element("Font"));
            newStampType.Add(stampType.Element("FontColor"));
            newStampType.Add(stampType.Element("ImageLocation"));

            runtimeXMLElement.Add(newStampType);
                                    
            // These three are copied as whole elements and keep their UI names and contents.
            runtimeXMLElement.Add(uiXMLElement.Element("Alignment"));
            runtimeXMLElement.Add(uiXMLElement.Element("ShadeRegion"));
            runtimeXMLElement.Add(uiXMLElement.Element("KeepBitDepth"));
            AddZones(runtimeXMLElement, uiXMLElement);

            return ConvertToGroupIfNecessary(runtimeXMLElement, uiXMLElement);
        }
    }
}
