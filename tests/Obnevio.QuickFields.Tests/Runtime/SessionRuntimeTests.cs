using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obnevio.QuickFields.Runtime;
using Xunit;
using static Obnevio.QuickFields.Tests.Runtime.RuntimeRun;

namespace Obnevio.QuickFields.Tests.Runtime
{
    // The test engine (Test/TestItemProcessor): "Identification_Test…" matches odd page numbers, other "…Test…"
    // configurations perfect squares, "…Fixed…" an image named "…Fixed…".
    public class SessionRuntimeTests
    {
        private static SessionRuntimeConfiguration Session(string outputDirectory, params DocumentClassRuntimeConfiguration[] classes)
        {
            var config = new SessionRuntimeConfiguration { Name = "Session", OutputDirectory = outputDirectory };
            config.UnidentifiedSettings.DocumentName = "Unidentified";
            config.DocumentClasses.AddRange(classes);
            return config;
        }

        [Fact]
        public void RunsASessionIntoDocumentsWithEventsAndVariables()
        {
            string dir = NewOutputDirectory();
            var invoice = Class("TestInvoice", dir);
            invoice.Folder = @"\Invoices";
            invoice.Fields.Add(new KeyValuePair<string, List<object>>("Amount", new List<object> { "%(Total)" }));
            invoice.Tags.Add(new KeyValuePair<string, string>("Paid", "yes"));
            invoice.Variables.Add(new KeyValuePair<string, string>("Last", "1"));
            var config = Session(dir, invoice);
            config.PreProcesses = RuntimeRun.Processes;
            config.Variables.Add(new KeyValuePair<string, string>("Count", "7"));
            var runtime = new SessionRuntime(config, "ctx");
            int created = 0, processed = 0;
            RuntimeVariables variables = null;
            runtime.DocumentCreated += (s, e) => created++;
            runtime.PageProcessed += (s, e) => processed++;
            runtime.VariablesUpdated += (s, e) => variables = e;

            var documents = Run(runtime, Pages(1, 2, 3, 4, 5, 6));

            Assert.Equal(new[] { "TestInvoice:[1,2]", "TestInvoice:[3,4]", "TestInvoice:[5,6]" }, Describe(documents));
            Assert.All(documents.SelectMany(d => d.Pages), p => Assert.True(p.PageNumber == 1 || p.PageNumber == 2));
            RuntimeDocument first = documents.Single(d => d.Pages[0].ID == "Page_1");
            Assert.Equal("TestInvoice document", first.Name);
            Assert.Equal(@"\Invoices", first.GetToken("_Folder_"));
            Assert.Equal(new List<object> { "%(Total)" }, first.GetToken("_Field.Amount_"));
            Assert.Equal("yes", first.GetToken("_Tag.Paid_"));
            Assert.Equal(3, created);
            Assert.Equal(6, processed);
            // The pre-processes saw the session variables in the page's token file.
            Assert.Contains("<Variable Name=\"Count\">7</Variable>", File.ReadAllText(Path.Combine(dir, "Page_1_PreProcess_Session.qft")));
            Assert.Equal("ctx", variables.ContextID);
            Assert.Contains(variables.Variables, v => v.Name == "Count" && v.Value == "7" && v.DocumentClass == null);
            Assert.Contains(variables.Variables, v => v.Name == "Last" && v.DocumentClass == "TestInvoice");
        }

        [Fact]
        public void ReportsAClassBlockFailureWithTheClassName()
        {
            string dir = NewOutputDirectory();
            var errors = new List<string>();
            var runtime = new SessionRuntime(Session(dir, Class("TestOdd", dir)), "ctx");
            runtime.ExceptionOccurred += (sender, e) => { lock (errors) errors.Add(sender + ": " + e.GetType().Name); };

            // The test engine reads the page number from the ID after "Page_"; "P1" is too short for it.
            var documents = Run(runtime, new RuntimeItem[] { new RuntimePage { ID = "P1" }, Page(3) });

            Assert.Equal(new[] { "TestOdd: ArgumentOutOfRangeException" }, errors);
            // The failed identification counts as no match.
            Assert.Equal(new[] { string.Empty, "TestOdd" }, documents.OrderBy(d => d.DocumentClass).Select(d => d.DocumentClass));
        }

