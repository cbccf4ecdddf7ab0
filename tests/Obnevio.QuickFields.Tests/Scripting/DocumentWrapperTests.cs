/*
 * Exercises the script-facing wrappers over QFDocument. Each test opens a session through
 * ScriptHost, builds a document and reaches the wrappers through event arguments made with their
 * internal constructors. It then reads and edits tokens, fields, tags and volumes through the
 * wrappers. Finally it checks that the changes land on the document or, for a document created
 * from XML, in that XML after Update.
 */
using System.Linq;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.QuickFields.ComponentModel;
using Obnevio.QuickFields.Scripting;
using Xunit;

namespace Obnevio.QuickFields.Tests.Scripting
{
    /// <summary>
    /// ScriptHost.Open resets the process-wide BPManager instance, so these tests share the
    /// collection that runs them one at a time.
    /// </summary>
    [Collection("Scripting")]
    public class DocumentWrapperTests
    {
        [Fact]
        public void TokenNamesAreUpperCasedAndLoadedTokensCannotBeRemoved()
        {
            var session = ScriptHost.Open();
            QFDocument document = ScriptHost.Document(session.ClassManager[0], "p1.tif");
            // This token is set directly on the document before it is wrapped, so the wrapper
            // treats it as a loaded token.
            document.Tokens["LOADED"] = "1";
            IQFTokens tokens = ScriptHost.Create<DocumentIdentifiedArgs>(document).Document.Tokens;

            tokens.AddToken("amount", "5");
            // Names are stored upper-cased, and new names come after those already present.
            Assert.Equal(new[] { "LOADED", "AMOUNT" }, tokens.TokenNames);
            // Lookups ignore case, both through the method and through the indexer.
            Assert.Equal("5", tokens.GetTokenValue("Amount"));
            Assert.Equal("5", tokens["amount"]);
            Assert.True(document.IsModified);
            // Changing a token that does not exist returns false and adds nothing.
            Assert.False(tokens.ChangeToken("missing", "x", false));
            Assert.True(tokens.ChangeToken("loaded", "2", false));
            // A change through the wrapper writes through to the document's own tokens.
            Assert.Equal("2", document.Tokens["LOADED"]);

            // A newly added token starts out verified.
            Assert.True(tokens.IsTokenVerified("amount"));
            tokens.SetTokenVerification("amount", false);
            tokens.SetTokenConfidence("Amount", 80);
            Assert.False(tokens.IsTokenVerified("AMOUNT"));
            Assert.Equal(80, tokens.GetTokenConfidence("amount"));

            tokens.RemoveToken("loaded");
            tokens.RemoveToken("amount");
            // Removing the loaded token is ignored while the added one is removed, which leaves
            // only LOADED.
            Assert.Equal(new[] { "LOADED" }, tokens.TokenNames);
        }

        [Fact]
        public void CreatedDocumentIsReadFromItsXmlAndUpdateWritesTheChangesBack()
        {
            var session = ScriptHost.Open();
            QFDocument source = ScriptHost.Document(session.ClassManager[0], "p1.tif", "p2.tif");
            source.Fields.FieldValueStore["Vendor"] = new object[] { "ACME" };
            // A token can hold a string array, and it is read back whole as an array below.
            source.Tokens["TOTAL"] = new[] { "1", "2" };
            source.Tags.SetTagValue("Approved", false, null);
            source.Volume = new VolumeProperties { Name = "ARCHIVE", Id = 2 };
            // The document is published to XML, and the created-document wrapper is built from
            // that string alone.
            string xml = ScriptHost.Publish(source);
            var created = ScriptHost.Create<DocumentCreatedArgs>(xml);
            ICreatedDocument document = created.Document;

            // Fields are the first thing read: the wrapper parses its XML for it.
            Assert.Equal("ACME", document.Fields.GetFieldValueAsString("Vendor"));
            Assert.Equal(2, document.PageCount);
            Assert.Equal("p2.tif", document.GetPage(2).ImageFile);
            // Pages are numbered from 1, so page 2 is the second image.
            Assert.Equal(2, document.GetPage(2).PageNumber);
            Assert.Equal(new[] { "1", "2" }, (string[])document.Tokens["total"]);
            Assert.Equal(new[] { "Approved" }, document.Tags.AssignedTags);
            Assert.Null(document.Tags.GetTagComment("Approved"));
            Assert.Equal("ARCHIVE", document.Volume.VolumeName);
            Assert.Equal("Invoice", document.DocumentClassName);

            document.DocumentName = "Renamed";
            document.Fields.AppendValue("Vendor", "Other");
            // Edits so far stay in the wrapper: the event still holds the very same XML string
            // instance.
            Assert.Same(xml, created.Xml);
            // Update serializes the edits into the event's XML, which is then parsed back to check
            // the new name and the appended value.
            document.Update();
            QFDocument back = QFDocument.CreateFromPublishedXml(created.Xml);
            Assert.Equal("Renamed", back.Name);
            Assert.Equal(new object[] { "ACME", "Other" }, back.Fields.FieldValueStore["Vendor"]);
            Assert.Equal(created.Xml, document.ToString());

            // A class the session does not have: the name comes from the XML, there are no tag definitions.
            session.ClassManager.Clear();
            ICreatedDocument orphan = ScriptHost.Create<DocumentCreatedArgs>(xml).Document;
            Assert.Equal("Invoice", orphan.DocumentClassName);
            Assert.Empty(orphan.Tags.RepositoryTags);
            Assert.Equal(new[] { "Vendor" }, orphan.Fields.AssignedFieldNames);
            // Vendor now counts as supplemental because no loaded class defines it.
            Assert.True(orphan.Fields.IsSupplementalField("Vendor"));
        }

