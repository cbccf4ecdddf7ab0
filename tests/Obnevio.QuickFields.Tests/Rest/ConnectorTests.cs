/*
 * Tests of HttpConnector against a REST server run by the shared RestServerFixture in the "Rest"
 * collection. Each test signs in through the fixture, posts its own uniquely named session and
 * works on it: data, versions, metadata, rights, linked document classes, processes, samples,
 * scripts, users, settings, document upload, change checks and runtime processing. Inner unwraps
 * exceptions from blocking async calls so that the server's errors can be matched to the
 * connector's exception types.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Connection.ComponentModel;
using Obnevio.QuickFields.Connection.Exceptions;
using Obnevio.QuickFields.Connection.Models.Rest;
using Xunit;
using RestRuntime = Obnevio.QuickFields.Connection.Models.Rest.Runtime;
using Version = Obnevio.QuickFields.Connection.Models.Rest.Version;

namespace Obnevio.QuickFields.Tests.Rest
{
    /// <summary>003's HttpConnector against the server stand-in.</summary>
    [Collection("Rest")]
    public class ConnectorTests
    {
        /// <summary>
        /// Shared by all tests in the collection; tests use distinct session names so posts do not
        /// conflict.
        /// </summary>
        private readonly RestServerFixture fixture;

        public ConnectorTests(RestServerFixture fixture)
        {
            this.fixture = fixture;
        }

        private static T Inner<T>(Action action) where T : Exception
        {
            var ex = Assert.ThrowsAny<Exception>(action);
            // Blocking on a task wraps failures in AggregateException. Flatten and the first inner
            // exception give the real error, and IsType requires that exact type.
            return Assert.IsType<T>(ex is AggregateException ? ((AggregateException)ex).Flatten().InnerExceptions[0] : ex);
        }

        [Fact]
        public void ConnectsAndDiscoversTheApi()
        {
            var settings = new QFSSecuritySettings { Type = AuthenticationType.Obnevio, UserName = "u", Password = Util.ConvertStringToSecureString("p") };
            // User-and-password settings build the connector for the fixture's base URL, and the
            // root item lists the API's links.
            RootItem root = settings.CreateHttpConnector(fixture.Url).GetRootItem();

            Assert.Equal("rootitem", root.Uri.Relation);
            Assert.Contains(root.Hyperlinks, l => l.Relation == "documentclasses" && l.HypermediaLink == fixture.Url + "/documentclasses");
            // An address that is no API root fails as a connection failure.
            Inner<ConnectionFailedException>(() => new HttpConnector(new Uri(fixture.Url + "/sessions/0")).GetRootItem());
        }

        [Fact]
        public void SessionsWithDataMetadataVersionsRightsAndLinks()
        {
            var connector = fixture.Connect();
            Session session = fixture.PostSession(connector, "C2 session");
            Assert.Contains(connector.GetSessions(), s => s.Id == session.Id && s.Name == "C2 session");

            session.Description = "changed";
            Assert.True(connector.PutSession(session));
            // Writing the data is expected to raise the session's version from 1 to 2.
            Assert.True(connector.PutSessionData(session, "<Session><Name>C2 session</Name><Description>v2</Description></Session>"));
            session = connector.GetSession(new Session { Id = session.Id });
            Assert.Equal(new[] { "changed", "2" }, new[] { session.Description, session.Version.ToString() });
            Assert.Contains("v2", connector.GetSessionData(session));

            List<Version> versions = connector.GetSessionVersions(session).ToList();
            Assert.Equal(new[] { 1, 2 }, versions.Select(v => v.VersionNumber));
            // Version 1 still holds the data as first posted.
            Assert.Contains("<Description>d</Description>", connector.GetSessionVersionData(versions[0]));
            versions[1].Comment = "second";
            Assert.True(connector.PutSessionVersion(versions[1]));
            Assert.Equal("second", connector.GetSessionVersion(versions[1]).Comment);

            var value = new Dictionary<string, object> { { "storage method", "Repository" } };
            connector.PostSessionMetadata(session, new Metadata { Name = "storage method", Value = value });
            Assert.Equal("Repository", connector.GetSessionMetadata(session, "storage method").Value["storage method"]);
            // Metadata under a name never posted comes back with a null Value instead of an error.
            Assert.Null(connector.GetSessionMetadata(session, "engine").Value);

            AccessRight right = connector.PostSessionAccessRight(session, new AccessRight { UserId = 7, Name = "clerk", Rights = "Full Access" });
            // Rights read back carry the session's ID as their object ID.
            Assert.Equal(session.Id, connector.GetSessionAccessRights(session).Single().ObjectId);
            Assert.True(connector.DeleteSessionAccessRight(right));

            // Posted without a session, the class starts unlinked until PutDocumentClassLink.
            DocumentClass documentClass = connector.PostDocumentClass("<DocumentClass><Name>C2 class</Name></DocumentClass>", false);
            Assert.True(connector.PutDocumentClassLink(session, documentClass));
            Assert.Equal(documentClass.Id, connector.GetDocumentClassesBySession(session).Single().Id);
            // With one linked class, the order string is that class's ID.
            Assert.Equal(documentClass.Id.ToString(), connector.GetSession(session).DocumentClassOrder);
            Assert.True(connector.DeleteDocumentClassLink(session, documentClass));
            Assert.Empty(connector.GetDocumentClassesBySession(session));

            Assert.True(connector.DeleteSession(session));
            // Reading a deleted session fails as a connection failure.
            Inner<ConnectionFailedException>(() => connector.GetSession(session));
        }

        [Fact]
        public void DocumentClassesWithEffectiveRights()
        {
            var connector = fixture.Connect();
            Session session = fixture.PostSession(connector, "C3 session");
            // Posting with a session links the class to it, as the reverse lookup shows.
            DocumentClass documentClass = connector.PostDocumentClass(session, "<DocumentClass><Name>C3 class</Name></DocumentClass>", false);
            Assert.Equal(session.Id, connector.GetSessionsByDocumentClass(documentClass).Single().Id);
            Assert.Contains(connector.GetDocumentClasses(), d => d.Id == documentClass.Id);

            Assert.True(connector.PutDocumentClassData(documentClass, "<DocumentClass><Name>C3 class</Name><Description>v2</Description></DocumentClass>"));
            Assert.Contains("v2", connector.GetDocumentClassData(connector.GetDocumentClass(documentClass)));
            // The data put adds a second version.
            Assert.Equal(2, connector.GetDocumentClassVersions(documentClass).Count());

            // Without a stored right the owner has full access; a stored one is what counts.
            Assert.Equal("Full Access", connector.GetEffectiveRights(documentClass).Rights);
            connector.PostDocumentClassAccessRight(documentClass, new AccessRight { UserId = 3, Rights = "Viewer" });
            // The stored "Viewer" string is parsed case-insensitively into the enum.
            Assert.Equal(ObjectAccessRights.Viewer, connector.GetEffectiveRights(documentClass).Rights.ConvertStringToEnum<ObjectAccessRights>(StringComparison.OrdinalIgnoreCase));
        }

        [Fact]
        public void ProcessesSamplesScriptsUsersAndSettings()
        {
            var connector = fixture.Connect();
            Session session = fixture.PostSession(connector, "C4 session");

            Process process = connector.PostSessionProcess(session, new Process { Name = "Deskew", Type = "Deskew", Section = "Page Processing", Properties = new Dictionary<string, string> { { "Properties", "<Process />" } } });
            process.Position = 2;
            Assert.True(connector.PutSessionProcess(process));
            // The changed position is what the session's process list reports.
            Assert.Equal(2, connector.GetProcessesBySession(session).Single().Position);
            Assert.Contains(connector.GetProcesses(), p => p.Id == process.Id);

            // The sample record is posted first, then its data in a separate call.
            Sample sample = connector.PostSessionSampleWithoutData(session, new Sample { Name = "page", ItemType = "Sample Image", PageNumber = 1, Extension = ".png" });
            Assert.True(connector.PostSessionSampleData(sample, new byte[] { 1, 2, 3 }));
            Assert.True(connector.PutSessionampleThumbnailData(sample, new byte[] { 9 }));
            Assert.Equal(new byte[] { 1, 2, 3 }, connector.GetSessionSampleData(sample));
            // With the flag set, the class sample read returns the thumbnail bytes, not the image.
            Assert.Equal(new byte[] { 9 }, connector.GetDocumentClassSampleData(sample, true));
            Assert.Equal(sample.Id, connector.GetSessionSample(session, new Sample { Id = sample.Id }).Id);

            Script script = connector.PostSessionScriptWithoutData(session, new Script { Path = "Page created\\a.cs", Enabled = true });
            Assert.True(connector.PostSessionScriptData(script, Encoding.UTF8.GetBytes("// a")));
            Assert.Equal("// a", Encoding.UTF8.GetString(connector.GetSessionScriptData(connector.GetScriptsBySession(session).Single())));

            User group = connector.PostUser(new User { Name = "clerks", IsGroup = true });
            User user = connector.PostUser(new User { Name = "ann" });
            // Only entries posted with IsGroup count as groups.
            Assert.Equal(new[] { group.Id }, connector.GetGroupsAsync().Result.Select(u => u.Id));
            Assert.Empty(connector.GetUserGroups(user));
            user.Privileges = "Create Sessions";
            Assert.True(connector.PutUser(user));
            Assert.Equal("Create Sessions", connector.GetUser(user).Privileges);
            Assert.True(connector.DeleteUser(group));
            // After the group is deleted, ann is the only user left.
            Assert.Equal(new[] { user.Id }, connector.GetUsers().Select(u => u.Id));

            Settings setting = connector.PostSetting(new Settings { Name = "layout", Value = new Dictionary<string, object> { { "pane", "left" } } });
            setting.Name = "layout2";
            Assert.True(connector.PutSetting(setting));
            Assert.True(connector.DeleteSetting(setting));
        }

        [Fact]
        public void UploadsADocumentWithPages()
        {
            var connector = fixture.Connect();
            // The async calls are blocked on with Result, so failures would surface as
            // AggregateException.
            Document document = connector.PostDocumentAsync(new Document { Name = "Scan 1", PageCount = 1 }).Result;
            Page page = connector.PostDocumentPageAsync(document, new Page { PageNumber = 1 }).Result;

            Assert.True(connector.PutPageImageAsync(page, new MemoryStream(new byte[] { 1, 2 })).Result);
            Assert.True(connector.PutPageTextAsync(page, new MemoryStream(Encoding.UTF8.GetBytes("hello"))).Result);
            Assert.True(connector.PutPageLocations(page, new TextLocations { Units = "Pixels", Locations = new List<Location> { new Location { Left = 1, Width = 5 } } }));
            // Metadata values are longs, as numbers read back from JSON would be.
            Assert.Equal("page", connector.PostDocumentMetadataAsync(document, new Metadata { Name = "page", Value = new Dictionary<string, object> { { "a", 1L } } }).Result.Name);
            Assert.True(connector.UpdateDocumentMetadataAsync(document, new Metadata { Name = "page", Value = new Dictionary<string, object> { { "a", 2L } } }).Result);
            Assert.Equal("low", connector.PostDocumentMessageAsync(document, new Message { Type = "Warning", Text = "low" }).Result.Text);
            Annotation annotation = connector.PostPageAnnotationAsync(page, new Annotation { Type = "Highlight", Comment = "c" }).Result;

            // Every object the server created got a positive ID.
            Assert.True(new[] { document.Id, page.Id, annotation.Id }.All(id => id > 0));
            Assert.Equal("Scan 1", document.Name);
        }

        [Fact]
        public void ReportsChangesSinceADate()
        {
            var connector = fixture.Connect();
            // Five seconds back keeps the session post clearly after this time.
            DateTime before = DateTime.UtcNow.AddSeconds(-5);
            fixture.PostSession(connector, "C6 session");

            Assert.True(connector.IsSessionsModifiedAsync(before).Result);
            // A time in the future has no changes after it.
            Assert.False(connector.IsSessionsModifiedAsync(DateTime.UtcNow.AddMinutes(1)).Result);
            Assert.True(connector.IsDocumentClassesModifiedAsync().Result);
        }

        [Fact]
        public void RunsARuntimeProcess()
        {
            var connector = fixture.Connect();
            Process process = connector.PostSessionProcess(fixture.PostSession(connector, "C7 session"), new Process { Name = "Deskew", Type = "Deskew" });

            // The runtime process reuses the session process's hyperlinks and names the pages to
            // process.
            var run = new RestRuntime.Process { Type = "Deskew", PageRange = "1", Hyperlinks = process.Hyperlinks };
            RestRuntime.ProcessingInstance instance = connector.PostRuntimeProcess(run, new MemoryStream(new byte[] { 1, 2, 3 }));

            Assert.False(string.IsNullOrEmpty(instance.InstanceId));
            // A new instance has an ID and starts in the Queued state.
            Assert.Equal("Queued", instance.Status);
        }

        [Fact]
        public void ErrorsMapToTheConnectorsExceptions()
        {
            var connector = fixture.Connect();
            Session session = fixture.PostSession(connector, "Errors session");

            // Session names conflict without regard to case.
            Inner<NameConflictException>(() => fixture.PostSession(connector, "errors SESSION"));
            // With the flag set, the server renames instead of refusing and appends " (2)".
            Assert.Equal("errors SESSION (2)", fixture.PostSession(connector, "errors SESSION", true).Name);
            Inner<ConnectionFailedException>(() => connector.GetSession(new Session { Id = 999999 }));

            // Once a Deny Access right for user 1 is stored, writing the session data is expected
            // to fail with NoAccessRightException.
            connector.PostSessionAccessRight(session, new AccessRight { UserId = 1, Rights = "Deny Access" });
            Inner<NoAccessRightException>(() => connector.PutSessionData(session, "<Session><Name>x</Name></Session>"));
        }
    }
}