        [Fact]
        public void ReportsARoutingFailureWithTheSessionName()
        {
            string dir = NewOutputDirectory();
            // The second class takes page 3, and the page keeps that class's position into a session with one class.
            var page = Page(3);
            Run(new SessionRuntime(Session(dir, Class("FixedNone", dir), Class("TestOdd", dir)), "ctx"), new RuntimeItem[] { page });
            var errors = new List<string>();
            var runtime = new SessionRuntime(Session(dir, Class("TestOdd", dir)), "ctx");
            runtime.ExceptionOccurred += (sender, e) => { lock (errors) errors.Add(sender + ": " + e.GetType().Name); };

            Run(runtime, new RuntimeItem[] { page });

            Assert.Equal(new[] { "Session: KeyNotFoundException" }, errors);
        }

        [Fact]
        public void IdentificationPicksTheLowestMatchingClassAndSendsTheRestToUnidentified()
        {
            string dir = NewOutputDirectory();
            // Both classes match odd pages; the first one listed wins. Even pages before any match are unidentified.
            var config = Session(dir, Class("TestFirst", dir), Class("TestSecond", dir));

            var documents = Run(new SessionRuntime(config, "ctx"), Pages(2, 3, 4, 5));

            Assert.Equal(new[] { ":[2]", "TestFirst:[3,4]", "TestFirst:[5]" }, Describe(documents));
            Assert.Equal("Unidentified", documents.Single(d => d.DocumentClass == string.Empty).Name);
        }

        [Fact]
        public void FixedPageLengthSplitsEveryNPagesAndIdentifiesAgainAfterwards()
        {
            string dir = NewOutputDirectory();
            // "FixedTwo" matches pages whose image is named Fixed; its documents are two pages long.
            var fixedTwo = Class("FixedTwo", dir);
            fixedTwo.DocumentPageLength = 2;
            fixedTwo.CanBeParallelized = true;
            var config = Session(dir, fixedTwo, Class("TestOdd", dir));

            var documents = Run(new SessionRuntime(config, "ctx"), new RuntimeItem[]
            {
                Page(1, "Fixed1.tif"), Page(2), Page(3), Page(4, "Fixed4.tif"), Page(6), Page(8)
            });

            // Pages 2 and 6 are counted into the fixed documents unidentified; pages 3 and 8 come after a full run
            // and are identified afresh.
            Assert.Equal(new[] { "FixedTwo:[1,2]", "TestOdd:[3]", "FixedTwo:[4,6]", ":[8]" }, Describe(documents));
        }

        [Fact]
        public void EndPageProcessesCloseTheDocument()
        {
            string dir = NewOutputDirectory();
            // No identification: every page belongs to the class; the page processes match perfect squares.
            var byEndPage = Class("TestEnd", dir, identify: false);
            byEndPage.PageProcesses = RuntimeRun.Processes;
            byEndPage.HasEndPageIdentification = true;

            var documents = Run(new SessionRuntime(Session(dir, byEndPage), "ctx"), Pages(1, 2, 3, 4, 5, 6, 7, 8, 9, 10));

            Assert.Equal(new[] { "TestEnd:[1]", "TestEnd:[2,3,4]", "TestEnd:[5,6,7,8,9]", "TestEnd:[10]" }, Describe(documents));
            Assert.All(documents, d => Assert.True(d.Pages.Last().IsEndPage || d.Pages.Last().ID == "Page_10"));
        }

        [Fact]
        public void AFlushOrAnElectronicDocumentClosesTheOpenDocument()
        {
            string dir = NewOutputDirectory();
            var config = Session(dir, Class("TestOdd", dir));
            var mail = new RuntimeDocument { ID = "Mail", ElectronicDocumentFile = Path.Combine(dir, "mail.msg") };
            mail.SetToken("Sender", "someone");
            mail.AddPage(Page(8));
            mail.AddPage(Page(10));

            var documents = Run(new SessionRuntime(config, "ctx"), new RuntimeItem[]
            {
                Page(1), Page(2), RuntimeItem.FlushSignal, Page(4), Page(5), Page(6), mail, Page(12)
            });

            // Without the flush page 4 would join [1,2]; without the electronic document pages 8 and 10 would join
            // [5,6]. Page 12 is unidentified and follows the electronic document's pages.
            Assert.Equal(new[] { "TestOdd:[1,2]", ":[4]", "TestOdd:[5,6]", ":[8,10,12]" }, Describe(documents));
            RuntimeDocument electronic = documents.Single(d => d.Pages[0].ID == "Page_8");
            Assert.Equal(mail.ElectronicDocumentFile, electronic.ElectronicDocumentFile);
            // The document's tokens travel on its first page.
            Assert.Equal("someone", electronic.Pages[0].GetToken("Sender"));
        }
    }
}
