/*
 * Handles nine processing events, each through an argument object whose properties it reads and
 * sets. Page events decide whether a page is identified, kept, or ends its document, and document
 * events rename a document, fill its fields and tags, reassign its class and may cancel sending or
 * storing. Messages go out through e.API.
 */
using System;
using Obnevio.QuickFields.Scripting;
using Obnevio.QuickFields.Scripting.Engines;

namespace ScriptExample
{
    /// <summary>
    /// What a user's session script does with each event: it reads and changes what the event hands it and writes
    /// messages through the API.
    /// </summary>
    internal class InvoiceScript
    {
        public void BeforePageIdentified(BeforePageIdentifiedArgs e)
        {
            // Blank pages are not identified.
            e.RunIdentificationProcesses = !string.Equals((string)e.Page.Tokens["Blank"], "yes", StringComparison.OrdinalIgnoreCase);
            e.API.WriteMessage("BeforePageIdentified: " + e.Page.ImageFile + " identify=" + e.RunIdentificationProcesses);
        }

        public void PageCreated(PageCreatedArgs e)
        {
            e.Page.Tokens.AddToken("Source", "Mailroom");
            e.Page.Update();
            // Cancel is set after the token and Update, so a cancelled separator page still got
            // the token; this EndsWith is case-sensitive.
            e.Cancel = e.Page.ImageFile.EndsWith("separator.tif");
        }

        public void DocumentCreated(DocumentCreatedArgs e)
        {
            ICreatedDocument document = e.Document;
            // With INVOICENUMBER 4711 the name becomes "Invoice 4711".
            document.DocumentName = "Invoice " + document.Tokens["INVOICENUMBER"];
            document.Fields.SetFieldValue("Vendor", "ACME Corp.");
            document.Fields.AppendValue("Line Items", new[] { "Paper", "Toner" });
            document.Tags.AssignTag("Needs Approval", "over limit");
            document.Update();
        }

        public void DocumentUnidentified(DocumentUnidentifiedArgs e)
        {
            // Pages that no class claimed but carry an invoice number go to the Invoice class.
            if (e.Document.Tokens["INVOICENUMBER"] != null && e.ReassignDocument("Invoice"))
                e.API.WriteWarningMessage("Unidentified document reassigned to " + e.Document.DocumentClassName, e.Document);
        }

        public void DocumentIdentified(DocumentIdentifiedArgs e)
        {
            e.Document.Tokens.ChangeToken("Checked", "true");
            e.API.WriteMessage("Identified as " + e.Document.DocumentClassName + " (engine " + e.API.ScanEngine.EngineName + ")");
        }

        public void AfterPageProcessed(AfterPageProcessedArgs e)
        {
            // A total ends the document.
            if (e.Document.Tokens.GetTokenValue("total") != null)
                e.IsEndOfDocument = true;
        }

        public void AfterDocumentProcessed(AfterDocumentProcessedArgs e)
        {
            UCEngineDetails engine = e.API.ScanEngine.RetrieveEngineDetails() as UCEngineDetails;
            e.API.WriteMessage("Engine watches " + engine.ScanDirectory + " for " + engine.FileType);
            // A one-page document gets CancelSendImmediately set to true, while two or more pages
            // leave it false.
            e.CancelSendImmediately = e.Document.PageCount < 2;
        }

        public void BeforeDocumentStored(BeforeDocumentStoredArgs e)
        {
            // A missing Vendor value cancels storing and writes an error message.
            if (e.Document.Fields.GetFieldValueAsString("Vendor") == null)
            {
                e.API.WriteErrorMessage("No vendor: not stored", e.Document);
                e.CancelSending = true;
            }
        }

        public void DocumentStored(DocumentStoredArgs e)
        {
            e.API.WriteMessage("Stored " + e.DocumentData.FullPath + " in volume " + e.DocumentData.VolumeName, true);
            // The result of StartWorkflow is only reported, not acted on.
            bool started = e.StartWorkflow("127.0.0.1", "Invoice Approval", e.DocumentData);
            e.API.WriteMessage("Workflow started: " + started);
            // This runs the Export command of the Session group, with the stored document's name
            // as its data.
            e.API.ExecuteCommand("Export", e.DocumentData.Name, "Session");
        }
    }
}
