using Obnevio.QuickFields.Runtime.Utilities;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks.Dataflow;
using System.Xml.Linq;

namespace Obnevio.QuickFields.Runtime.Tasks
{
    /// <summary>
    /// The base class of all DocumentProcessingBlocks. This block is register in the TPL Dataflow Engine as a Source
    /// to add pointers to the <see cref="RuntimeObject"/> as well as the Target pages to process identification and
    /// post processing retrieved from the TargetBlock
    /// </summary>
    internal abstract class DocumentClassProcessingBlock : RuntimeProcessingBlock
    {
        #region Attributes

        /// <summary>
        /// Determines if current type of the <see cref="DocumentClassProcessingBlock"/>
        /// has identification processing blocks
        /// </summary>
        public bool HasIdentificationProcesses { get; protected set; }

        /// <summary>
        /// Determines if current type of the <see cref="DocumentClassProcessingBlock"/>
        /// has post processing blocks
        /// </summary>
        public bool HasPageProcesses { get; protected set; }

        /// <summary>
        /// Determines if current type of the <see cref="DocumentClassProcessingBlock"/>
        /// has End Page Identification blocks
        /// </summary>
        public bool HasEndPageProcesses { get; protected set; }

        /// <summary>
        /// Determines if current document has fixed page length.
        /// </summary>
        public bool HasFixedPageLength { get; protected set; }

        /// <summary>
        /// The Maximum number of pages for this document given by `HasFixedPageLength`
        /// The value will remain 0 if `HasFixedPageLength` is set to false.
        /// </summary>
        public int MaximumPages { get; protected set; }

        /// <summary>
        /// The name of the document class that matches <see cref="RuntimeDocument.Name"/>
        /// </summary>
        public readonly string DocumentClassName;

        /// <summary>
        /// The name of the current document being processed.
        /// </summary>
        protected string DocumentName { get; private set; }

        /// <summary>
        /// The folder of the current document being processed.
        /// </summary>
        protected string Folder { get; private set; }

        /// <summary>
        /// The volume of the current document being processed.
        /// </summary>
        protected string Volume { get; private set; }

        /// <summary>
        /// The template of the current document being processed.
        /// </summary>
        protected string Template { get; private set; }

        /// <summary>
        /// The field values of the current document being processed.
        /// </summary>
        protected List<KeyValuePair<string, List<object>>> Fields { get; private set; }

        /// <summary>
        /// The tags of the current document being processed.
        /// </summary>
        protected List<KeyValuePair<string, string>> Tags { get; private set; }

        /// <summary>
        /// The id that all pages created for this document class will use
        /// </summary>
        protected string DocumentContextID { get; private set; }

        /// <summary>
        /// Determines if Identification should run
        /// </summary>
        public bool ShouldRunIdentification { get; protected set; }

        /// <summary>
        /// Determines if the End Page Identification result should be ignored
        /// </summary>
        public bool IgnoreEndIdentificationResult { get; protected set; }

        /// <summary>
        /// Determines if the Identification result should be ignored
        /// </summary>
        public bool IgnoreIdentificationResult { get; protected set; }
        #endregion

        /// <summary>
        /// Holds completed pages in arrival order until a document boundary is reached; only the
        /// completion block of a subclass adds to or drains it.
        /// </summary>
        protected PageQueue pages = new PageQueue();

        /// <summary>
        /// Initializes the base attributes and loads the configurations given
        /// </summary>
        public DocumentClassProcessingBlock(DocumentClassRuntimeConfiguration configuration)
            : base(configuration.OutputDirectory)
        {
            DocumentClassName = configuration.Name;
            MaximumPages = configuration.DocumentPageLength;
            DocumentName = configuration.DocumentName;
            Folder = configuration.Folder;
            Volume = configuration.Volume;
            Template = configuration.Template;
            Fields = configuration.Fields;
            Tags = configuration.Tags;

            // Variables is rebuilt from the configuration, so each block starts with its own copy
            // of the configured names and values.
            Variables = new Dictionary<string, string>();

            foreach (KeyValuePair<string, string> variable in configuration.Variables)
                Variables.Add(variable.Key, variable.Value);

            ShouldRunIdentification = configuration.RunIdentification;
            IgnoreEndIdentificationResult = configuration.BypassEndPageIdentification;
            IgnoreIdentificationResult = configuration.BypassIdentification;
            HasIdentificationProcesses = HasProcesses(configuration.IdentificationProcesses);
            HasPageProcesses = HasProcesses(configuration.PageProcesses);
            // Any positive DocumentPageLength means fixed length; zero or a negative value leaves
            // documents unbounded by page count.
            HasFixedPageLength = (configuration.DocumentPageLength > 0);
            HasEndPageProcesses = configuration.HasEndPageIdentification;
            MaximumPages = configuration.DocumentPageLength;
            IsSingleDocumentProcessing = configuration.IsSingleDocumentProcessing;
            //for fixed page length the document context will get changed on first page.
            GenerateDocumentContextID();
        }

