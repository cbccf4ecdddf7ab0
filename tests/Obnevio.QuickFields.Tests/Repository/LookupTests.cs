/*
 * Tests of repository lookups and of the services that describe repository objects. Each test
 * builds its own TestRepository and either opens a connection or goes through the services with
 * repo.Manager and repo.ConnectionID. Data added to repo.Store is committed before the services
 * read it. One test writes a server.json into the shared store root to switch on single sign-on
 * for a server name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Obnevio.QuickFields.BriviZo.Services;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.RepositoryAccess;
using Obnevio.RepositoryAccess;
using Obnevio.RepositoryAccess.Store;
using Xunit;
using ConfigFieldType = Obnevio.QuickFields.Configuration.FieldType;

namespace Obnevio.QuickFields.Tests.Repository
{
    public class LookupTests
    {
        // Nested folders are created once and found again; field tokens resolve from the entry's values;
        // tags are read with their definitions.
        [Fact]
        public void FoldersTokensAndTagsAreLookedUp()
        {
            var repo = new TestRepository();
            // The stored document carries Invoice Number 42, which the token check below reads
            // back.
            repo.Storage.Store(repo.Capture("Doc", @"\In", "Invoice", new Dictionary<string, object> { { "Invoice Number", "42" } }, null, "t"));
            using (var conn = repo.Connect())
            {
                // Leading and trailing spaces are expected to be trimmed, so this path resolves to
                // the same \A\B\C as the next call.
                int id = LFUtil.CreateFolders(@" \A\B\C ", string.Empty, EntryNameOption.Default, conn);
                // A second call returns the existing folder's ID instead of creating a duplicate.
                Assert.Equal(id, LFUtil.CreateFolders(@"\A\B\C", string.Empty, EntryNameOption.Default, conn));
                Assert.Equal(id, repo.Entry(@"\A\B\C").Id);
                // The root alone names no folder to create, and -1 comes back.
                Assert.Equal(-1, LFUtil.CreateFolders(@"\", string.Empty, EntryNameOption.Default, conn));

                using (DocumentInfo document = Obnevio.RepositoryAccess.Document.GetDocumentInfo(repo.Entry(@"\In\Doc").Id, conn.ISession))
                {
                    // %(Field.Invoice Number) is replaced by the entry's value "42", giving "No.
                    // 42".
                    Assert.Equal("No. 42", new TokenResolver().ResolveTokens("No. %(Field.Invoice Number)", document));
                }

                var tags = TagServiceHelper.TagHelper(conn);
                // Tags come back in the order they were added, each paired with its definition.
                Assert.Equal(new[] { "Approved", "Confidential" }, tags.Select(t => t.Item1));
                // Confidential was created with IsSecure, which shows up as a security tag.
                Assert.True(tags[1].Item2.IsSecurityTag);
            }
        }

        // Servers and repositories come from the store; template, field and tag descriptions are mapped to the
        // application models; a server with a directory-server setting supports single sign-on.
        [Fact]
        public async Task ServerServiceListsAndDescribesRepositoryObjects()
        {
            var repo = new TestRepository();
            var service = new ObnevioServerService(repo.Manager);
            Assert.Contains(TestRepository.Server, await service.GetAllServersAsync());
            Assert.Contains(repo.Name, await service.GetServerRepositories(TestRepository.Server));

            var template = await service.GetTemplateInfo(repo.ConnectionID, "Invoice");
            // Invoice was built with five fields.
            Assert.Equal(5, template.Fields.Count);
            var amount = await service.GetFieldInfo(repo.ConnectionID, "Amount");
            Assert.Equal(FieldType.Number, amount.Type);
            // The stored Currency format maps to the model's FieldFormat.Currency.
            Assert.Equal(FieldFormat.Currency, amount.Format);
            // The same lookup also accepts a field ID in place of a name.
            Assert.Equal("Vendor", (await service.GetFieldInfo(repo.ConnectionID, repo.Store.FindField("Vendor").Id)).Name);
            Assert.Equal("Checked", (await service.GetTagInfo(repo.ConnectionID, "Approved")).Description);

            string address, realm;
            // No server.json exists under this server name, so single sign-on is reported as
            // unsupported.
            Assert.False(service.SupportsLFDS(TestRepository.Server + "-none", false, out address, out realm));
            Directory.CreateDirectory(Path.Combine(RepositoryStore.RootFolder, "sso-server"));
            File.WriteAllText(Path.Combine(RepositoryStore.RootFolder, "sso-server", "server.json"), "{\"DirectoryServer\":\"127.0.0.1/sts\",\"Realm\":\"Corp\"}");
            Assert.True(service.SupportsLFDS("sso-server", true, out address, out realm));
            Assert.Equal("https://127.0.0.1/sts", address);
            Assert.Equal("Corp", realm);
            // Passes as long as parsing the string and signing in throw nothing.
            service.TestConnection(ConnectionStringParts.Parse(repo.ConnectionString()));
        }

        // Template fields, required fields, multi-value groups, field definitions with their client types and
        // formats, list choices and dynamic choices that follow the parent field's value.
        [Fact]
        public async Task FieldsServiceReadsTemplatesDefinitionsAndChoices()
        {
            var repo = new TestRepository();
            // A Blob field added on top of the eight built-in fields brings the total to nine.
            repo.Store.Data.Fields.Add(new FieldRecord { Id = repo.Store.NextId(), Name = "Scan", Type = Obnevio.QuickFields.Connection.FieldType.Blob });
            repo.Store.Commit();
            var service = new FieldsService(repo.Manager);
            Assert.Equal(new[] { "Invoice Number", "Amount", "Vendor", "Line Item", "Line Amount" }, await service.GetTemplateFieldsAsync(repo.ConnectionID, "Invoice"));
            // Only Invoice Number was marked required.
            Assert.Equal(new[] { "Invoice Number" }, await service.GetTemplateRequiredFieldsAsync(repo.ConnectionID, "Invoice"));
            // The result is sorted before comparing, so template order does not matter.
            Assert.Equal(new[] { "Invoice", "Receipt" }, (await service.GetAllTemplatesAsync(repo.ConnectionID)).OrderBy(t => t));
            var groups = await service.GetTemplateFieldGroups(repo.ConnectionID, "Invoice");
            // Fields map to their group number and group name; Line Amount is in group 1, "Lines".
            Assert.Equal(new KeyValuePair<int, string>(1, "Lines"), groups["Line Amount"]);
            // Vendor belongs to no group and reports key 0.
            Assert.Equal(0, groups["Vendor"].Key);

            List<FieldDefinition> all = (await service.GetAllFieldsAsync(repo.ConnectionID)).ToList();
            Assert.Equal(9, all.Count);
            // 011's editor selector picks the string and binary editors by Text and Binary.
            Assert.Equal(ConfigFieldType.Text, all.Single(f => f.Name == "Notes").Type);
            Assert.Equal(ConfigFieldType.Binary, all.Single(f => f.Name == "Scan").Type);
            FieldDefinition amount = all.Single(f => f.Name == "Amount");
            Assert.Equal(ConfigFieldType.Number, amount.Type);
            // Currency with the pattern "$" becomes the display format "$#,##0.00".
            Assert.Equal("$#,##0.00", amount.Format);
            Assert.Equal(ConfigFieldType.List, all.Single(f => f.Name == "Vendor").Type);
            Assert.True(all.Single(f => f.Name == "Line Item").IsMultiValued);
            // A list field's choices are its Items, in order.
            Assert.Equal(new[] { "Acme", "Globex" }, await service.GetListFieldListValuesAsync(repo.ConnectionID, "Vendor"));

            var dependencies = await service.GetFieldDependenciesAsync(repo.ConnectionID, "Receipt");
            // City depends on Region, as set up in TestRepository.
            Assert.Equal(new[] { "Region" }, dependencies["City"]);
            var current = new FieldCollection { new Models.Field("Region", "South") };
            // With Region = South, the matching dynamic row gives Rome; the result starts with an
            // empty entry before it.
            Assert.Equal(new[] { "", "Rome" }, await service.GetDynamicListValues(repo.ConnectionID, "Receipt", "City", new[] { "Region" }, current));
        }

        // Tag definitions are fetched once per connection and served from the cache.
        [Fact]
        public async Task TagsServiceCachesTagDefinitions()
        {
            var repo = new TestRepository();
            var service = new TagsService(repo.Manager);
            // Asking for one tag by name is expected to fill the cache for this connection.
            Models.TagDefinition approved = Assert.Single(await service.GetTagDefinitionsAsync(repo.ConnectionID, new[] { "Approved" }));
            Assert.Equal("Checked", approved.Description);
            repo.Store.Data.Tags.Clear();
            repo.Store.Commit();
            // The store's tags have been deleted, yet both tags still come from the cache.
            Assert.Equal(2, (await service.GetAllTagsAsync(repo.ConnectionID)).Count());
            service.ClearDefinitions();
            // After ClearDefinitions the store is read again, and it is now empty.
            Assert.Empty(await service.GetAllTagsAsync(repo.ConnectionID));
        }
    }
}
