/*
 * Checks the nine script event argument types as the host sees them. Each test builds arguments
 * through ScriptHost with their internal constructors and sets the named properties a script would
 * use. It then reads the outcome back through the host-side interfaces ICancelableScriptEvent,
 * ICancelableXmlScriptEvent, IResultScriptEvent and IXmlScriptEvent. The tests cover how cancel
 * flags and results map onto named properties and what they default to, how documents and pages
 * are wrapped and written back, and how a store result is presented to scripts.
 */
using System;
using System.Linq;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.BatchProcessor.Runtime;
using Obnevio.QuickFields.ComponentModel;
using Obnevio.QuickFields.Scripting;
using Xunit;

namespace Obnevio.QuickFields.Tests.Scripting
{
    [Collection("Scripting")]
    public class ScriptEventTests
    {
        // Each event hands back what the script set, the way the host reads it.
        [Fact]
        public void NineEventsHandBackCancelResultAndXml()
        {
            var session = ScriptHost.Open();
            QFDocumentClass invoice = session.ClassManager[0];

            var before = ScriptHost.Create<BeforePageIdentifiedArgs>(ScriptHost.PageXml("p1.tif", "AMOUNT", "5"), true, 0);
            // Turning identification off is what the host reads as Cancel.
            before.RunIdentificationProcesses = false;
            Assert.True(((ICancelableXmlScriptEvent)before).Cancel);

            var pageCreated = ScriptHost.Create<PageCreatedArgs>(ScriptHost.PageXml("p1.tif", "AMOUNT", "5"));
            pageCreated.Page.Tokens.AddToken("source", "mail");
            pageCreated.Page.Update();
            // Update writes the added token, with its name upper-cased, into the event's XML.
            Assert.Contains("<Token Name=\"SOURCE\">mail</Token>", ((IXmlScriptEvent)pageCreated).Xml);

            QFDocument scanned = ScriptHost.Document(null, "p1.tif", "p2.tif");
            // The last argument is the initial end-of-document flag. Page is the document's last
            // page, hence page number 2.
            var afterPage = ScriptHost.Create<AfterPageProcessedArgs>(scanned, false);
            Assert.Equal(2, afterPage.Page.PageNumber);
            afterPage.IsEndOfDocument = true;
            // The host reads IsEndOfDocument as the event's bool Result.
            Assert.True(((IResultScriptEvent<bool>)afterPage).Result);

            var unidentified = ScriptHost.Create<DocumentUnidentifiedArgs>(scanned);
            // The class name is matched without regard to case. Result becomes a document of that
            // class holding the same pages in the same order.
            Assert.True(unidentified.ReassignDocument("invoice"));
            var assigned = (QFDocument)((IResultScriptEvent<object>)unidentified).Result;
            Assert.Equal("Invoice", assigned.DocumentClassName);
            Assert.Equal(new[] { "p1.tif", "p2.tif" }, Enumerable.Range(0, assigned.Count).Select(i => assigned[i].ImageFile));

            var identified = ScriptHost.Create<DocumentIdentifiedArgs>(assigned);
            identified.Document.Tokens.AddToken("checked", "yes");
            // The identified wrapper writes straight into the document, with the token name
            // upper-cased.
            Assert.Equal("yes", assigned.Tokens["CHECKED"]);

            var created = ScriptHost.Create<DocumentCreatedArgs>(ScriptHost.Publish(assigned));
            created.Document.Fields.SetFieldValue("Vendor", "ACME");
            created.Document.Update();
            // A single field value is stored as a one-element array, and the field store is read
            // here with a lower-case key.
            Assert.Equal(new object[] { "ACME" }, QFDocument.CreateFromPublishedXml(created.Xml).Fields.FieldValueStore["vendor"]);

            var processed = ScriptHost.Create<AfterDocumentProcessedArgs>(assigned);
            processed.CancelSendImmediately = true;
            // Each store-related flag surfaces as the host's Cancel: CancelSendImmediately here
            // and CancelSending below.
            Assert.True(((ICancelableScriptEvent)processed).Cancel);

            var storing = ScriptHost.Create<BeforeDocumentStoredArgs>(assigned);
            storing.CancelSending = true;
            Assert.True(((ICancelableScriptEvent)storing).Cancel);

            var item = new DocumentProperties { Name = "Doc", Id = 40, Path = @"\Invoices\Doc", Volume = new VolumeProperties { Name = "DEFAULT", Id = 1 }, Template = new TemplateProperties() };
            item.PageStore.StoredPageCount = 2;
            // A store result with a parent folder, a linked additional entry, one invalid field
            // and CreatedNew set, used to check how the stored arguments present it.
            var result = new StoreDocumentResult { Item = item, ParentFolder = new EntryProperties { Name = "Invoices", Id = 3 }, AdditionalItem = new EntryProperties { Id = 41 }, AdditionalItemType = DocumentStoredArgs.Link, CreatedNew = true };
            result.InvalidFields.Add("Vendor");
            var stored = ScriptHost.Create<DocumentStoredArgs>(assigned, result);
            Assert.EndsWith("Invoices", stored.DocumentData.Parent);
            Assert.Equal(2, stored.DocumentData.StoredPageCount);
            Assert.Equal("DEFAULT", stored.DocumentData.VolumeName);
            Assert.False(stored.DocumentData.HasTemplate);
            // An empty TemplateProperties reads as no template, with ID -1.
            Assert.Equal(-1, stored.DocumentData.TemplateId);
            Assert.Equal(3, stored.FolderData.ID);
            // The Link constant is presented upper-cased as "LINK".
            Assert.Equal("LINK", stored.AdditionalEntryType);
            // CreatedNew maps to DocumentWasCreatedByQuickFields, and a non-empty InvalidFields
            // list maps to HasInvalidFields.
            Assert.True(stored.DocumentWasCreatedByQuickFields && stored.HasInvalidFields && !stored.HasStorageError);
            Assert.Equal("Invoice", stored.Document.DocumentClassName);
        }

