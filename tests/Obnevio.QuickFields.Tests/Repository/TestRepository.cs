/*
 * Builds a throwaway repository for one test: a store with a user, fields, two templates and two
 * tags, committed and then registered with a BriviZoManager under the "Invoices" document class.
 * Documents made by Capture are stored through StorageService, which reports through the event
 * aggregator into Stored and Errors. Entry and Value read the committed state back by reopening
 * the store or signing in anew.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio.QuickFields.BriviZo.Services;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.Models;
using Obnevio.RepositoryAccess.Store;
using Obnevio.RepositoryAccess;
using RepoConnection = Obnevio.QuickFields.RepositoryAccess.BriviZo;
using FieldType = Obnevio.QuickFields.Connection.FieldType;

using Document = Obnevio.QuickFields.Models.Document;

namespace Obnevio.QuickFields.Tests.Repository
{
    /// <summary>
    /// A repository of the stand-in's store, made for one test: user admin/secret, an Invoice template (with a
    /// multi-value group "Lines"), a Receipt template (with a dynamic City field), tags, and captured documents
    /// stored through the client's StorageService.
    /// </summary>
    internal class TestRepository
    {
        /// <summary>
        /// Every repository that the helpers reopen lives under this server name.
        /// </summary>
        public const string Server = "localhost";

        static TestRepository()
        {
            // All stores share one root folder in the temp directory, so repositories from
            // different tests sit side by side; LookupTests writes server settings there too.
            RepositoryStore.RootFolder = Path.Combine(Path.GetTempPath(), "qf-repository-tests");
        }

        public TestRepository(string server = Server)
        {
            // Eight hex digits of a new GUID keep names unique between tests, for example
            // "Repo1a2b3c4d".
            Name = "Repo" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Store = RepositoryStore.Create(server, Name);
            RepositoryData data = Store.Data;
            // The cloud key is what a UseCloud connection string must pass as SessionKey.
            data.Users.Add(new UserRecord { Name = "admin", Password = "secret", CloudKey = "cloud-key" });
            AddField("Invoice Number", FieldType.String, f => f.IsRequired = true);
            AddField("Amount", FieldType.Number, f => { f.Format = FieldFormat.Currency; f.FormatPattern = "$"; });
            AddField("Vendor", FieldType.List, f => f.Items.AddRange(new[] { "Acme", "Globex" }));
            AddField("Line Item", FieldType.String, f => f.IsMultiValue = true);
            AddField("Line Amount", FieldType.Number, f => f.IsMultiValue = true);
            AddField("Notes", FieldType.String, null);
            AddField("Region", FieldType.String, null);
            // Each dynamic row pairs a Region value with the City it allows, for example South
            // gives Rome.
            AddField("City", FieldType.String, f =>
            {
                f.Dependencies.Add("Region");
                f.DynamicRows.Add(new List<string> { "North", "Oslo" });
                f.DynamicRows.Add(new List<string> { "South", "Rome" });
            });
            var invoice = new TemplateRecord { Id = Store.NextId(), Name = "Invoice" };
            invoice.Fields.AddRange(new[] { "Invoice Number", "Amount", "Vendor", "Line Item", "Line Amount" });
            // Groups maps a field name to a group number, and GroupNames maps that number to its
            // name.
            invoice.Groups["Line Item"] = 1;
            invoice.Groups["Line Amount"] = 1;
            invoice.GroupNames[1] = "Lines";
            data.Templates.Add(invoice);
            var receipt = new TemplateRecord { Id = Store.NextId(), Name = "Receipt" };
            receipt.Fields.AddRange(new[] { "Invoice Number", "Region", "City" });
            data.Templates.Add(receipt);
            data.Tags.Add(new TagRecord { Id = Store.NextId(), Name = "Approved", Description = "Checked" });
            data.Tags.Add(new TagRecord { Id = Store.NextId(), Name = "Confidential", IsSecure = true });
            // Nothing is written until Commit; Entry reopens the store with RepositoryStore.Open,
            // which is expected to see only committed data.
            Store.Commit();

            Manager = new BriviZoManager();
            Events = new EventAggregator();
            // The class name matches the one Capture sets on every document it builds.
            ConnectionID = Manager.AddConnection(Util.ConvertStringToSecureString(ConnectionString()), "Invoices");
            Storage = new StorageService(Manager, Events);
            // Store outcomes are collected so tests can inspect the stored documents and the
            // errors afterwards.
            Events.GetEvent<DocumentStoredEvent>().Subscribe(d => Stored.Add(d));
            Events.GetEvent<StoreDocumentErrorEvent>().Subscribe(e => Errors.Add(e));
        }

        public string Name { get; private set; }

        public RepositoryStore Store { get; private set; }

        public BriviZoManager Manager { get; private set; }

        public EventAggregator Events { get; private set; }

        public string ConnectionID { get; private set; }

        public StorageService Storage { get; private set; }

        public List<Document> Stored { get; } = new List<Document>();

        public List<StoreDocumentErrorArgs> Errors { get; } = new List<StoreDocumentErrorArgs>();

        /// <summary>
        /// With the defaults: "Server=localhost;Database=Repo1a2b3c4d;User=admin;Password=secret".
        /// </summary>
        public string ConnectionString(string user = "admin", string password = "secret")
        {
            return $"Server={Server};Database={Name};User={user};Password={password}";
        }

        /// <summary>
        /// Each call returns a new connection, and the caller must dispose it.
        /// </summary>
        public RepoConnection Connect()
        {
            return RepoConnection.CreateConnection(ConnectionString());
        }

        /// <summary>A captured document of the Invoices class with one page per text (image, text, and the
        /// annotation XML given for the first page).</summary>
        public Document Capture(string name, string path, string template, IDictionary<string, object> fields, string annotationXml = null, params string[] pageTexts)
        {
            // A folder per capture keeps page files from different documents apart.
            string folder = Path.Combine(Path.GetTempPath(), "qf-repository-tests", "capture", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var document = new Document
            {
                Name = name,
                Path = path,
                Template = template,
                DocumentClassConfiguration = new ConfigurationItem { Name = "Invoices" },
            };
            for (int i = 0; i < pageTexts.Length; i++)
            {
                // Page numbers start at 1, while the file names use the zero-based index: page 1
                // is 0.png and 0.txt.
                var page = new Page { PageNumber = i + 1, ImageFile = Path.Combine(folder, i + ".png"), TextFile = Path.Combine(folder, i + ".txt") };
                // The last byte is the page index, so each page's image bytes differ.
                File.WriteAllBytes(page.ImageFile, new byte[] { 0x89, 0x50, 0x4E, 0x47, (byte)i });
                File.WriteAllText(page.TextFile, pageTexts[i]);
                // Annotation XML is attached to the first page only, and only when given.
                if (i == 0 && annotationXml != null)
                {
                    page.AnnotationFile = Path.Combine(folder, i + ".ann");
                    File.WriteAllText(page.AnnotationFile, annotationXml);
                }
                document.Pages.Add(page);
            }
            // A null field map stores the document with no field values.
            foreach (var field in fields ?? new Dictionary<string, object>())
            {
                document.SetFieldValue(field.Key, field.Value);
            }
            return document;
        }

        public EntryRecord Entry(string path)
        {
            // The tests expect null here when no entry exists at the path.
            return RepositoryStore.Open(Server, Name).FindPath(path);
        }

        public object Value(string path, string field)
        {
            using (RepoConnection conn = Connect())
            using (DocumentInfo document = Obnevio.RepositoryAccess.Document.GetDocumentInfo(Entry(path).Id, conn.ISession))
            {
                // The value comes back as stored; a multi-value field comes back as an object
                // array.
                return document.GetFieldValues()[field];
            }
        }

        private void AddField(string name, FieldType type, Action<FieldRecord> setUp)
        {
            // Each field gets the next store ID; setUp may be null for a plain field.
            var field = new FieldRecord { Id = Store.NextId(), Name = name, Type = type };
            setUp?.Invoke(field);
            Store.Data.Fields.Add(field);
        }
    }
}
