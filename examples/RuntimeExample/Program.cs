/*
 * Builds a session configuration of two document classes from XML files, posts every page image
 * into the runtime's Start block and collects the documents that leave its End block into a list.
 * Printing happens only once the collector has finished. End must be linked to the collector
 * before the first page is posted, and the runtime must be completed before waiting, or the wait
 * never returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks.Dataflow;
using Obnevio.QuickFields.Runtime;

namespace RuntimeExample
{
    /// <summary>
    /// Does the caller's part for the session runtime: builds a session of two document classes from the process XML
    /// in Data/Processes, posts the page images of Data/Pages, and prints the documents that come out.
    /// App.config selects the runtime's test engine (UseTestItemProcessor), which decides by names: a class named
    /// "Test…" identifies odd page numbers, a class named "Fixed…" pages whose image is named "…Fixed…".
    /// Usage: RuntimeExample.exe [data folder] [output folder]
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string data = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            string output = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "RuntimeExample");
            Directory.CreateDirectory(output);
            // Each process definition is passed to the configuration as raw XML text read from the
            // Processes subfolder; a missing file throws here, before the runtime starts.
            Func<string, string> processes = name => File.ReadAllText(Path.Combine(data, "Processes", name));

            var session = new SessionRuntimeConfiguration
            {
                Name = "Mailroom",
                OutputDirectory = output,
                PreProcesses = processes("PreProcesses.xml")
            };
            // Pages that no class identifies come out as documents with this name.
            session.UnidentifiedSettings.DocumentName = "Unidentified";
            session.Variables.Add(new KeyValuePair<string, string>("Batch", "1"));

            var form = new DocumentClassRuntimeConfiguration
            {
                Name = "FixedForm",
                OutputDirectory = output,
                IdentificationProcesses = processes("FormIdentification.xml"),
                DocumentPageLength = 2,
                CanBeParallelized = true,
                DocumentName = "Form",
                Folder = @"\Forms"
            };
            var invoice = new DocumentClassRuntimeConfiguration
            {
                Name = "TestInvoice",
                OutputDirectory = output,
                IdentificationProcesses = processes("InvoiceIdentification.xml"),
                PageProcesses = processes("InvoicePageProcesses.xml"),
                DocumentName = "Invoice",
                Folder = @"\Invoices"
            };
            invoice.Fields.Add(new KeyValuePair<string, List<object>>("Invoice Number", new List<object> { "%(InvoiceNumber)" }));
            invoice.Tags.Add(new KeyValuePair<string, string>("Received", "by mail"));
            session.DocumentClasses.Add(form);
            session.DocumentClasses.Add(invoice);

            var runtime = new SessionRuntime(session, Guid.NewGuid().ToString());
            runtime.ExceptionOccurred += (sender, e) => Console.Error.WriteLine("{0}: {1}", sender, e.Message);
            runtime.VariablesUpdated += (sender, e) => Console.WriteLine("Variables: {0}",
                string.Join(", ", e.Variables.Select(v => (v.DocumentClass == null ? "" : v.DocumentClass + ".") + v.Name + "=" + v.Value)));

            var documents = new List<RuntimeDocument>();
            // An ActionBlock runs one item at a time by default, so documents.Add is not called
            // concurrently even though the class blocks deliver in parallel.
            var collect = new ActionBlock<RuntimeDocument>(document => documents.Add(document));
            // PropagateCompletion lets the collector complete once End does, which is what the
            // wait below relies on.
            runtime.End.LinkTo(collect, new DataflowLinkOptions { PropagateCompletion = true });

            // The page ID is the image name up to its second part (Page_4_Fixed.png is Page_4).
            foreach (string image in Directory.GetFiles(Path.Combine(data, "Pages"), "*.png").OrderBy(f => PageNumber(f)))
            {
                // Posting in page-number order keeps the runtime's input in sequence, so Page_2
                // arrives before Page_10 even though the file names sort the other way.
                runtime.Start.Post(new RuntimePage { ID = "Page_" + PageNumber(image), ImageFile = image });
            }
            // The wait is on the collector rather than on the runtime, because the collector
            // completes only after the last document has been added.
            runtime.Complete();
            collect.Completion.Wait();

            // Class blocks deliver in parallel: print in page order.
            foreach (RuntimeDocument document in documents.OrderBy(d => PageNumber(d.Pages[0].ImageFile)))
            {
                // A document with no class, whether the name is null or empty, is shown as
                // unidentified.
                Console.WriteLine("{0} ({1})", document.Name, string.IsNullOrEmpty(document.DocumentClass) ? "unidentified" : document.DocumentClass);
                Console.WriteLine("    {0}", Format(document.GetTokens(document.DocumentClass)));
                foreach (RuntimePage page in document.Pages)
                {
                    Console.WriteLine("  page {0}: {1} {2}", page.PageNumber, Path.GetFileName(page.ImageFile), Format(page.GetTokens(document.DocumentClass)));
                }
            }
            Console.WriteLine("Output files: {0}", output);
            return 0;
        }

        private static int PageNumber(string imageFile)
        {
            // Takes the part after the first underscore, so Page_4_Fixed.png gives 4; a name
            // without an underscore or with a non-numeric second part throws.
            return int.Parse(Path.GetFileNameWithoutExtension(imageFile).Split('_')[1]);
        }

        private static string Format(Dictionary<string, object> tokens)
        {
            // Ordinal key order keeps the token list in the same order on every run.
            return string.Join("; ", tokens.OrderBy(t => t.Key, StringComparer.Ordinal).Select(t => t.Key + " = " + Format(t.Value)));
        }

        private static string Format(object value)
        {
            var values = value as IEnumerable;
            // A string is tested first because it is itself enumerable; a list of "a" and "b"
            // prints as [a, b], and null prints as an empty string.
            return value is string || values == null ? Convert.ToString(value) : "[" + string.Join(", ", values.Cast<object>()) + "]";
        }
    }
}
