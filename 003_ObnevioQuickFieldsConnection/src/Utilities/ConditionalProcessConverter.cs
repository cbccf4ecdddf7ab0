using System;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    using System;
    using System.Xml.Linq;

    /// <summary>
    /// Convert document processing from ui conditional to Runtime xml
    /// </summary>
    class ConditionalProcessConverter : ProcessConverterBase
    {
        /// <summary>
        /// Convert document processing from ui conditional xml to Runtime xml
        /// </summary>
        /// <param name="uiXMLElement">UI xml element</param>
        /// <returns>Runtime xml element</returns>
        public override XElement Convert(XElement uiXMLElement)
        {
            // The result is a ConditionalProcessGroup with the condition process first and an
            // optional nested ProcessGroup after it, rather than the usual group wrapper.
            XElement processGroupElement = new XElement("ConditionalProcessGroup");

            // The UI XML is actually exactly how we want to represent this command, but now that we are supporting the new XTP format
            // Swap in the element for the condition to use the Condition guids, and then wrap it in a process group for the legacy middleware
            XElement runtimeProcess = CreateBaseRuntimeElement(uiXMLElement, -1);

            // The RTE also doesn't need to track the page range
            runtimeProcess.Element("PageRange").Remove();

            // The condition is added first and then renamed to Property, so the descendant scan
            // below reaches only nested Condition elements.
            runtimeProcess.Add(uiXMLElement.Element("Condition"));
            runtimeProcess.Element("Condition").Add(new XAttribute("Name", "IdentificationCondition"));
            runtimeProcess.Element("Condition").Name = "Property";

            // The Type rewrite targets nested Condition elements; one lacking a Type attribute
            // throws a NullReferenceException.
            foreach (XElement conditionElement in runtimeProcess.Descendants("Condition"))
            {
                conditionElement.Attribute("Type").Value = conditionElement.Attribute("Type").Value.Replace("ProcessTokenCondition", "TokenCondition");
                conditionElement.Attribute("Type").Value = conditionElement.Attribute("Type").Value.Replace("IdentificationCondition", "TokenCondition");
            }

            // Version attributes are stripped from the condition process before it is grouped.
            processGroupElement.Add(ProcessConverter.StripLFBatchProcessorVersions(runtimeProcess));

            // LocalProcesses element of ConditionalProcess contains Process elements
            int localProcesses = 0;
            XElement uiLocalProcesses = uiXMLElement.Element(@"LocalProcesses");
            // Without LocalProcesses no inner ProcessGroup is added and Count is 0.
            if (uiLocalProcesses != null)
            {
                XElement runtimeLocalProcesses = new XElement(@"ProcessGroup");
                processGroupElement.Add(runtimeLocalProcesses);

                foreach (XElement uiProcess in uiLocalProcesses.Elements(@"Process"))
                {
                    // A missing Temporary attribute means not temporary; the match ignores case.
                    bool isTemporary = false;
                    XAttribute temporaryAttribute = uiProcess.Attribute(@"Temporary");
                    if (temporaryAttribute != null)
                    {
                        isTemporary = temporaryAttribute.Value.Equals(@"true", StringComparison.InvariantCultureIgnoreCase);
                    }

                    // Each child is converted recursively through the general converter, so
                    // conditionals can nest.
                    XElement runtimeLocalProcess = ProcessConverter.ConvertUIProcessElement(uiProcess, isTemporary);
                    runtimeLocalProcesses.Add(runtimeLocalProcess);

                    localProcesses++;
                }
            }

            // Count is set after the loop and equals the number of Process children converted.
            processGroupElement.Add(new XAttribute(@"Count", localProcesses));

            return processGroupElement;
        }
    }
}
