/*
 * Plays the host side of a processing session for InvoiceScript: it builds a session with an
 * Invoice class and an engine, then calls each script handler in the order a scan would, building
 * each argument object by reflection. Between events it carries state forward by hand. The page
 * XML from one page event feeds the next, accepted pages are added to the document and merge their
 * tokens into it, the unidentified result replaces the document, and the published XML the script
 * edited is turned back into a new document. At the end it prints the document's fields and tags
 * and the first line of each message the script wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.BatchProcessor.Runtime;
using Obnevio.Project;
using Obnevio.QuickFields.ComponentModel;
using Obnevio.QuickFields.Processes.Proxies;
using Obnevio.QuickFields.Scripting;

namespace ScriptExample
{
    /// <summary>
    /// Does the script host's part (the engine's, which is not here): opens a session with an Invoice class and a
    /// file-system capture engine in the engine stand-in, scans three pages into a document and fires the nine script
    /// events to <see cref="InvoiceScript"/> through the argument classes, then prints what the script changed
    /// (cancel, result, XML, tokens, fields, tags) and the messages it wrote. The program runs silently (no dialogs).
    /// Usage: ScriptExample.exe
    /// </summary>
    internal static class Program
    {
        private static readonly InvoiceScript script = new InvoiceScript();

        private static int Main()
        {
            // Silent mode is set before anything else so that no dialog appears.
            BPManager.Application.IsSilent = true;
            // Both logs collect messages that are read back at the end of Main.
            BPManager.Instance.OutputViewer = new OutputMessageLog();
            BPManager.Instance.ProcessResults = new OutputMessageLog();
            QFSession session = OpenSession();
            // The script's DocumentStored calls ExecuteCommand("Export", name, "Session"), which
            // names this command's group and name, and the handler prints the source and data it
            // receives.
            BaseProject.CommandManager.Add(new Command("Session", "Export", (sender, data, source) => Console.WriteLine("  command Export clicked by the " + source + " with " + data)));
            // The environment type is looked up by name in the script library's assembly and built
            // through Create.
            Create<ScriptingEnvironment>("Obnevio.QuickFields.Scripting.ProcessingScriptEnvironment");
            Console.WriteLine("Script environment: " + ScriptingEnvironment.Current.GetType().Name);

            // The document starts without a class, and the session processor is given it as the
            // current scan document.
            QFDocument document = new QFDocument(null) { Name = "Document 1" };
            BPManager.Instance.SessionProcessor.CurrentScanDocument = document;
            // There are three pages, each with one token: an invoice number, a blank marker and a
            // total.
            var pages = new[] { NewPage("invoice1.tif", "INVOICENUMBER", "4711"), NewPage("blank.tif", "BLANK", "yes"), NewPage("invoice2.tif", "TOTAL", "99.50") };
            foreach (Page scanned in pages)
            {
                // The page goes in as XML, together with the document's current page count.
                var before = Create<BeforePageIdentifiedArgs>(null, PageXml(scanned), true, document.Count);
                script.BeforePageIdentified(before);
                var cancelable = (ICancelableXmlScriptEvent)before;
                Console.WriteLine("BeforePageIdentified " + scanned.ImageFile + ": cancel=" + cancelable.Cancel);

                // The XML that the first event may have changed is handed on, so the script's
                // changes carry from one page event to the next.
                var created = Create<PageCreatedArgs>(null, cancelable.Xml);
                script.PageCreated(created);
                Console.WriteLine("PageCreated " + scanned.ImageFile + ": cancel=" + created.Cancel + " xml=" + ((IXmlScriptEvent)created).Xml);
                // A cancelled page is neither added to the document nor passed to
                // AfterPageProcessed.
                if (created.Cancel)
                    continue;
                // Reading back the event's XML instead of the original page keeps the tokens
                // PageCreated added, for example Source=Mailroom.
                Page page = ReadPage(((IXmlScriptEvent)created).Xml);
                document.Add(page);
                // Page tokens are merged into the document's tokens, which the document events
                // read, such as INVOICENUMBER for the name.
                document.Tokens.SetTokens(page.Tokens);

                var after = Create<AfterPageProcessedArgs>(null, document, false);
                script.AfterPageProcessed(after);
                // The bool result is only printed, and the loop does not split the document on it.
                Console.WriteLine("AfterPageProcessed " + page.ImageFile + ": end of document=" + ((IResultScriptEvent<bool>)after).Result);
            }

            var unidentified = Create<DocumentUnidentifiedArgs>(null, document);
            script.DocumentUnidentified(unidentified);
            // The result may be a different document from the one passed in, so it replaces the
            // local variable for all later events.
            document = (QFDocument)((IResultScriptEvent<object>)unidentified).Result;
            Console.WriteLine("DocumentUnidentified: result class=" + document.DocumentClassName + " identified=" + document.IsIdentified);

            var identified = Create<DocumentIdentifiedArgs>(null, document);
            script.DocumentIdentified(identified);
            Console.WriteLine("DocumentIdentified: tokens " + string.Join(", ", Tokens(document.Tokens)));

            // The document is published to XML because DocumentCreatedArgs is built from XML, not
            // from the document.
            StringWriter xml = new StringWriter();
            using (XmlWriter writer = new XmlTextWriter(xml))
                document.Publish(writer, null);
            var documentCreated = Create<DocumentCreatedArgs>(null, xml.ToString());
            script.DocumentCreated(documentCreated);
            Console.WriteLine("DocumentCreated: cancel=" + documentCreated.Cancel + " xml=" + documentCreated.Xml);
            // The edited XML becomes a new document object, so the current scan document is
            // replaced as well to keep the processor on it.
            document = QFDocument.CreateFromPublishedXml(documentCreated.Xml);
            BPManager.Instance.SessionProcessor.CurrentScanDocument = document;

            var processed = Create<AfterDocumentProcessedArgs>(null, document);
            script.AfterDocumentProcessed(processed);
            // The flag is read through the common cancel interface and printed as the
            // send-immediately flag.
            Console.WriteLine("AfterDocumentProcessed: cancel send immediately=" + ((ICancelableScriptEvent)processed).Cancel);

            var storing = Create<BeforeDocumentStoredArgs>(null, document);
            script.BeforeDocumentStored(storing);
            Console.WriteLine("BeforeDocumentStored: cancel=" + ((ICancelableScriptEvent)storing).Cancel);
            // Only a document whose storing was not cancelled is stored, and Store builds the
            // result that DocumentStored sees.
            if (!((ICancelableScriptEvent)storing).Cancel)
            {
                var stored = Create<DocumentStoredArgs>(null, document, Store(document));
                script.DocumentStored(stored);
            }

            Console.WriteLine("Document " + document.Name + " (" + document.DocumentClassName + ", " + document.Count + " pages, volume " + document.Volume.Name + ")");
            foreach (FieldProperties field in document.Fields.Fields)
                Console.WriteLine("  field " + field.Name + " = " + string.Join("; ", document.Fields.FieldValueStore[field.Name] ?? new object[0]));
            foreach (var tag in document.Tags.TagValueStore.GetAssignedTagValues(null))
                Console.WriteLine("  tag " + tag.First.Name + " (" + tag.Second + ")");
            Console.WriteLine("Message view:");
            foreach (OutputMessage message in BPManager.Instance.OutputViewer.Messages)
                Console.WriteLine("  " + message.ToString().Split('\n')[0]);
            Console.WriteLine("Process results: " + BPManager.Instance.ProcessResults.Messages.Count + " messages");
            return 0;
        }

        private static QFSession OpenSession()
        {
            // The class carries the names the script writes, Vendor, Line Items and Needs
            // Approval, plus the volume printed at the end.
            QFSession session = new QFSession("Mailroom");
            QFDocumentClass invoice = new QFDocumentClass("Invoice");
            foreach (string name in new[] { "Vendor", "Line Items", "Invoice Number" })
                invoice.Fields.Add(new FieldProperties { Name = name });
            invoice.TagDefinitions.Add(new TagProperties { Name = "Needs Approval" });
            invoice.Volume = new VolumeProperties { Name = "DEFAULT", Id = 1 };
            session.ClassManager.Add(invoice);
            // The engine keeps its settings as plain name/value pairs; the proxy wraps it, becomes
            // the session's current engine and is started before the session is made current.
            SettingsEngine engine = new SettingsEngine();
            engine["SEARCHDIRECTORY"] = Path.Combine(Path.GetTempPath(), "scans");
            engine["PAGEFILTER"] = "*.tif";
            engine["INCLUDESUBFOLDERS"] = false;
            session.EngineManager.CurrentEngine = new UniversalCaptureProxy(engine);
            session.EngineManager.CurrentEngine.StartEngine();
            BPManager.Instance.CurrentSession = session;
            return session;
        }

        /// <summary>
        /// The engine's part of storing: the repository entry the document became.
        /// </summary>
        private static StoreDocumentResult Store(QFDocument document)
        {
            // Every identity value here is fixed except the GUID, which is new on each run, and
            // the path is built from the document name, so a document named Invoice 4711 gets
            // \Invoices\Invoice 4711.
            DocumentProperties item = new DocumentProperties { Name = document.Name, Id = 1234, Path = @"\Invoices\" + document.Name, EntryGuid = Guid.NewGuid().ToString(), Repository = "Finance" };
            item.Volume = document.Volume;
            item.Template = new TemplateProperties { Name = "Invoice", Id = 7 };
            // Page count and volume are taken from the document so the stored item matches it.
            item.PageStore.StoredPageCount = document.Count;
            return new StoreDocumentResult { Item = item, ParentFolder = new EntryProperties { Name = "Invoices", Id = 12, Path = @"\Invoices" }, CreatedNew = true, Server = "127.0.0.1", UserName = "capture", UserSID = "S-1-5-21-1" };
        }

        private static Page NewPage(string image, string token, string value)
        {
            // The text file name is the image name with .txt, so invoice1.tif gives invoice1.txt.
            Page page = new Page { ImageFile = image, TextFile = Path.ChangeExtension(image, ".txt") };
            page.Tokens[token] = value;
            return page;
        }

        /// <summary>
        /// A page as the engine hands it to the page events: its files and its tokens.
        /// </summary>
        private static string PageXml(Page page)
        {
            StringWriter xml = new StringWriter();
            using (XmlWriter writer = new XmlTextWriter(xml))
            {
                // Element order matters here, because ReadPage expects ImageFile to be followed
                // directly by TextFile.
                writer.WriteStartElement("Page");
                writer.WriteElementString("ImageFile", page.ImageFile);
                writer.WriteElementString("TextFile", page.TextFile);
                writer.WriteElementString("LocationFile", page.LocationFile);
                writer.WriteElementString("AnnotationFile", page.AnnotationFile);
                page.Tokens.Write(writer);
                writer.WriteEndElement();
            }
            return xml.ToString();
        }

        private static Page ReadPage(string xml)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                // This moves to the Page element, so the next ReadToFollowing finds ImageFile
                // inside it.
                reader.ReadToFollowing("Page");
                Page page = new Page();
                // ReadElementContentAsString leaves the reader on the next element, which is
                // TextFile in what PageXml writes.
                page.ImageFile = reader.ReadToFollowing("ImageFile") ? reader.ReadElementContentAsString() : null;
                // If the next element is not TextFile the text file stays null, and LocationFile
                // and AnnotationFile are never read back.
                page.TextFile = reader.Name == "TextFile" ? reader.ReadElementContentAsString() : null;
                // Tokens are parsed from the reader's current position onward.
                page.Tokens.SetTokens(TokenDictionary.Create(reader));
                return page;
            }
        }

        private static IEnumerable<string> Tokens(TokenDictionary tokens)
        {
            // This is lazy: each entry is formatted as Name=Value only when string.Join enumerates
            // it.
            foreach (TokenDictionaryEntry entry in tokens)
                yield return entry.TokenName + "=" + entry.Value;
        }

        /// <summary>
        /// The event arguments' constructors are the host's (internal to the script library), so the host reaches
        /// them by reflection.
        /// </summary>
        private static T Create<T>(string typeName, params object[] args)
        {
            // With a type name, the type is looked up in the assembly of QFAPI and a missing name
            // throws; without one, T itself is used.
            Type type = typeName == null ? typeof(T) : typeof(QFAPI).Assembly.GetType(typeName, true);
            // NonPublic lets Activator choose internal constructors, and the default binder picks
            // the one whose parameters fit the arguments, such as a document and a bool for
            // AfterPageProcessedArgs.
            return (T)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, args, null);
        }
    }
}
