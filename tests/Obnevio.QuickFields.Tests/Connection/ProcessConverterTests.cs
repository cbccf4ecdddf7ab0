/*
 * Converts a UI process list into runtime XML with ProcessConverter.ConvertFromUIXmlToRuntimeXml.
 * The tests check which processes are grouped together, their ProgIDs, and where UI settings land
 * in the property bags. The ProcessingCharacteristics object passed in is filled as a side effect
 * and checked afterwards.
 */
namespace Obnevio.QuickFields.Tests.Connection
{
    using System.Linq;
    using System.Xml.Linq;
    using Obnevio.QuickFields.Connection;
    using Obnevio.QuickFields.Connection.Utilities;
    using Xunit;

    /// <summary>
    /// UI process list to runtime process XML (ProcessConverter and the *ProcessConverter classes).
    /// </summary>
    public class ProcessConverterTests
    {
        /// <summary>
        /// Four processes: two plain ones, one disabled, and one carrying a local sub-process.
        /// </summary>
        private static readonly XElement UiProcesses = XElement.Parse(@"
<Processes Enabled='True'>
  <Process Name='Straighten' Type='Deskew'><SkewDetection><DetectionType>Text</DetectionType></SkewDetection></Process>
  <Process Name='Off' Type='Invert' Enabled='false'><RegionType>EntirePage</RegionType></Process>
  <Process Name='Drop blanks' Type='Page Removal'><PageRange>1-3</PageRange>
    <PageRemovalCriteria><Criteria>Size</Criteria><SizeCriteria>500</SizeCriteria></PageRemovalCriteria></Process>
  <Process Name='Flip' Type='Invert'><RegionType>EntirePage</RegionType>
    <LocalProcesses><Process Name='Sub' Type='Deskew'><SkewDetection><DetectionType>Lines</DetectionType></SkewDetection></Process></LocalProcesses></Process>
</Processes>");

        [Fact]
        public void ConvertsEnabledProcessesIntoGroupsWithProgIds()
        {
            var characteristics = new ProcessingCharacteristics();

            var runtime = ProcessConverter.ConvertFromUIXmlToRuntimeXml(UiProcesses, "PreProcesses", characteristics, null);

            var groups = runtime.Elements("ProcessGroup").ToList();
            // "Off" is disabled and dropped. Straighten and Drop blanks share the first group, and
            // Flip with its sub-step forms the second.
            Assert.Equal(2, groups.Count);
            Assert.Equal(new[] { "BPDeskew10.BPProcessEx.1", "BPPageRemoval10.BPProcessEx.1" }, groups[0].Elements("Process").Select(p => (string)p.Attribute("ProgID")));
            var deskew = groups[0].Elements("Process").First();
            // The UI DetectionType value becomes the Data of the first property in the bag.
            Assert.Equal("Text", deskew.Element("PropertyBag").Element("Property").Element("Data").Value);
            var removal = groups[0].Elements("Process").Last();
            // The PageRange element's text moves into a Range attribute.
            Assert.Equal("1-3", (string)removal.Element("PageRange").Attribute("Range"));
            Assert.Equal("500", removal.Element("PropertyBag").Element("Property").Element("Data").Value);
            // A process with local sub-steps becomes its own group, sub-steps first and marked temporary.
            Assert.Equal(new[] { "Sub", "Flip" }, groups[1].Elements("Process").Select(p => (string)p.Attribute("Name")));
            // The attribute is the lower-case string "true".
            Assert.Equal("true", (string)groups[1].Elements("Process").First().Attribute("Temporary"));
            // Set by the Page Removal process in the list.
            Assert.True(characteristics.HasPageRemoval);
            Assert.False(characteristics.CanBeParallelized);
            // No process in this list is reported as unlicensed.
            Assert.Empty(characteristics.UnlicensedProcesses);
        }

        [Fact]
        public void IdentificationSectionGetsOneConditionGuardingItsEnhancements()
        {
            // The same condition is attached to both UI processes; its inner type is
            // ProcessTokenCondition.
            const string condition = "<Condition><Negated>false</Negated><IsConjunction>true</IsConjunction>" +
                "<Condition Type='Obnevio.BatchProcessor.ComponentModel.Conditions.ProcessTokenCondition, Obnevio.BatchProcessor, Version=8.1.0.0, Culture=neutral, PublicKeyToken=35de22b2ae3b724a'><Token>t</Token></Condition></Condition>";
            var ui = XElement.Parse("<Processes Enabled='True'>" +
                "<Process Name='Straighten' Type='Deskew'><SkewDetection><DetectionType>Text</DetectionType></SkewDetection>" + condition + "</Process>" +
                "<Process Name='Find' Type='Token Identification'>" + condition + "</Process></Processes>");

            var group = ProcessConverter.ConvertFromUIXmlToRuntimeXml(ui, "Identifications", new ProcessingCharacteristics(), null).Element("ProcessGroup");

            var processes = group.Elements("Process").ToList();
            // The two UI processes come first, and one token-identifier process is added last.
            Assert.Equal(3, processes.Count);
            // Straighten, the enhancement, is marked Temporary.
            Assert.Equal("true", (string)processes[0].Attribute("Temporary"));
            var guard = processes[2];
            Assert.Equal("TokenIdentifier10.BPProcessEx.1", (string)guard.Attribute("ProgID"));
            // The added process holds one Condition per guarded process, named after it.
            var guarded = guard.Element("Property").Elements("Condition").ToList();
            Assert.Equal(new[] { "Straighten", "Find" }, guarded.Select(c => c.Element("Name").Value));
            // The inner condition type is rewritten to TokenCondition with the short assembly
            // name.
            Assert.Equal("Obnevio.BatchProcessor.ComponentModel.Conditions.TokenCondition, Obnevio.BatchProcessor", (string)guarded[0].Element("Condition").Attribute("Type"));
        }

        [Fact]
        public void LicensedProcessesWithoutALicenceAreReportedAndDisabledEnhancementSectionsAreEmpty()
        {
            var characteristics = new ProcessingCharacteristics();
            var ui = XElement.Parse("<Processes Enabled='True'><Process Name='n' Type='Bates Numbering'>" +
                "<NumberingFormat><Format>QF-#</Format><Count>4</Count></NumberingFormat><Numbering>1</Numbering><Increment>1</Increment></Process></Processes>");

            var runtime = ProcessConverter.ConvertFromUIXmlToRuntimeXml(ui, "PreProcesses", characteristics, null);

            // The process is still converted and given its ProgID.
            Assert.Equal("QFBates10.BPProcessEx.1", (string)runtime.Element("ProcessGroup").Element("Process").Attribute("ProgID"));
            // It is also reported as unlicensed.
            Assert.Contains("Bates Numbering", characteristics.UnlicensedProcesses);
            Assert.True(characteristics.HasBatesNumbering);

            var disabled = XElement.Parse("<Processes Enabled='False'><Process Name='n' Type='Deskew'/></Processes>");
            // Enabled='False' on the list yields an empty result even though a process is inside.
            Assert.False(ProcessConverter.ConvertFromUIXmlToRuntimeXml(disabled, "Identifications", new ProcessingCharacteristics(), null).HasElements);
        }
    }
}
