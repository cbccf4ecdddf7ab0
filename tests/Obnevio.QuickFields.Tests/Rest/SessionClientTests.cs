/*
 * Checks the repositories that publish sessions, processes and document classes to the REST server
 * from RestServerFixture. They track a status for each item and can roll it back. Items added with
 * an Id are checked on the server at once and start as ToBeUpdated; items added without one start
 * as ToBeCreated. A failed server check keeps the item out of the list. The file also checks that
 * a stream read in short blocks is kept whole through the base64 helpers, along with the
 * Dictionary lookups and other Helper utilities.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Connection.Exceptions;
using SessionClient;
using Xunit;
using App = Obnevio.QuickFields.Connection.Models.Application;
using RestDto = Obnevio.QuickFields.Connection.Models.Rest;

namespace Obnevio.QuickFields.Tests.Rest
{
    /// <summary>016 SessionClient.</summary>
    [Collection("Rest")]
    public class SessionClientTests
    {
        private readonly RestServerFixture fixture;

        public SessionClientTests(RestServerFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Wraps the session XML in an ItemData of type Session with the given id, inside a fresh
        /// ItemDataRepository.
        /// </summary>
        private static ItemDataRepository SessionItem(int id, string xml)
        {
            var data = new ItemData(ItemType.Session);
            data.SetId(id);
            data.SetData(xml);
            var items = new ItemDataRepository();
            items.Add(data, -1);
            return items;
        }

        [Fact]
        public void StagesPublishesAndRollsBack()
        {
            var connector = fixture.Connect();

            // An update whose later step failed goes back to the version before it.
            RestDto.Session existing = fixture.PostSession(connector, "SC1 existing");
            var sessions = new SessionRepository();
            sessions.Add(connector, new App.Session { Id = existing.Id, Name = "SC1 existing" });
            Assert.Equal(PublishStatus.ToBeUpdated, sessions.GetSessionStatus(0));
            // SendSessions returns the errors it met; an empty result means the update reached the
            // server.
            Assert.Empty(SessionItem(existing.Id, "<Session><Name>SC1 existing</Name><Description>v2</Description></Session>").SendSessions(connector, sessions, false));
            Assert.Equal(PublishStatus.Updated, sessions.GetSessionStatus(0));
            Assert.Contains("v2", connector.GetSessionData(existing));
            // Setting UpdateFailed by hand is what makes Rollback restore the session to its
            // version before the update.
            sessions.SetSessionStatus(0, PublishStatus.UpdateFailed);
            Assert.Empty(sessions.Rollback(connector));
            // The session is back to the description d it had after PostSession, and v2 is gone.
            Assert.Contains("<Description>d</Description>", connector.GetSessionData(existing));

            // A created session with its process is deleted again when the publish failed after it.
            var created = new SessionRepository();
            created.Add(connector, new App.Session { Name = "SC1 new" });
            // Id 0 and an Add without an Id make this a new session, which SendSessions creates on
            // the server.
            Assert.Empty(SessionItem(0, "<Session><Name>SC1 new</Name></Session>").SendSessions(connector, created, false));
            var processes = new ProcessRepository();
            processes.Add(new App.Process { Name = "Deskew", Type = "Deskew", ParentType = ObjectType.Session }, -1);
            // Post publishes the process under the session that was just created in created.
            Assert.Empty(processes.Post(connector, new DocumentClassRepository(), created));
            RestDto.Session restSession = created.GetRestSession(0);
            Assert.Equal("Deskew", connector.GetProcessesBySession(restSession).Single().Name);
            created.SetSessionStatus(0, PublishStatus.CreateFailed);
            Assert.Empty(created.Rollback(connector));
            // The deleted session can no longer be fetched. The failure arrives as an
            // AggregateException wrapping a ConnectionFailedException.
            Assert.IsType<ConnectionFailedException>(Assert.Throws<AggregateException>(() => { connector.GetSession(restSession); }).InnerException);
        }

        [Fact]
        public void RemovingASessionRemovesItsStatus()
        {
            var sessions = new SessionRepository();
            // A null connector adds items that have no server copy to check.
            sessions.Add(null, new App.Session { Name = "first" });
            sessions.Add(null, new App.Session { Name = "second" });
            sessions.SetSessionStatus(1, PublishStatus.CreateFailed);

            Assert.True(sessions.RemoveAt(0));
            // The status moves down with its item, so the second session's CreateFailed is now at
            // index 0.
            Assert.Equal(PublishStatus.CreateFailed, sessions.GetSessionStatus(0));
        }

        [Fact]
        public void AnItemWhoseServerCheckFailsIsNotListed()
        {
            // Basic credentials of a user the server refuses, encoded as user:password in base64.
            var refused = new HttpConnector(fixture.Server.BaseUri, "Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("nobody:wrong")));
            var classes = new DocumentClassRepository();
            // An item added with an Id is checked on the server, so the refused connector makes
            // Add throw.
            Assert.ThrowsAny<Exception>(() => classes.Add(refused, new App.DocumentClass { Id = 1, Name = "refused" }));
            classes.Add(null, new App.DocumentClass { Name = "new" });
            Assert.Equal("new", classes.GetDocumentClass(0).Name);
            // Only the item added afterwards is listed, at index 0, as ToBeCreated.
            Assert.Equal(PublishStatus.ToBeCreated, classes.GetDocumentClassStatus(0));

            var sessions = new SessionRepository();
            Assert.ThrowsAny<Exception>(() => sessions.Add(refused, new App.Session { Id = 1, Name = "refused" }));
            sessions.Add(null, new App.Session { Name = "new" });
            Assert.Equal("new", sessions.GetSession(0).Name);
        }

        /// <summary>
        /// A MemoryStream that returns at most 100 bytes per Read whatever count is asked, so
        /// readers must loop until Read returns 0. StorageTests also uses it.
        /// </summary>
        internal sealed class ShortReadStream : MemoryStream
        {
            public ShortReadStream(byte[] data) : base(data) { }

            public override int Read(byte[] buffer, int offset, int count)
            {
                return base.Read(buffer, offset, Math.Min(count, 100));
            }
        }

        [Fact]
        public void AStreamReadInShortBlocksIsKeptWhole()
        {
            byte[] data = Enumerable.Range(0, 2500).Select(i => (byte)i).ToArray();

            // 2500 bytes take 25 reads of 100, so stopping after one read would lose data.
            XElement element = Helper.ConvertBase64StringToXElement("Image", new ShortReadStream(data));

            Assert.Equal(data, Helper.ConvertXmlBase64ToBytes(element));
        }

        [Fact]
        public void LookupsAndHelpers()
        {
            // One shared instance maps proxy class names, type names, sections and item types to
            // display names and back.
            Dictionary lookups = Dictionary.Instance;
            Assert.Equal("Deskew", lookups.LookUpPreProcessType("DeskewProcessProxy"));
            Assert.Equal("DeskewPagedProcessProxy", lookups.ReverseLookUpImageProcessType("Deskew"));
            Assert.Equal("Post-Processing", lookups.LookUpSection("PostProcesses"));
            Assert.Equal("Text Locations", lookups.LookUpItemType(ItemType.Locations));
            Assert.True(lookups.IsBatchProcess("Deskew"));
            Assert.Contains("Page created", lookups.GetScriptFolders());
            // A proxy name with no entry throws instead of returning null.
            Assert.ThrowsAny<Exception>(() => lookups.LookUpPreProcessType("NoSuchProxy"));

            byte[] script = Encoding.UTF8.GetBytes("// script");
            string compressed = Helper.CompressScriptData(script, 0);
            // Decompressing needs the original length, here the 9 bytes of the script text.
            Assert.Equal(script, Helper.DecompressScriptData(compressed, script.Length));
            Assert.Equal("<a/>", new StreamReader(Helper.GenerateStreamFromString("<a/>")).ReadToEnd());
            // A plain string survives the JSON round trip unchanged.
            Assert.Equal("firstName", Helper.ConvertToJsonString(Helper.ConvertFromJsonString("firstName")));
        }
    }
}
