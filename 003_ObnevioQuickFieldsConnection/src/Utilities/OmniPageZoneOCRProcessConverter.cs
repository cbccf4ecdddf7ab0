/*
 * Converts a zonal OmniPage OCR process. Optimization and Orientation are mapped to numeric codes
 * and written with Language as three PropertyBag entries. A ZoneManager is then built directly
 * instead of calling AddZones. Each UI Zone becomes a Zone element with its geometry attributes
 * and its own PropertyBag, which is filled from the zone's typed property list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    internal class OmniPageZoneOCRProcessConverter : ProcessConverterBase
    {
        public override XElement Convert(XElement uiXMLElement)
        {
            // The count 3 matches the AddProperty calls made on innerBag. Per-zone properties go
            // into separate bags and are not included.
            XElement runtimeXMLElement = CreateBaseRuntimeElement(uiXMLElement, 3);
            XElement innerBag = runtimeXMLElement.Element("PropertyBag");
            
            string optimization, optim = uiXMLElement.Element("Optimization").Value;
            // Uses the same mapping as the full-page converter: Speed 1, Balanced 2, Accuracy 3,
            // and 2 for anything else.
            switch (optim)
            {
                case "Speed":
                    optimization = "1";
                    break;
                case "Balanced":
                    optimization = "2";
                    break;
                case "Accuracy":
                    optimization = "3";
                    break;
                default:
                    optimization = "2";
                    break;
            }

            string orientation, orient = uiXMLElement.Element("Orientation").Value;
            // Zero maps to 0, Ninety to 3, OneEighty to 2 and TwoSeventy to 1. Any other text maps
            // to 0.
            switch (orient)
            {
                case "Zero":
                    orientation = "0";
                    break;
                case "Ninety":
                    orientation = "3";
                    break;
                case "OneEighty":
                    orientation = "2";
                    break;
                case "TwoSeventy":
                    orientation = "1";
                    break;
                default:
                    orientation = "0";
                    break;
            }

            AddProperty(innerBag, "Optimization", optimization, "Integer");
            AddProperty(innerBag, "LANGUAGE", uiXMLElement.Element("Language").Value, "String");
            AddProperty(innerBag, "Orientation", orientation, "Integer");
            
            // Every Zone must have Name, Left, Top, Width, Height and Units attributes and a
            // Properties/Properties path. A missing one throws a NullReferenceException.
            XElement baseZones = new XElement("ZoneManager");
            foreach (XElement zone in uiXMLElement.Element("Zones").Elements("Zone"))
            {
                XElement tempZone = new XElement("Zone");
                tempZone.Add(new XAttribute("Name", zone.Attribute("Name").Value));
                tempZone.Add(new XAttribute("Left", zone.Attribute("Left").Value));
                tempZone.Add(new XAttribute("Top", zone.Attribute("Top").Value));
                tempZone.Add(new XAttribute("Width", zone.Attribute("Width").Value));
                tempZone.Add(new XAttribute("Height", zone.Attribute("Height").Value));
                tempZone.Add(new XAttribute("Units", zone.Attribute("Units").Value));
                
                IEnumerable<XElement> properties = zone.Element("Properties").Element("Properties").Elements("Property");
                XElement baseLayout = new XElement("PropertyBag");
                baseLayout.Add(new XAttribute("Version", "710"));
                // Size is set to the number of Property elements read, which equals the number of
                // AddProperty calls in the loop below.
                baseLayout.Add(new XAttribute("Size", properties.Count()));
                
                foreach (XElement property in properties)
                {
                    string name, value, type;
                    name = property.Element("Name").Value;
                    // The value is read from a child element whose name is the text of Name. For
                    // example, Name "Threshold" reads the Threshold child.
                    value = property.Element(name).Value;
                    // Only the part before the first comma is compared. "System.Boolean, mscorlib"
                    // becomes Bool, and any type other than Int32, String or Boolean is written as
                    // String.
                    string[] types = property.Element("Type").Value.Split(',');
                    switch (types[0])
                    {
                        case "System.Int32":
                            type = "Integer";
                            break;
                        case "System.String":
                            type = "String";
                            break;
                        case "System.Boolean":
                            type = "Bool";
                            break;
                        default:
                            type = "String";
                            break;
                    }

                    AddProperty(baseLayout, name, value, type);
                }

                tempZone.Add(baseLayout);
                baseZones.Add(tempZone);
            }
            
            runtimeXMLElement.Add(baseZones);

            return ConvertToGroupIfNecessary(runtimeXMLElement, uiXMLElement);
        }
    }
}