        /// <summary>
        /// The Blocks used to identify a page
        /// </summary>
        public TransformBlock<RuntimeItem, RuntimeItem> IdentificationTask { get; protected set; }

        /// <summary>
        /// The Blocks used to process completed documents for a page
        /// </summary>
        public TransformBlock<RuntimeItem, RuntimeItem> PageProcessingTask { get; protected set; }

        /// <summary>
        /// The Blocks used to finalize and output a completed page
        /// </summary>
        public ActionBlock<RuntimeItem> DocumentCompletionTask { get; protected set; }

        /// <summary>
        /// Stores the queued document waiting to be processed.
        /// </summary>
        protected RuntimeDocument queuedDocument;

        /// <summary>
        /// Return all updated variables.
        /// </summary>
        public override IEnumerable<RuntimeVariable> GetUpdatedVariables()
        {
            // Updated variables are passed to the export processing block to be
            // passed down to the next processing entity.
            List<RuntimeVariable> updatedVariables = new List<RuntimeVariable>();
            // Every variable is returned, not only changed ones, each tagged with this document
            // class name so the receiver can tell classes apart.
            foreach (KeyValuePair<string, string> variablePair in Variables)
            {
                updatedVariables.Add(new RuntimeVariable(variablePair.Key, variablePair.Value, DocumentClassName));
            }

            return updatedVariables;
        }

        /// <summary>
        /// Runs the Page processes and return true if this document is not FixedPageLength
        /// </summary>
        /// <returns>Indicates whether to continue sequential page processing if there
        /// is an End Page Identification process.</returns>
        public virtual bool RunPageProcesses(RuntimePage page)
        {
            // With no page processes there is nothing to decide, so sequential processing
            // continues.
            if (!HasPageProcesses)
                return true;
            // Each page is stamped with the current context id before its processes run, so every
            // page of one document shares the same id.
            page.SetToken("_DocumentContextID_", DocumentContextID, false, false, true, false, false, null, null);
            using (RuntimeTrace.Create("PageProcessing", page.ID))
            {
                bool shouldContinueProcessing = RunProcesses(GetPageProcessingConfigName(), page, DocumentClassName);
                // Continuing is only reported when an End Page Identification process exists;
                // without one the result is always false.
                return HasEndPageProcesses && shouldContinueProcessing;
            }
        }

        /// <summary>
        /// Runs the Identification processes
        /// </summary>
        public virtual bool RunIdentificationProcesses(RuntimeItem item)
        {
            // A non-page item with identification processes yields false, so only pages can be
            // identified.
            bool result = false;
            if (HasIdentificationProcesses)
            {
                RuntimePage page = item as RuntimePage;
                if (page != null)
                    result = RunProcesses(GetIdentificationConfigName(), page, DocumentClassName);
            }
            else
                result = true;
            return result;
        }

        /// <summary>
        /// Generates a new guid for the page context id.
        /// </summary>
        protected void GenerateDocumentContextID()
        {
            DocumentContextID = System.Guid.NewGuid().ToString("D");
        }

        /// <summary>
        /// Process method to queue a single piece of data for processing.
        /// </summary>
        public virtual bool Process(RuntimeItem item) { return false; }

        #region Construction

        /// <summary>
        /// Returns if the xml string is not an empty container or an empty string.
        /// </summary>
        protected bool HasProcesses(string processXml)
        {
            // Null, empty or whitespace-only configuration means no processes.
            if (string.IsNullOrWhiteSpace(processXml)) return false;
            try
            {
                XElement root = XElement.Load(new StringReader(processXml));
                // A self-closing root such as <Processes/> holds no processes.
                if (root.IsEmpty)
                    return false;

                var processes = root.Elements();
                if (processes.Count() > 0)
                {
                    // True as soon as one child element has content or is not self-closing; a root
                    // whose children are all empty counts as none.
                    foreach (XElement process in processes)
                        if (!process.IsEmpty)
                            return true;
                }

                return false;
            }
            catch (System.Exception ex)
            {
                // Unparsable XML is reported and treated as having processes, so the configuration
                // is still loaded and its failure surfaces there instead of being silently
                // skipped.
                RaiseExceptionOccurredEvent(ex);
                return true;
            }
        }

