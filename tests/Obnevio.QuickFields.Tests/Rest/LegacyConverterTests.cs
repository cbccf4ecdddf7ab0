/*
 * Checks the legacy converter's Publisher, Downloader and CacheManager against the server from
 * RestServerFixture, which xUnit shares across the Rest collection. PublishInvoices publishes the
 * fixture's Invoices.qfx with its Invoice class and returns one result per published item plus the
 * published session model. Its session and class ids are then used for downloads, connector
 * queries, conflict checks and cache lookups. Because the server keeps everything earlier tests
 * published, repeated publishes of the same file resolve name conflicts, except in the one check
 * that expects the conflict.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Connection.Exceptions;
using Obnevio.QuickFields.Connection.Models.Rest;
using Obnevio.QuickFields.LegacyConverter;
using SessionClient;
using Xunit;

namespace Obnevio.QuickFields.Tests.Rest
{
    /// <summary>004 LegacyConverter against the server stand-in, with the .qfx/.dcx files of Rest/Data.</summary>
    [Collection("Rest")]
    public class LegacyConverterTests
    {
        /// <summary>
        /// xUnit injects the fixture from the Rest collection, so every test here talks to the same
        /// server and cache folder.
        /// </summary>
        private readonly RestServerFixture fixture;

        public LegacyConverterTests(RestServerFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>Pipeline B: Invoices.qfx with its Invoice.dcx.</summary>
        private List<PublishResult> PublishInvoices(out Obnevio.QuickFields.LegacyConverter.ComponentModel.Session published, bool resolveNameConflicts = true)
        {
            // The class filter holds only "Invoice", and "from the test" becomes the comment of
            // the session version. Because resolveNameConflicts defaults to true, repeated
            // publishes across tests still create new sessions.
            return new Publisher(fixture.Url).PublishSessions(fixture.InvoicesFile, true, new HashSet<string> { "Invoice" }, "from the test", resolveNameConflicts, out published).ToList();
        }

        [Fact]
        public void DownloadsASessionIntoTheCache()
        {
            PublishInvoices(out var published);
            var downloader = new Downloader(fixture.Url);

            // DownloadSession returns the path of the cached .qfx. Its RemoteId is the server id,
            // its class reference points at a downloaded .dcx carrying the class id, and its image
            // and code files are written to disk.
            string path = downloader.DownloadSession(published.Id);
            XElement session = XElement.Load(path);
            Assert.Equal(published.Id.ToString(), (string)session.Element("RemoteId"));
            Assert.NotNull(session.Element("EngineManager"));
            string classFile = (string)session.Element("QFClassManager").Element("DocumentClass").Attribute("FilePath");
            Assert.Equal(published.DocumentClasses.Single().Id.ToString(), (string)XElement.Load(classFile).Element("RemoteId"));
            Assert.True(File.Exists((string)session.Descendants("Image").First().Attribute("FilePath")));
            Assert.True(File.Exists((string)session.Descendants("Code").Single().Attribute("FilePath")));

            // A second download finds the cached copy; a viewer's right makes it view-only.
            fixture.Connect().PostSessionAccessRight(downloader.GetSession(published.Id), new AccessRight { UserId = 2, Rights = "Viewer" });
            Assert.Equal(path, downloader.DownloadSession(published.Id));
            Assert.Equal("True", (string)XElement.Load(path).Attribute("ViewOnly"));
        }

        [Fact]
        public void DownloadsADocumentClass()
        {
            PublishInvoices(out var published);
            int classId = published.DocumentClasses.Single().Id;

            // DownloadDocumentClass returns a file path; the sample image name "Invoice sample"
            // comes from the server copy of the class.
            XElement documentClass = XElement.Load(new Downloader(fixture.Url).DownloadDocumentClass(classId));

            Assert.Equal(classId.ToString(), (string)documentClass.Element("RemoteId"));
            Assert.Equal("Invoice sample", (string)documentClass.Element("SampleImages").Element("SampleImage").Element("Name"));
        }

        [Fact]
        public void PublishesInBulkAndUpdatesByServerIds()
        {
            var connector = fixture.Connect();
            // Every session file in the Bulk folder is published, and there is one result; its
            // Message holds the new session id as text, hence int.Parse.
            PublishResult created = new Publisher(fixture.Url).PublishSessions(Path.Combine(fixture.DataFolder, "Bulk"), true).Single();
            Assert.Equal(PublishStatus.Created, created.Status);
            Session session = connector.GetSession(new Session { Id = int.Parse(created.Message) });
            Assert.Equal("Deskew", connector.GetProcessesBySession(session).Single().Type);
            Assert.Equal("Page created\\Stamp.cs", connector.GetScriptsBySession(session).Single().Path);
            List<Sample> samples = connector.GetSamplesBySession(session).ToList();
            // The session has two samples, the image before the text, and samples[0] and
            // samples[1] are used in that order below.
            Assert.Equal(new[] { "Sample Image", "Sample Text" }, samples.Select(s => s.ItemType));

            // The same file with the server ids updates the session, and recreates a sample deleted meanwhile.
            XElement file = XElement.Load(Path.Combine(fixture.DataFolder, "Bulk", "Scans.qfx"));
            file.Element("RemoteId").Value = session.Id.ToString();
            file.Descendants("Document").Single().Element("RemoteId").Value = connector.GetScriptsBySession(session).Single().Id.ToString();
            XElement sample = file.Element("PreProcesses").Element("SampleImage");
            sample.Element("RemoteId").Value = samples[0].Id.ToString();
            sample.Element("TextRemoteId").Value = samples[1].Id.ToString();
            string path = Path.Combine(fixture.CacheFolder, "Scans.qfx");
            file.Save(path);
            // The text sample is deleted on the server first, so the update has to recreate it:
            // the count is back to 2 and the session version becomes 2.
            connector.DeleteSample(samples[1]);

            PublishResult updated = new Publisher(fixture.Url).PublishSessions(path, false).Single();
            Assert.Equal(PublishStatus.Updated, updated.Status);
            Assert.Equal(2, connector.GetSamplesBySession(session).Count());
            Assert.Equal(2, connector.GetSession(session).Version);
        }

        [Fact]
        public void PublishesOneSessionWithItsClassAndComment()
        {
            List<PublishResult> results = PublishInvoices(out var published);

            // Two Created results, one for the session and one for its document class.
            Assert.Equal(new[] { PublishStatus.Created, PublishStatus.Created }, results.Select(r => r.Status).ToArray());
            var connector = fixture.Connect();
            Session session = connector.GetSession(new Session { Id = published.Id });
            Assert.Equal(published.DocumentClasses.Single().Id, connector.GetDocumentClassesBySession(session).Single().Id);
            Assert.Equal("from the test", connector.GetSessionVersions(session).Last().Comment);
            Assert.Equal(2, connector.GetSamplesBySession(session).Count());

            // Without resolving, a second publish of the same file meets the name conflict.
            Assert.Contains(PublishInvoices(out _, false), r => r.Status == PublishStatus.NameConflict);
        }

        [Fact]
        public void BrowsesChecksUpdatesAndUnlinks()
        {
            PublishInvoices(out var published);
            int classId = published.DocumentClasses.Single().Id;
            var publisher = new Publisher(fixture.Url);
            // The server objects are fetched once here, before GetSession and the conflict checks
            // below look them up.
            publisher.RetrieveServerObjects();
            Session session = publisher.GetSession(published.Id);

            // The upper-cased name still returns the session's id, so the check ignores case;
            // passing the session's own id as the second argument returns 0, because the session
            // does not conflict with itself.
            Assert.Equal(published.Id, publisher.CheckSessionConflict(session.Name.ToUpperInvariant(), 0));
            Assert.Equal(0, publisher.CheckSessionConflict(session.Name, published.Id));
            Assert.Equal(classId, publisher.CheckDocumentClassConflict(publisher.GetDocumentClass(classId).Name, 0));
            Assert.Equal(session.Version, publisher.GetSessionLatestVersion(session).VersionNumber);
            // The class was published once, so its latest version is 1.
            Assert.Equal(1, publisher.GetDocumentClassLatestVersion(publisher.GetDocumentClass(classId)).VersionNumber);
            Assert.Equal(2, publisher.GetSessionSamples(session).Count());
            Assert.Single(publisher.GetSessionScripts(session));
            Assert.Single(publisher.GetDocumentClassSamples(publisher.GetDocumentClass(classId)));

            session.Description = "renamed";
            Assert.True(publisher.UpdateSession(session));
            // A successful unlink returns null and leaves the session with no classes; an unknown
            // session id such as 999999 returns a result with status NotFound.
            Assert.Null(publisher.UnlinkSessionDocumentClass(published.Id, classId, session.Name, "Invoice"));
            Assert.Empty(publisher.GetSessionDocumentClasses(published.Id));
            Assert.Equal(PublishStatus.NotFound, publisher.UnlinkSessionDocumentClass(999999, classId, "gone", "Invoice").Status);
        }

        [Fact]
        public void AnswersCacheQueries()
        {
            PublishInvoices(out var published);
            Session session = new Downloader(fixture.Url).GetSession(published.Id);
            // The session is read from the server before it is downloaded, so the cached date can
            // be compared with the server's; the "s" format drops fractions of a second.
            new Downloader(fixture.Url).DownloadSession(published.Id);

            Assert.Equal(session.ModificationDate.ToString("s"), CacheManager.GetCachedSessionModificationDate(published.Id).ToString("s"));
            Tuple<string, int, DateTime> cachedClass = CacheManager.GetCachedSessionDocumentClasses(published.Id).Single();
            Assert.Equal(published.DocumentClasses.Single().Id, cachedClass.Item2);
            Assert.Equal(cachedClass.Item3, CacheManager.GetCachedDocumentClassModificationDate(cachedClass.Item2));
            // CreateTempSessionPath("x") gives x.qfx inside a folder named TemporarySessions.
            Assert.Equal(Path.Combine("TemporarySessions", "x.qfx"), Path.Combine(Path.GetFileName(Path.GetDirectoryName(CacheManager.CreateTempSessionPath("x"))), "x.qfx"));
        }

        [Fact]
        public void CacheQueriesOfAnUncachedIdFindNothing()
        {
            // Ids that were never cached give DateTime.MinValue for dates and an empty list of
            // classes.
            Assert.Equal(DateTime.MinValue, CacheManager.GetCachedSessionModificationDate(999999));
            Assert.Equal(DateTime.MinValue, CacheManager.GetCachedDocumentClassModificationDate(999999));
            Assert.Empty(CacheManager.GetCachedSessionDocumentClasses(999999));
        }

        [Fact]
        public void DownloadOfAMissingSessionFails()
        {
            var ex = Assert.ThrowsAny<Exception>(() => new Downloader(fixture.Url).DownloadSession(999999));
            // The failure may come wrapped in an AggregateException, so the inner exception is
            // checked in that case.
            Assert.IsType<ConnectionFailedException>(ex is AggregateException ? ex.InnerException : ex);
        }
    }
}
