using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obnevio.QuickFields.Runtime;
using Xunit;
using static Obnevio.QuickFields.Tests.Runtime.RuntimeRun;

namespace Obnevio.QuickFields.Tests.Runtime
{
    public class DocumentClassRuntimeTests
    {
        [Fact]
        public void RunsOneClassAndItsDocumentProcesses()
        {
            string dir = NewOutputDirectory();
            // A brace in the class name once broke the configuration names.
            var config = Class("Test {Odd}", dir);
            config.RunIdentification = true;
            config.DocumentProcessses = RuntimeRun.Processes;
            // The document processes run on the post-processing queue's run.
            config.IsPostProcessing = true;
            int created = 0;
            var runtime = new DocumentClassRuntime(config);
            runtime.DocumentCreated += (s, e) => created++;

            var documents = Run(runtime, Pages(1, 2, 3, 4, 5));

            Assert.Equal(new[] { "Test {Odd}:[1,2]", "Test {Odd}:[3,4]", "Test {Odd}:[5]" }, Describe(documents));
            Assert.Equal(3, created);
            // The document processes ran on every page of each document.
            Assert.Equal(new object[] { 2, 2, 2, 2, 1 }, documents.SelectMany(d => d.Pages).OrderBy(p => p.ID).Select(p => p.GetToken("Page Count")));
            Assert.True(File.Exists(Path.Combine(dir, "Page_5_PostProcess_Test {Odd}.qft")));

            // Without a class, the pages pass through as one unclassified document.
            Assert.Equal(new[] { ":[1,2,3]" }, Describe(Run(new DocumentClassRuntime(dir), Pages(1, 2, 3))));
        }

        [Fact]
        public void ReprocessesEachDocumentIntoOneDocumentOfTheNewClass()
        {
            string dir = NewOutputDirectory();
            var config = Class("TestNew", dir);
            config.RunIdentification = true;
            config.IsSingleDocumentProcessing = true;
            config.DocumentProcessses = RuntimeRun.Processes;
            RuntimeDocument first = new RuntimeDocument { ID = "Doc1" }, second = new RuntimeDocument { ID = "Doc2" };
            first.SetToken("_UpdateId_", "Doc1");
            first.SetToken("_DocumentClass_", "Old");

            // As the client sends them: each document, then its pages. The output keeps each document's ID and
            // tokens, with the new class.
            var documents = Run(new DocumentClassRuntime(config), new RuntimeItem[] { first, Page(2), Page(4), second, Page(3), Page(6) });

            Assert.Equal(new[] { "TestNew:[2,4]", "TestNew:[3,6]" }, Describe(documents));
            Assert.Equal(new[] { "Doc1", "Doc2" }, documents.OrderBy(d => d.Pages[0].ID).Select(d => d.ID));
            Assert.Equal("Doc1", documents.Single(d => d.ID == "Doc1").GetToken("_UpdateId_"));
            // The class's document processes are left to the post-processing queue, which the client hands them to.
            Assert.DoesNotContain(documents.SelectMany(d => d.Pages), p => p.ContainsToken("Page Count"));
        }

        [Fact]
        public void AFixedLengthClassKeepsEachDocumentWithItsOwnPages()
        {
            string dir = NewOutputDirectory();
            var config = Class("FixedTwo", dir, identify: false);
            config.DocumentPageLength = 2;
            config.CanBeParallelized = true;
            config.IsSingleDocumentProcessing = true;
            var items = new List<RuntimeItem>();
            foreach (int first in new[] { 11, 21 })
            {
                var document = new RuntimeDocument { ID = "Doc" + first };
                document.AddPage(Page(first));
                document.AddPage(Page(first + 1));
                // As the client sends them: the document, then its pages.
                items.Add(document);
                items.AddRange(document.Pages);
            }

            var documents = Run(new DocumentClassRuntime(config), items);

            Assert.Equal(new[] { "Doc11", "Doc21" }, documents.Where(d => d.Pages.Count > 0).OrderBy(d => d.Pages[0].ID).Select(d => d.ID));
        }

        [Fact]
        public void ProcessesOnePageSynchronously()
        {
            string dir = NewOutputDirectory();
            var config = Class("TestPage", dir, identify: false);
            config.PageProcesses = RuntimeRun.Processes;
            var page = Page(3);
            page.SetToken("Amount", "12.50");

            new DocumentClassRuntime(config).ProcessPageSynchronously(page);

            // The engine got the page's files in the output folder and its tokens in the token file.
            Assert.Equal(Path.Combine(dir, "Page_3.txt"), page.TextFile);
            Assert.Equal(Path.Combine(dir, "Page_3.loc"), page.LocationFile);
            Assert.Contains(">12.50</Token>", File.ReadAllText(Path.Combine(dir, "Page_3_PageProcess_TestPage.qft")));
            Assert.True(page.ContainsToken("_DocumentContextID_"));
        }

        [Fact]
        public void ProcessesAPageWithANullToken()
        {
            string dir = NewOutputDirectory();
            var config = Class("TestPage", dir, identify: false);
            config.PageProcesses = RuntimeRun.Processes;
            var page = Page(3);
            page.SetToken("Empty", null);
            var runtime = new DocumentClassRuntime(config);
            var errors = new List<Exception>();
            runtime.ExceptionOccurred += (s, e) => errors.Add(e);

            runtime.ProcessPageSynchronously(page);

            Assert.Empty(errors);
            Assert.Contains("Name=\"Empty\"", File.ReadAllText(Path.Combine(dir, "Page_3_PageProcess_TestPage.qft")));
        }
    }
}