        /// <summary>
        /// Registers the configurations that would be used in this document
        /// </summary>
        protected void LoadConfigurations(string idProcesses, string pageProcesses)
        {
            // Only configurations whose XML holds processes are registered, matching the names
            // later used by RunProcesses.
            if (HasIdentificationProcesses)
                LoadConfiguration(GetIdentificationConfigName(), idProcesses);
            if (HasPageProcesses)
                LoadConfiguration(GetPageProcessingConfigName(), pageProcesses);
        }

        #endregion

        /// <summary>
        /// Creates a Document from the pages queued and triggers the DocumentCreated event
        /// </summary>
        /// <returns>A <see cref="RuntimeDocument"/> containing the data from the queued pages.</returns>
        protected virtual RuntimeDocument CreateDocument(PageQueue pages, int pagesToDeque = 0)
        {
            RuntimeDocument doc = ConstructDocument(pages, pagesToDeque);
            // Messages from pages removed before this document was built are moved onto it and
            // then cleared, so each message is attached to exactly one document.
            if (removedPageMessages.Any())
            {
                doc.Messages.AddRange(removedPageMessages);
                removedPageMessages.Clear();
            }
            ApplyDocumentProperties(doc);
            return doc;
        }

        /// <summary>
        /// Creates a document from the result of processing a RuntimeDocument on a DocumentClass block.
        /// </summary>
        protected virtual RuntimeDocument CreateDocument(RuntimeDocument originalDocument)
        {
            // Only the electronic file is carried over; pages are not copied.
            RuntimeDocument doc = new RuntimeDocument();
            doc.ElectronicDocumentFile = originalDocument.ElectronicDocumentFile;
            this.RaiseDocumentCreatedEvent();
            ApplyDocumentProperties(doc);
            //copy over tokens from the queued document we did not do document property resolution on those.
            foreach (var token in originalDocument.GetTokens())
            {
                // Document properties are applied first, so on a key clash the resolved property
                // wins over the original token.
                if(!doc.ContainsToken(token.Key))
                    doc.SetToken(token.Key, token.Value, false, false, true, false, false, null, null);
            }

            return doc;
        }

        /// <summary>
        /// Determines if the completion of page processing indicates the start of
        /// a new document based on documentPageLength.
        /// </summary>
        protected bool CheckPageLengthCondition(RuntimePage page)
        {
            // When End Page results are bypassed, page length never closes a document.
            if (IgnoreEndIdentificationResult)
                return false;

            // With MaximumPages 3, pages numbered 3 or higher close the document; 0 means no fixed
            // length.
            return (MaximumPages != 0 && page.PageNumber >= MaximumPages);
        }

        /// <summary>
        /// Determines if the completed document is the beginning of an electronic document.
        /// </summary>
        protected bool IsElectronicDocument(RuntimeDocument document)
        {
            return !string.IsNullOrEmpty(document.ElectronicDocumentFile);
        }

        #region Private Methods

        private RuntimeDocument ConstructDocument(Queue<RuntimePage> pages, int pagesToDeque)
        {
            RuntimeDocument document = new RuntimeDocument();

            //Adding page tokens may overwrite the document level tokens that were read from the Image List file.
            //we will keep track of all the page level keys added and add the document level tokens that were not understood by Quickfield
            HashSet<string> pageTokenKeys = new HashSet<string>();

            if (pages != null && pages.Count > 0)
            {
                // Zero or a count above the queue size takes every queued page; e.g. 5 queued with
                // pagesToDeque 3 takes 3 and leaves 2.
                var pagesToRemove = pagesToDeque == 0 || pagesToDeque > pages.Count ? pages.Count : pagesToDeque;
                for (int i = 0; i < pagesToRemove; i++)
                {
                    RuntimePage page = pages.Dequeue();
                    // Pages are renumbered from 1 within the new document regardless of their
                    // earlier numbers.
                    page.PageNumber = i + 1;

                    //If this is the first page in a new document set the ElectronicDocumentFile
                    if (page.PageNumber == 1 && !string.IsNullOrEmpty(page.ElectronicFile))
                    {
                        document.ElectronicDocumentFile = page.ElectronicFile;
                    }

                    foreach (var token in page.GetInternalTokens())
                    {
                        // Keys are upper-cased so the later comparison with document tokens
                        // ignores case.
                        pageTokenKeys.Add(token.Name.ToUpper());
                    }

                    document.AddPage(page);
                }
            }

            //Copy over other tokens;
            if (this.queuedDocument != null)
            {
                // In single document processing the output keeps the id of the incoming document.
                if (this.IsSingleDocumentProcessing)
                    document.ID = this.queuedDocument.ID;

                foreach (var token in queuedDocument.GetTokens())
                {
                    // Page tokens take precedence; a queued document token is copied only when no
                    // page set a token with the same name.
                    if(!pageTokenKeys.Contains(token.Key.ToUpper()))
                    {
                        document.SetToken(token.Key, token.Value, false, true, false, false, false, null, null);
                    }
                }
            }

            RaiseDocumentCreatedEvent();
            return document;
        }

