/*
 * Shared scaffolding for the scripting tests. ScriptHost replaces the process-wide BPManager state
 * with fresh message logs and a session holding one Invoice class. It also builds documents and
 * their published or page XML, and creates event argument objects through their non-public
 * constructors by reflection. SettingsEngine is an engine that only keeps named settings, and
 * ScriptingCollection declares the collection that stops tests using this shared state from
 * running in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using Interop.BPINTERFACES10Lib;
using Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.QuickFields.ComponentModel;
using Obnevio.QuickFields.Scripting;
using Xunit;

namespace Obnevio.QuickFields.Tests.Scripting
{
    /// <summary>
    /// The script host's part for the tests: a fresh silent program with message views, a session with an Invoice
    /// class, and the event arguments made through their internal constructors, as the engine makes them.
    /// </summary>
    internal static class ScriptHost
    {
        /// <summary>
        /// Must be called first in each test: it resets the BPManager instance shared across tests
        /// and makes the new session current, so the wrappers resolve classes against it.
        /// </summary>
        public static QFSession Open()
        {
            BPManager.Application.IsSilent = true;
            BPManager.Instance.OutputViewer = new OutputMessageLog();
            BPManager.Instance.ProcessResults = new OutputMessageLog();
            // Clears any scan document that an earlier test left on the shared processor.
            BPManager.Instance.SessionProcessor.CurrentScanDocument = null;
            var session = new QFSession("Mailroom");
            // Invoice has exactly one field and one tag, and the wrapper tests count on that.
            var invoice = new QFDocumentClass("Invoice");
            invoice.Fields.Add(new FieldProperties { Name = "Vendor" });
            invoice.TagDefinitions.Add(new TagProperties { Name = "Approved" });
            session.ClassManager.Add(invoice);
            BPManager.Instance.CurrentSession = session;
            return session;
        }

        public static T Create<T>(params object[] args)
        {
            // NonPublic lets reflection reach internal constructors. The constructor is chosen by
            // the runtime types of args, and MissingMethodException is thrown if none fits.
            return (T)Activator.CreateInstance(typeof(T), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, args, null);
        }

        /// <summary>
        /// A null class is allowed, and one page is added per image name, in order.
        /// </summary>
        public static QFDocument Document(QFDocumentClass documentClass, params string[] images)
        {
            var document = new QFDocument(documentClass) { Name = "Doc" };
            foreach (string image in images)
                document.Add(new Page { ImageFile = image });
            return document;
        }

        public static string Publish(QFDocument document)
        {
            var xml = new StringWriter();
            // The writer is disposed before the text is read, so its output is flushed into the
            // StringWriter.
            using (XmlWriter writer = new XmlTextWriter(xml))
                document.Publish(writer, null);
            return xml.ToString();
        }

        public static string PageXml(string image, string token, string value)
        {
            var page = new Page { ImageFile = image };
            page.Tokens[token] = value;
            var xml = new StringWriter();
            using (XmlWriter writer = new XmlTextWriter(xml))
            {
                writer.WriteStartElement("Page");
                foreach (string file in new[] { "ImageFile", "TextFile", "LocationFile", "AnnotationFile" })
                    writer.WriteElementString(file, file == "ImageFile" ? image : string.Empty);
                page.Tokens.Write(writer);
                writer.WriteEndElement();
            }
            return xml.ToString();
        }

        /// <summary>
        /// Reads the log that Open installs, so it holds only messages from the current test.
        /// </summary>
        public static IList<OutputMessage> Messages
        {
            get { return BPManager.Instance.OutputViewer.Messages; }
        }
    }

    /// <summary>
    /// A capture engine with settings only.
    /// </summary>
    internal class SettingsEngine : IBPEngineEx
    {
        private readonly Dictionary<string, object> settings = new Dictionary<string, object>();

        public string XML => string.Empty;

        public object this[string Name]
        {
            // Reading a name that was never set throws KeyNotFoundException.
            get { return settings[Name]; }
            set { settings[Name] = value; }
        }

        public object GetPropertyNames() => null;

        public void ShowDialog(DialogExTypeEnum bpDialog, int windowHandle) { }

        public void Initialize(int reserved) { }

        public void StartEngine() { }

        public void StopEngine() { }

        public bool SinglePage { get; set; }

        public string Culture { get; set; }
    }

    /// <summary>
    /// DisableParallelization also keeps this collection from running alongside any other
    /// collection, which matters because BPManager.Instance is one per process.
    /// </summary>
    [CollectionDefinition("Scripting", DisableParallelization = true)]
    public class ScriptingCollection
    {
    }
}
