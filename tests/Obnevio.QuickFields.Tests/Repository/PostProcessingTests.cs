/*
 * Tests of post-processing: action groups are read from XML and run against a stored document, and
 * the post-store helpers for template, tags and delete are called directly. ReadGroups builds
 * PostProcessingGroup objects from a shared XML template whose move path takes the repository
 * name. Running the groups needs only the entry ID, a connection string and a TokenResolver, and
 * the test then checks the results through TestRepository.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Obnevio.QuickFields.BriviZo.Services;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.RepositoryAccess;
using Obnevio.RepositoryAccess;
using Xunit;

namespace Obnevio.QuickFields.Tests.Repository
{
    public class PostProcessingTests
    {
        /// <summary>
        /// {0} is filled with the repository name by string.Format. The first group targets
        /// Document and EDoc with four actions, one of unknown type. The second targets shortcuts
        /// only and holds a delete.
        /// </summary>
        private const string Groups =
            "<PostProcessingGroupCollection>" +
            "<PostProcessingGroup><EntryType>Document,EDoc</EntryType><PostProcessingActions>" +
            "<PostProcess Type=\"AssignTagsAction\"><Properties><TagCollection><Tag Set=\"True\" Description=\"Vendor %(Field.Vendor)\">Approved</Tag><Tag Set=\"False\" Description=\"\">Confidential</Tag></TagCollection></Properties></PostProcess>" +
            "<PostProcess Type=\"AssignFieldsAction\"><Properties><FieldCollection>" +
            "<Field FName=\"Notes\" FType=\"String\" MultiValued=\"False\"><FieldDataCollection><FVal>checked</FVal></FieldDataCollection></Field>" +
            "<Field FName=\"Line Item\" FType=\"String\" MultiValued=\"True\"><FieldDataCollection><FVal>A</FVal><FVal>B</FVal></FieldDataCollection></Field>" +
            "</FieldCollection></Properties></PostProcess>" +
            "<PostProcess Type=\"UnknownAction\"><Properties /></PostProcess>" +
            "<PostProcess Type=\"MoveAction\"><Properties><Path>{0}\\Done\\%(Batch)</Path></Properties></PostProcess>" +
            "</PostProcessingActions></PostProcessingGroup>" +
            "<PostProcessingGroup><EntryType>DocumentShortcut</EntryType><PostProcessingActions><PostProcess Type=\"DeleteAction\"><Properties /></PostProcess></PostProcessingActions></PostProcessingGroup>" +
            "</PostProcessingGroupCollection>";

        // Action groups read from the post-processing XML run on a stored document by reflection: tags
        // (with field tokens), fields, then a move into a folder named with tokens; the shortcut-only group with
        // its delete does not run for a document.
        [Fact]
        public void ActionGroupsRunOnTheStoredDocument()
        {
            var repo = new TestRepository();
            repo.Storage.Store(repo.Capture("Doc", @"\In", "Invoice", new Dictionary<string, object> { { "Invoice Number", "1" }, { "Vendor", "Globex" } }, null, "t"));
            int id = repo.Entry(@"\In\Doc").Id;
            var service = new LFCEPostProcessingService();
            List<PostProcessingGroup> groups = ReadGroups(string.Format(Groups, repo.Name), service);
            // Four actions are in the XML, but only three are kept; the unknown type is not read
            // into the group.
            Assert.Equal(3, groups[0].Actions.Count);

            var tokens = new TokenResolver();
            // With Batch = B7, the move path "{0}\Done\%(Batch)" resolves to repository\Done\B7.
            tokens.AddToken("Batch", "B7");
            // The group type selects which groups run, so the shortcut group's delete is skipped
            // and the document survives.
            service.RunGroupActions(groups, PostProcessingGroup.Document, id, id, Util.ConvertStringToSecureString(repo.ConnectionString()), tokens);

            Assert.Null(repo.Entry(@"\In\Doc"));
            // The moved entry keeps its ID; the intermediate folders are created by the move.
            Assert.Equal(id, repo.Entry(@"\Done\B7\Doc").Id);
            Assert.Equal("checked", repo.Value(@"\Done\B7\Doc", "Notes"));
            // A multi-valued field reads back as an object array holding both values.
            Assert.Equal(new object[] { "A", "B" }, (object[])repo.Value(@"\Done\B7\Doc", "Line Item"));
            int approved = repo.Store.FindTag("Approved").Id;
            // Only Approved is set, because Confidential has Set="False". Its value "Vendor
            // %(Field.Vendor)" resolves with Vendor = Globex.
            Assert.Equal("Vendor Globex", Assert.Single(repo.Entry(@"\Done\B7\Doc").Tags).Value);
            Assert.True(repo.Entry(@"\Done\B7\Doc").Tags.ContainsKey(approved));
        }

        // The post-store helpers assign a template (clearing or keeping the old template's values), remove
        // tags, and delete the entry.
        [Fact]
        public void HelpersAssignTemplateRemoveTagsAndDelete()
        {
            var repo = new TestRepository();
            Models.Document captured = repo.Capture("Doc", @"\In", "Invoice", new Dictionary<string, object> { { "Invoice Number", "1" }, { "Vendor", "Acme" } }, null, "t");
            // A token named for the Confidential tag is added before storing; the tag step below
            // expects the entry to end with no tags.
            captured.AddToken("_Tag.Confidential_", string.Empty, true);
            repo.Storage.Store(captured);
            int id = repo.Entry(@"\In\Doc").Id;
            using (var conn = repo.Connect())
            {
                // Invoice Number is on both templates and keeps "1", while Vendor, which Receipt
                // lacks, is gone.
                AssignTemplateActionHelper.AssignTemplateHelper(id, conn, "Receipt", true);
                Assert.Equal("Receipt", repo.Entry(@"\In\Doc").TemplateName);
                Assert.Equal("1", repo.Value(@"\In\Doc", "Invoice Number"));
                Assert.False(repo.Entry(@"\In\Doc").Fields.ContainsKey("Vendor"));

                // Each tuple is (tag name, description, set). Confidential with false is removed,
                // and the unknown tag "Missing" neither throws nor adds a tag.
                AssignTagsActionHelper.AssignTagsHelper(id, conn, new List<System.Tuple<string, string, bool>> { System.Tuple.Create("Confidential", "", false), System.Tuple.Create("Missing", "", true) }, new TokenResolver());
                Assert.Empty(repo.Entry(@"\In\Doc").Tags);

                DeleteActionHelper.DeleteHelper(id, conn);
                Assert.Null(repo.Entry(@"\In\Doc"));
            }
        }

        /// <summary>
        /// Reads each group in turn: after the collection element, Read moves onto the first child.
        /// The loop relies on each ReadXml leaving the reader on the element after its group; if it
        /// did not, the loop would never end. IgnoreWhitespace keeps whitespace nodes from breaking
        /// the name check.
        /// </summary>
        private static List<PostProcessingGroup> ReadGroups(string xml, LFCEPostProcessingService service)
        {
            var groups = new List<PostProcessingGroup>();
            using (XmlReader reader = XmlReader.Create(new StringReader(xml), new XmlReaderSettings { IgnoreWhitespace = true }))
            {
                reader.ReadToFollowing("PostProcessingGroupCollection");
                reader.Read();
                while (reader.Name == "PostProcessingGroup")
                {
                    var group = new PostProcessingGroup(service);
                    group.ReadXml(reader);
                    groups.Add(group);
                }
            }
            return groups;
        }
    }
}