        [Fact]
        public void FieldTagAndVolumeEditsFollowTheirRules()
        {
            var session = ScriptHost.Open();
            QFDocumentClass invoice = session.ClassManager[0];
            // The second volume's name is in mixed case so that the name lookup below is tested
            // for case.
            invoice.Repository.Volumes.Add(new VolumeProperties { Name = "DEFAULT", Id = 1 });
            invoice.Repository.Volumes.Add(new VolumeProperties { Name = "Archive", Id = 2 });
            QFDocument document = ScriptHost.Document(invoice, "p1.tif");
            ICompletedDocument completed = ScriptHost.Create<BeforeDocumentStoredArgs>(document).Document;

            IQFFieldValues fields = completed.Fields;
            fields.SetFieldValue("Vendor", new[] { "A", "B" });
            // For an array value, reading the field as a string returns the first element.
            Assert.Equal("A", fields.GetFieldValueAsString("Vendor"));
            fields.ClearFieldValue("Vendor");
            Assert.Null(fields.GetFieldValueAsString("Vendor"));
            // Vendor is defined by the Invoice class, so it is not supplemental. It is also that
            // class's only field, hence the count of 1.
            Assert.False(fields.IsSupplementalField("Vendor"));
            Assert.Equal(1, fields.FieldCount);
            // Converting twice gives back the original bytes.
            Assert.Equal(new byte[] { 1, 2 }, fields.ConvertDataField(fields.ConvertDataField(new byte[] { 1, 2 })));

            IQFTags tags = completed.Tags;
            Assert.Equal(new[] { "Approved" }, tags.RepositoryTags);
            // A comment on an unassigned tag does not assign it.
            tags.SetTagComment("Approved", "not assigned yet");
            Assert.False(tags.IsTagAssigned("Approved"));
            // Turning the state on assigns the tag with an empty comment, even though the name
            // differs in case.
            tags.SetTagState("approved", true);
            Assert.Equal(string.Empty, tags.GetTagComment("Approved"));
            tags.AssignTag("Approved", "ok");
            // Turning the state on for a tag that is already assigned keeps its comment.
            tags.SetTagState("Approved", true);
            Assert.Equal("ok", tags.GetTagComment("approved"));
            tags.UnassignTag("APPROVED");
            Assert.Empty(tags.AssignedTags);

            IQFVolume volume = completed.Volume;
            // Volume names match without regard to case, so "archive" finds Archive with ID 2.
            Assert.True(volume.ChangeVolume("archive"));
            Assert.Equal(2, volume.VolumeId);
            Assert.False(volume.ChangeVolume("Missing"));
            Assert.True(volume.ChangeVolume(1));
            Assert.Equal("DEFAULT", volume.VolumeName);
            // ID 0 is accepted and leaves no volume, so the name reads null.
            Assert.True(volume.ChangeVolume(0));
            Assert.Null(volume.VolumeName);
            Assert.True(document.IsModified);
        }
    }
}