        /// <summary>
        /// Determines if any of the field values has a string that is considered unverified.
        /// the provided list of unverified tokens should not include the token delimiter.
        /// these are simple string matches and cannot be a concatenation of things
        /// e.g. $(field1$(field2))
        /// </summary>
        /// <param name="fieldValues">The field values to check</param>
        private bool HasUnverfiedToken(IEnumerable<object> fieldValues, IEnumerable<string> unverifiedTokens)
        {
            foreach (var tag in fieldValues)
            {
                if (tag is string)
                {
                    var token = tag as string;           
                    // Only exact string values are matched; non-string values and strings that
                    // merely contain a token name never count.
                    if (unverifiedTokens.Contains(token))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Applies the Information written in the data file to the completed document
        /// </summary>
        private void ApplyDocumentProperties(RuntimeDocument document)
        {
            //get unverified tokens so we can see if our tags or fields have unverified tokens on them.
            var unverifiedTokens = document.GetUnverifiedTokenNames();
            foreach (var field in this.Fields)
            {
                // Fields are written before the name, folder, template and volume so those values
                // see the field tokens already on the document.
                var tokenName = SR.CreateSystemFieldToken(field.Key);
                document.SetToken(tokenName, ResolveFieldTokens(document, field.Value), false, false, true, false, false, null, null);

                // Verification Status for this field decided by the state of tokens found, resolved? to be.
                if (HasUnverfiedToken(field.Value, unverifiedTokens))
                {
                    // e.g. field "Amount" gives the token "_FieldVerification.Amount_", set to
                    // false.
                    var fieldVerificationToken = string.Format("_FieldVerification.{0}_", field.Key);
                    document.SetToken(fieldVerificationToken, false, false, false, true, false, false, null, null);
                }
            }

            foreach (KeyValuePair<string, string> tag in Tags)
            {
                var tokenName = SR.CreateSystemTagToken(tag.Key);
                document.SetToken(tokenName, ResolveToken(document, tag.Value), false, false, true, false, false, null, null);
            }

            // The name is set before the "DocumentName" token so both hold the same value.
            document.Name = ResolveToken(document, DocumentName);
            document.SetToken("_DocumentClass_", DocumentClassName, false, false, true, false, false, null, null);
            document.SetToken("DocumentName", document.Name, false, false, true, false, false, null, null);
            document.SetToken("_Folder_", ResolveToken(document, Folder), false, false, true, false, false, null, null);
            document.SetToken("_Template_", ResolveToken(document, Template), false, false, true, false, false, null, null);
            document.SetToken("_Volume_", ResolveToken(document, Volume), false, false, true, false, false, null, null);
        }

        private string GetIdentificationConfigName()
        {
            return string.Format("Identification_{0}", DocumentClassName);
        }

        private string GetPageProcessingConfigName()
        {
            return string.Format("PageProcess_{0}", DocumentClassName);
        }
        #endregion

        private string ResolveToken(RuntimeDocument document, string data)
        {
            return data;
        }

        private List<object> ResolveFieldTokens(RuntimeDocument document, List<object> fieldValues)
        {
            return fieldValues;
        }

        internal static DocumentClassProcessingBlock CreateDocumentClassBlock(DocumentClassRuntimeConfiguration docClassConfig)
        {
            DocumentClassProcessingBlock block;
            // End Page Identification needs pages in order, so it forces the non-parallel block
            // even when parallelism is allowed.
            if (!docClassConfig.CanBeParallelized || docClassConfig.HasEndPageIdentification)
                block = new DocumentClassNonParallelProcessingBlock(docClassConfig);
            else if (docClassConfig.DocumentPageLength > 0)
                block = new FixedPageLengthDocumentClassBlock(docClassConfig);
                else
                block = new DocumentClassParallelProcessingBlock(docClassConfig);
            return block;
        }

    }
}
