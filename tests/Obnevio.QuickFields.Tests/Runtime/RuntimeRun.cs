/*
 * Drive a processing runtime the way a caller would: make numbered pages and a fresh output
 * folder, post items into Start, complete the runtime and collect what reaches End. Describe turns
 * the documents into strings whose order does not depend on parallel delivery, and Class builds a
 * document class configuration that identifies with Processes unless told not to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks.Dataflow;
using Obnevio.QuickFields.Runtime;

namespace Obnevio.QuickFields.Tests.Runtime
{
    /// <summary>
    /// Does the caller's part for the runtime tests: pages named Page_N (the test engine reads N), an output folder,
    /// and the documents collected from End. Needs the app setting UseTestItemProcessor.
    /// </summary>
    internal static class RuntimeRun
    {
        /// <summary>
        /// One process list shared by every configuration slot the tests fill.
        /// </summary>
        public const string Processes = "<Processes><Process Name=\"Test\">x</Process></Processes>";

        public static string NewOutputDirectory()
        {
            // A new GUID per call keeps each test's token files apart.
            string dir = Path.Combine(Path.GetTempPath(), "qf-runtime-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static RuntimePage Page(int number, string image = null)
        {
            // IDs must keep the five-character "Page_" prefix, because Describe strips it:
            // "Page_12" becomes 12.
            return new RuntimePage { ID = "Page_" + number, ImageFile = image ?? "page" + number + ".tif" };
        }

        public static IEnumerable<RuntimeItem> Pages(params int[] numbers)
        {
            return numbers.Select(n => (RuntimeItem)Page(n));
        }

        public static List<RuntimeDocument> Run(BaseProcessingRuntime runtime, IEnumerable<RuntimeItem> items)
        {
            var documents = new List<RuntimeDocument>();
            var collect = new ActionBlock<RuntimeDocument>(d => documents.Add(d));
            // PropagateCompletion carries End's completion on to collect, so waiting on collect
            // covers every delivered document; Complete comes only after all items are posted.
            runtime.End.LinkTo(collect, new DataflowLinkOptions { PropagateCompletion = true });
            foreach (RuntimeItem item in items)
                runtime.Start.Post(item);
            runtime.Complete();
            if (!collect.Completion.Wait(TimeSpan.FromSeconds(60)))
                throw new TimeoutException("The runtime did not complete.");
            return documents;
        }

        /// <summary>
        /// Each document as "Class:[page numbers]", in the order of their first pages, since class blocks deliver in
        /// parallel.
        /// </summary>
        public static string[] Describe(IEnumerable<RuntimeDocument> documents)
        {
            // Documents without pages sort first, under key 0.
            return documents.OrderBy(d => d.Pages.Count == 0 ? 0 : int.Parse(d.Pages[0].ID.Substring(5)))
                            .Select(d => d.DocumentClass + ":[" + string.Join(",", d.Pages.Select(p => p.ID.Substring(5))) + "]").ToArray();
        }

        public static DocumentClassRuntimeConfiguration Class(string name, string outputDirectory, bool identify = true)
        {
            return new DocumentClassRuntimeConfiguration
            {
                Name = name,
                OutputDirectory = outputDirectory,
                IdentificationProcesses = identify ? Processes : string.Empty,
                PageProcesses = string.Empty,
                DocumentName = name + " document"
            };
        }
    }
}
