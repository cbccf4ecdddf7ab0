/*
 * Drives SessionMetadataManager with the same loop the legacy converter uses. Nodes it judges
 * metadata become Metadata entries keyed by name, nodes marked for removal are dropped, and the
 * rest are kept in order. InsertMetadata then writes the entries back into the legacy layout.
 * Other tests check that malformed input is refused, and that an edited "storage" view from
 * DocumentClassMetadataManager merges back into both JSON entries it was built from.
 */
namespace Obnevio.QuickFields.Tests.Connection
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using Obnevio.QuickFields.Connection;
    using Obnevio.QuickFields.Connection.Models.Application;
    using Xunit;

    /// <summary>
    /// Legacy session and document-class XML to metadata and back (SessionMetadataManager,
    /// DocumentClassMetadataManager), as the legacy converter drives them.
    /// </summary>
    public class MetadataManagerTests
    {
        /// <summary>
        /// Id is neither metadata nor kept, so it disappears from the rebuilt session.
        /// </summary>
        private const string LegacySession = @"<Session>
  <Id>4</Id>
  <StorageMethod><Path>out</Path></StorageMethod>
  <EngineManager Type='Obnevio.BatchProcessor.Processes.Proxies.WIAProxy, Obnevio.BatchProcessor'>
    <Engine Name='scanner' ProgID='WIAScan81.BPEngineEx.1'><PropertyBag Version='710' Size='2'>AB</PropertyBag></Engine>
    <FieldCriteriaCollection><Criteria>f</Criteria></FieldCriteriaCollection>
  </EngineManager>
  <PreProcesses />
  <DocumentClasses />
</Session>";

        [Fact]
        public void LegacySessionSettingsBecomeMetadataAndAreWrittenBackInTheLegacyLayout()
        {
            var entries = new Dictionary<string, Metadata>();
            var session = new XElement("Session");
            foreach (var node in XElement.Parse(LegacySession).Elements())
            {
                // The true argument is passed to every SessionMetadataManager call here.
                if (SessionMetadataManager.IsMetadata(node.Name.LocalName, true))
                {
                    var metadata = SessionMetadataManager.CreateMetadata(node, true);
                    entries[metadata.Name] = metadata;
                }
                else if (!SessionMetadataManager.IsRemove(node.Name.LocalName))
                {
                    session.Add(node);
                }
            }

            // StorageMethod yields "storage method" and EngineManager yields "engine". Id and the
            // two empty section elements produce no entry.
            Assert.Equal(new[] { "storage method", "engine" }, entries.Keys);
            Assert.True(SessionMetadataManager.IsValid(entries));
            // The engine's attributes use the same "@Name" convention as QFServiceSerializer.
            Assert.Contains("\"@Name\":\"WIAScan\"", Newtonsoft.Json.JsonConvert.SerializeObject(entries["engine"].Value["engine"]));

            SessionMetadataManager.InsertMetadata(session, entries, true);

            // The two entries go back ahead of PreProcesses and DocumentClasses, and Id is not
            // restored.
            Assert.Equal(new[] { "StorageMethod", "EngineManager", "PreProcesses", "DocumentClasses" }, session.Elements().Select(e => e.Name.LocalName));
            var manager = session.Element("EngineManager");
            Assert.StartsWith("Obnevio.BatchProcessor.Processes.Proxies.WIAProxy, Obnevio.BatchProcessor.Processes, Version=8.1.0.0", (string)manager.Attribute("Type"));
            Assert.Equal("WIAScan81.BPEngineEx.1", (string)manager.Element("Engine").Attribute("ProgID"));
            // FieldCriteriaCollection survives the round trip after Engine.
            Assert.Equal(new[] { "Engine", "FieldCriteriaCollection" }, manager.Elements().Select(e => e.Name.LocalName));
            Assert.Equal("AB", manager.Element("Engine").Element("PropertyBag").Value);
        }

        [Fact]
        public void SettingsThatOpenTheSessionAreKeptWhenWrittenBackInTheLegacyLayout()
        {
            var session = XElement.Parse("<Session><GeneralSettings><Name>g</Name></GeneralSettings><PreProcesses /><DocumentClasses /></Session>");

            SessionMetadataManager.ReplaceMetadata(session);

            // A session that opens with GeneralSettings keeps its elements and their order.
            Assert.Equal(new[] { "GeneralSettings", "PreProcesses", "DocumentClasses" }, session.Elements().Select(e => e.Name.LocalName));
        }

        [Fact]
        public void AnEngineWithoutAPropertyBagOrAnUnknownNodeIsRefused()
        {
            var noBag = XElement.Parse("<EngineManager Type='x'><Engine Name='e'/></EngineManager>");

            // Assert.Throws needs exactly Exception, not a subclass, so both failures throw the
            // base type.
            Assert.Throws<Exception>(() => SessionMetadataManager.CreateMetadata(noBag, true));
            Assert.Throws<Exception>(() => SessionMetadataManager.CreateMetadata(new XElement("Other"), true));
            // An empty set of entries is not valid.
            Assert.False(SessionMetadataManager.IsValid(new Dictionary<string, Metadata>()));
        }

        [Fact]
        public void EditedStorageViewIsWrittenBackToBothDocumentClassEntries()
        {
            // Each entry's JSON repeats its own key, then holds one typed object whose properties
            // are the settings.
            var entries = new Dictionary<string, string>
            {
                ["connection profile"] = "{\"connection profile\":{\"ConnectionProfile\":{\"Server\":\"s\",\"Repository\":\"r\",\"User\":\"u\"}}}",
                ["qf document properties"] = "{\"qf document properties\":{\"QFDocumentProperties\":{\"DocumentName\":\"n\",\"FolderPath\":\"f\"}}}",
            };

            // The view merges fields from both entries under lower-case spaced keys, such as
            // DocumentName to "document name".
            var storage = DocumentClassMetadataManager.BuildMetadata(9, "storage", entries);
            Assert.Equal("n", storage.Value["document name"]);
            // One field from each source entry is edited, so the change has to reach two JSON
            // strings.
            storage.Value["document name"] = "%(Date)";
            storage.Value["server"] = "s2";
            DocumentClassMetadataManager.AddMetadataChangeToEntries(storage, entries);

            // Rebuilding from the rewritten strings shows both edits, and the untouched "folder
            // path" is kept.
            var rebuilt = DocumentClassMetadataManager.BuildMetadata(9, "storage", entries);
            Assert.Equal("%(Date)", rebuilt.Value["document name"]);
            Assert.Equal("s2", rebuilt.Value["server"]);
            Assert.Equal("f", rebuilt.Value["folder path"]);
        }
    }
}