        [Fact]
        public void CancelFlagsAndResultsAreTheNamedPropertiesAndDefaultToGoOn()
        {
            var session = ScriptHost.Open();
            QFDocument document = ScriptHost.Document(session.ClassManager[0], "p1.tif");

            var before = ScriptHost.Create<BeforePageIdentifiedArgs>(ScriptHost.PageXml("p1.tif", "A", "1"), false, 3);
            Assert.True(before.RunIdentificationProcesses);
            ((ICancelableXmlScriptEvent)before).Cancel = true;
            // Cancel is the inverse of RunIdentificationProcesses, and ShouldIdentifyPage follows
            // it too. The third constructor argument surfaces as CurrentDocumentLength.
            Assert.False(before.RunIdentificationProcesses);
            Assert.False(before.ShouldIdentifyPage);
            Assert.Equal(3, before.CurrentDocumentLength);

            var processed = ScriptHost.Create<AfterDocumentProcessedArgs>(document);
            var storing = ScriptHost.Create<BeforeDocumentStoredArgs>(document);
            var afterPage = ScriptHost.Create<AfterPageProcessedArgs>(document, true);
            // By default neither event cancels, and the true passed above sets IsEndOfDocument.
            Assert.False(((ICancelableScriptEvent)processed).Cancel || ((ICancelableScriptEvent)storing).Cancel);
            Assert.True(afterPage.IsEndOfDocument);
            ((ICancelableScriptEvent)storing).Cancel = true;
            ((IResultScriptEvent<bool>)afterPage).Result = false;
            // Values written through the host interfaces land on the named properties.
            Assert.True(storing.CancelSending);
            Assert.False(afterPage.IsEndOfDocument);

            // A class that is not in the session leaves the document as it was; setting Result replaces it.
            var identified = ScriptHost.Create<DocumentIdentifiedArgs>(document);
            // Letter is not a class in the session, so the reassignment fails and Result is still
            // the same document object.
            Assert.False(identified.ReassignDocument("Letter"));
            Assert.Same(document, ((IResultScriptEvent<object>)identified).Result);
            QFDocument other = ScriptHost.Document(null, "x.tif");
            ((IResultScriptEvent<object>)identified).Result = other;
            // Setting Result replaces the wrapped document: the new one has one page and no class,
            // so it is not identified.
            Assert.Equal(1, identified.Document.PageCount);
            Assert.False(identified.IsIdentified);
            // Result accepts only documents, and any other object fails the cast.
            Assert.Throws<InvalidCastException>(() => ((IResultScriptEvent<object>)identified).Result = "not a document");

            // Stored arguments without a store result answer empty.
            var empty = ScriptHost.Create<DocumentStoredArgs>();
            Assert.False(empty.HasStorageError || empty.HasInvalidFields);
            Assert.Empty(empty.InvalidFieldNames);
            Assert.Null(empty.Document);
        }

        [Fact]
        public void PageXmlCarriesChangesOnlyOnceThePageIsReadAndUpdated()
        {
            ScriptHost.Open();
            string xml = ScriptHost.PageXml("p1.tif", "AMOUNT", "5");
            var created = ScriptHost.Create<PageCreatedArgs>(xml);
            // Before the page is read, Xml is the very string that was passed in.
            Assert.Same(xml, ((IXmlScriptEvent)created).Xml);

            created.Page.Tokens.ChangeToken("amount", "6");
            Assert.Equal("6", created.Page.Tokens["Amount"]);
            // A token change shows through the wrapper at once, but the XML is not touched until
            // Update.
            Assert.Same(xml, ((IXmlScriptEvent)created).Xml);
            created.Page.Update();
            string updated = ((IXmlScriptEvent)created).Xml;
            Assert.Contains("<Token Name=\"AMOUNT\">6</Token>", updated);
            Assert.Contains("<ImageFile>p1.tif</ImageFile>", updated);
            // The image file is not on disk, so the existence check answers false.
            Assert.False(created.Page.PageFileExists(QFPageFile.Image));
            Assert.Equal(string.Empty, created.Page.GetPageFile((QFPageFile)9));
        }
    }
}
