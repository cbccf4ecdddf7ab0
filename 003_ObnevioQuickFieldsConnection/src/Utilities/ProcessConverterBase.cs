using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    internal abstract class ProcessConverterBase
    {
        public abstract XElement Convert(XElement uiXMLElement);


        /// <summary>
        /// Name and Enabled are copied as they stand, and are left out when absent. A missing Type
        /// attribute throws before the try block is reached.
        /// </summary>
        public XElement CreateBaseRuntimeElement(XElement uiXMLElement, int propertyBagSize = -1)
        {
            XElement result = new XElement("Process");
            //copy the name
            result.Add(uiXMLElement.Attribute("Name"));

            //figure out the progid from the Type attribute
            string type = uiXMLElement.Attribute("Type").Value;
            string progId = String.Empty;
            // An unknown or unmapped Type must not stop the conversion; any exception leaves
            // ProgID as an empty string.
            try
            {
                progId = ProcessConverter.GetProgID(type);
            }
            catch
            {
                //progId is ''
            }
            result.Add(new XAttribute("ProgID", progId));

            //copy the enabled
            result.Add(uiXMLElement.Attribute("Enabled"));

            //create page range if it exists
            XElement pageRange = uiXMLElement.Element("PageRange");
            XElement converterPageRange = new XElement("PageRange");
            // PageRange is always emitted so the runtime element has a fixed shape; a missing UI
            // range becomes an empty Range attribute.
            converterPageRange.Add(new XAttribute("Range", pageRange == null ? String.Empty : pageRange.Value));
            result.Add(converterPageRange);

            //add a default property bag indicating no running time changes
            if (propertyBagSize > -1)
            {
                XElement propertyBag = new XElement("PropertyBag");
                propertyBag.Add(new XAttribute("Version", "710"));
                propertyBag.Add(new XAttribute("Size", propertyBagSize));
                result.Add(propertyBag);
            }

            return result;
        }

        /// <summary>
        /// Add a property element to a run-time conversion element.
        /// </summary>
        /// <param name="runtimeElement">the run-time element to add the property to.</param>
        /// <param name="name">the name of the property to add.</param>
        /// <param name="propertyValue">the value of the property as a string.</param>
        /// <param name="propertyType">the type of the property as a .NET type.</param>
        public void AddProperty(XElement runtimeElement, string name, string propertyValue, string propertyType)
        {
            //sample: <Property Name="ExcludeText" Type="System.Boolean">True</Property>

            XElement result = new XElement("Property");
            result.Add(new XAttribute("Name", name));
            result.Add(new XAttribute("Type", propertyType));
            // The value is written as Data child text, not as an attribute, matching the sample
            // above.
            result.Add(new XElement("Data", propertyValue));

            runtimeElement.Add(result);
        }

        public void AddZones(XElement runtimeElement, XElement uiXMLElement)
        {
            XElement zoneManager = new XElement("ZoneManager");
            XElement uiZones = uiXMLElement.Element("Zones");
            // Zones must exist in the UI element, or Elements is called on null and throws; an
            // empty Zones yields an empty ZoneManager.
            IEnumerable<XElement> zones = uiZones.Elements("Zone");
            foreach (XElement zoneInstance in zones)
            {
                XElement zone = new XElement("Zone");
                // Each zone attribute is required; a missing one throws when Value is read.
                zone.Add(new XAttribute("Name", zoneInstance.Attribute("Name").Value));
                zone.Add(new XAttribute("Left", zoneInstance.Attribute("Left").Value));
                zone.Add(new XAttribute("Top", zoneInstance.Attribute("Top").Value));
                zone.Add(new XAttribute("Width", zoneInstance.Attribute("Width").Value));
                zone.Add(new XAttribute("Height", zoneInstance.Attribute("Height").Value));
                zone.Add(new XAttribute("Units", zoneInstance.Attribute("Units").Value));
                zoneManager.Add(zone);
            }
            runtimeElement.Add(zoneManager);
        }
        /// <summary>
        /// Returns a ProcessGroup wrapping the step when LocalProcesses exists, even if it holds no
        /// enabled sub-steps, otherwise the runtime element itself.
        /// </summary>
        public XElement ConvertToGroupIfNecessary(XElement runtimeElement, XElement uiXMLElement)
        {
            XElement localProcesses = uiXMLElement.Element("LocalProcesses");
            if (localProcesses != null)
            {
                XElement groupElement = new XElement("ProcessGroup");
                foreach (XElement subProcess in localProcesses.Elements("Process"))
                {
                    XAttribute subProcessIgnored = subProcess.Attribute("Enabled");
                    // A sub-step is skipped only when Enabled is present and equals "false" in any
                    // casing; a missing attribute or any other value keeps it.
                    if (subProcessIgnored == null || 
                        !subProcessIgnored.Value.Equals(
                            "false", StringComparison.InvariantCultureIgnoreCase))
                    {
                        groupElement.Add(ProcessConverter.ConvertUIProcessElement(subProcess, true));
                    }
                }
                // The parent step is added after its enabled sub-steps, so within the group the
                // local sub-steps always come first.
                groupElement.Add(runtimeElement);

                return groupElement;
            }
            else
            {
                return runtimeElement;
            }
        }
        /// <summary>
        /// Fixes source information for certain processes; i.e. replacing the runtime version (9.0.0.0) in assembly qualified class names with 10.1.0.0.
        /// Note that this is only necessary for processes like scripting where developers can upload custom scripts; the ui xml source attribute for other processes is converted to it's locaized string equivalent
        /// e.g. LongOerationProgress, TakeRepresentativeImages,AutoClassify.
        /// </summary>
        /// <param name="sourceInformation"></param>
        /// <exception cref="System.Xml.XmlException">Thrown if inner XML is not valid.</exception>
        /// <returns>XElement</returns>
        protected XElement FixSourceInformation(XElement sourceInformation)
        {
            return XElement.Parse(sourceInformation.ToString().Replace("9.0.0.0", "10.1.0.0"));
        }
    }
}
