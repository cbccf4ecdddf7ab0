/*
 * Runs one of three console commands, with "pdf" as the default and any other word printing usage
 * and returning 2. RunProcess converts a designer process XML to runtime XML and takes its first
 * Process element. It then creates that process by its ProgID through reflection over the DLLs
 * beside the program. It runs the process on a temporary copy of the input and prints the
 * resulting tokens and messages. ShowDesigner instead opens a WinForms window with the PDF's pages
 * and two field grids that share one set of field proxies. It can also save a screenshot and close
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Linq;
using Interop.BPINTERFACES10Lib;
using Obnevio.BatchProcessor;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Connection.Utilities;
using Obnevio.QuickFields.Processes.PDF;
using Obnevio.QuickFields.Processes.PDF.UI;

namespace ProcessExample
{
    /// <summary>
    ///   ProcessExample pdf [file.pdf]        read the form fields of a PDF into tokens (001)
    ///   ProcessExample barcode [page.png]    read the barcodes of a page image into tokens (006)
    ///   ProcessExample designer [file.pdf] [screenshot.png]
    ///                                        show 007's field viewer and grids on the PDF
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Resolves sample input under the Data folder beside the executable; for example
        /// DataFile("page.png") gives &lt;base&gt;\Data\page.png.
        /// </summary>
        private static string DataFile(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name);
        }

        /// <summary>
        /// WinForms needs a single-threaded apartment for the designer window.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            string command = args.Length > 0 ? args[0] : "pdf";
            switch (command)
            {
                case "pdf":
                    return RunProcess("pdf-process.xml", args.Length > 1 ? args[1] : DataFile("order-form.pdf"), true);
                case "barcode":
                    return RunProcess("barcode-process.xml", args.Length > 1 ? args[1] : DataFile("page.png"), false);
                case "designer":
                    return ShowDesigner(args.Length > 1 ? args[1] : DataFile("order-form.pdf"), args.Length > 2 ? args[2] : null);
                default:
                    Console.Error.WriteLine("usage: ProcessExample pdf|barcode|designer [file] [screenshot.png]");
                    return 2;
            }
        }

        /// <summary>
        /// The engine's part: the designer's process XML goes through 003's ProcessConverter,
        /// the process is created by the ProgId it names, loaded, and run on a document (PDF) or
        /// a page (image).
        /// </summary>
        private static int RunProcess(string designerXml, string file, bool onDocument)
        {
            // The loaded designer element becomes the only child of a Processes root, the same
            // element name that is passed to the converter.
            XElement processes = new XElement("Processes", XElement.Load(DataFile(designerXml)));
            XElement runtime = ProcessConverter.ConvertFromUIXmlToRuntimeXml(processes, "Processes", new ProcessingCharacteristics(), null);
            // First throws InvalidOperationException when the runtime XML contains no Process
            // element.
            XElement process = runtime.Descendants("Process").First();
            Console.WriteLine(process);

            // A missing ProgID attribute casts to null, which matches no ProgId, so CreateByProgId
            // then throws.
            IBPProcessEx instance = CreateByProgId((string)process.Attribute("ProgID"));
            instance.LoadProperties(new XmlMarkup(process));

            // The process may write beside its input (temporary images, a flattened PDF).
            string work = Path.Combine(Path.GetTempPath(), "ProcessExample", Guid.NewGuid().ToString("N"));
            // The GUID in "N" format is 32 hex digits without hyphens, which gives each run its
            // own folder.
            Directory.CreateDirectory(work);
            string copy = Path.Combine(work, Path.GetFileName(file));
            File.Copy(file, copy);

            BPTokenManager tokens;
            BPStatusMessages messages;
            // A PDF gets a document context with no page; an image gets a context holding page 1
            // and no document.
            if (onDocument)
            {
                var document = new BPDocument(Path.GetFileNameWithoutExtension(file), copy);
                instance.Process(new BPContext(document, null));
                tokens = document.Tokens;
                messages = document.Messages;
            }
            else
            {
                var page = new BPPage(1, copy);
                instance.Process(new BPContext(null, page));
                tokens = page.Tokens;
                messages = page.Messages;
            }

            Console.WriteLine();
            Console.WriteLine("Tokens:");
            // Tokens are read by index from 0 up to one less than GetTokenCount.
            for (int i = 0; i < tokens.GetTokenCount(); i++)
            {
                IBPToken token = tokens.GetToken(i);
                Console.WriteLine("  {0} = {1}", token.Name, token.TokenValue);
            }

            Console.WriteLine("Messages:");
            foreach (var message in messages.Messages)
            {
                Console.WriteLine("  [{0}] {1}", message.Key, message.Value);
            }

            // Reached only when every step above succeeded; if any of them throws, the work folder
            // stays under the temp path.
            Directory.Delete(work, true);
            return 0;
        }

        /// <summary>
        /// Without a COM registry, the class whose [ProgId] matches is found among the
        /// assemblies beside this program.
        /// </summary>
        private static IBPProcessEx CreateByProgId(string progId)
        {
            // DLLs are tried in the order GetFiles returns them, and the first type that matches
            // wins.
            foreach (string path in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                Type[] types;
                try
                {
                    // Files that are not loadable .NET assemblies, or whose types cannot all be
                    // loaded, are skipped.
                    types = Assembly.LoadFrom(path).GetTypes();
                }
                catch (Exception)
                {
                    continue;
                }

                // Only attributes declared on the type itself count (inherit is false), and the
                // ProgId must match exactly, case included.
                Type type = types.FirstOrDefault(t => t.GetCustomAttributes(typeof(ProgIdAttribute), false).Cast<ProgIdAttribute>().Any(p => p.Value == progId));
                if (type != null)
                {
                    // Needs a public parameterless constructor; the cast throws if the type does
                    // not implement IBPProcessEx.
                    return (IBPProcessEx)Activator.CreateInstance(type);
                }
            }

            throw new InvalidOperationException("No process has the ProgId " + progId);
        }

        /// <summary>
        /// The designer's part: the PDF's pages with field outlines, the "add fields" grid and the
        /// "reader fields" grid, on the fields of the PDF.
        /// </summary>
        private static int ShowDesigner(string pdfFile, string screenshot)
        {
            Application.EnableVisualStyles();
            using (var fields = new PDFFieldCollection(pdfFile, new List<PDFFieldType> { PDFFieldType.PushButton, PDFFieldType.Unknown }, null))
            using (var form = new Form { Text = "PDF fields - " + Path.GetFileName(pdfFile), Size = new Size(1100, 750) })
            {
                var proxies = new PDFFieldProxyCollection(fields);
                // Only text box proxies start selected; the names of the selected proxies are what
                // the viewer is given at load and after each grid change.
                foreach (PDFFieldProxy proxy in proxies.Where(p => p.Type == PDFFieldType.TextBox))
                {
                    proxy.Selected = true;
                }

                // The images are not inside a using block; they are disposed by hand once the
                // window has closed.
                var images = new PDFFormImages(pdfFile, null);
                images.GeneratePDFImageSubjects(fields);
                var viewer = new PDFFormImageControl { Dock = DockStyle.Fill };
                PDFFieldDataGridViewBase addGrid = PDFFieldDataGridViewFactory.CreateDataGridViewForAddingFields();
                PDFFieldDataGridViewBase readerGrid = PDFFieldDataGridViewFactory.CreateDataGridViewForReadingFields(
                    new List<Obnevio.UI.ControlWithTokens.TokenListMenuItem> { new Obnevio.UI.ControlWithTokens.TokenListMenuItem("Batch Name", "Batch Name", false, true) });
                addGrid.Dock = DockStyle.Fill;
                readerGrid.Dock = DockStyle.Fill;

                // With the 1100-pixel-wide form, the viewer gets about the left 600 pixels and the
                // grids get the rest.
                var split = new SplitContainer { Dock = DockStyle.Fill, SplitterDistance = 600 };
                var lists = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
                split.Panel1.Controls.Add(viewer);
                split.Panel2.Controls.Add(lists);
                lists.Panel1.Controls.Add(addGrid);
                lists.Panel2.Controls.Add(readerGrid);
                form.Controls.Add(split);

                // Fields moved between the grids are shown enabled in the viewer.
                EventHandler<FieldsChangedEventArgs> changed = (sender, e) =>
                {
                    addGrid.UpdateVisibleFields(true);
                    readerGrid.UpdateVisibleFields(false);
                    viewer.UpdateFieldsStatus(new ReadOnlyCollection<string>(proxies.Where(p => p.Selected).Select(p => p.Name).ToList()));
                };
                addGrid.FieldsStatusChanged += changed;
                readerGrid.FieldsStatusChanged += changed;

                // The viewer and grids receive their data only when the form first loads; the
                // viewer opens on page 1 with the selected names and an empty second list.
                form.Load += (sender, e) =>
                {
                    viewer.Initialize(images, 1, new ReadOnlyCollection<string>(proxies.Where(p => p.Selected).Select(p => p.Name).ToList()), new ReadOnlyCollection<string>(new List<string>()));
                    addGrid.Initialize(proxies);
                    readerGrid.Initialize(proxies);
                };

                if (screenshot != null)
                {
                    // Saves the screen once the first page is shown, then closes.
                    var timer = new Timer { Interval = 1000 };
                    timer.Tick += (sender, e) =>
                    {
                        // Stopping first means the capture is taken only once, even though the
                        // timer is restarted on every page change.
                        timer.Stop();
                        using (var bitmap = new Bitmap(form.Width, form.Height))
                        using (Graphics graphics = Graphics.FromImage(bitmap))
                        {
                            // Copies whatever is on screen at the form's position, including any
                            // window that covers it.
                            graphics.CopyFromScreen(form.Location, Point.Empty, form.Size);
                            bitmap.Save(screenshot);
                        }

                        Console.WriteLine("Saved " + screenshot);
                        form.Close();
                    };
                    // Each page change restarts the one-second wait, so the capture follows one
                    // second after the most recent page change.
                    viewer.PageChanged += (sender, e) => timer.Start();
                }

                // Blocks until the form closes, either by the user or by the screenshot timer.
                Application.Run(form);
                viewer.Dispose();
                images.Dispose();
            }

            return 0;
        }
    }
}
