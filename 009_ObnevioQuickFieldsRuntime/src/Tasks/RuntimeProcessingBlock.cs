/*
 * Wraps an internal dataflow pipeline as one propagator block that takes runtime items and yields
 * documents. Target calls are forwarded to start and source calls to end, and a subclass must
 * assign both in InitializeBlocks before use. The block also holds the item processor and runs
 * named configurations by exchanging files in OutputDirectory. Session variables and item tokens
 * are written to an XML token file, the processor is called, and messages, tokens, session
 * variables and new pages are read back from the files it reports. Events tell listeners about
 * created documents, processed pages, exceptions and updated variables.
 */
using Obnevio.QuickFields.Runtime.ComponentModel;
using Obnevio.QuickFields.Runtime.Test;
using QFProcessRunnerLib;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using System.Xml;

namespace Obnevio.QuickFields.Runtime.Tasks
{
    internal abstract class RuntimeProcessingBlock : IPropagatorBlock<RuntimeItem, RuntimeDocument>, IReceivableSourceBlock<RuntimeDocument>
    {
        /// <summary>
        /// Cached on the first construction in the process and shared by all instances.
        /// </summary>
        private static bool? isTest;
        protected ITargetBlock<RuntimeItem> start;
        protected IReceivableSourceBlock<RuntimeDocument> end;

        protected readonly IItemProcessor runtimeProcessor;

        public RuntimeProcessingBlock(string outputDirectory)
        {
            if (!isTest.HasValue)
            {
                try
                {
                    // Only the presence of the key matters, so any value, even "false", selects
                    // the test processor. A failure while reading the configuration selects the
                    // real processor.
                    isTest = ConfigurationManager.AppSettings["UseTestItemProcessor"] != null;
                }
                catch { isTest = false; }
            }

            if (isTest.Value)
            {
                runtimeProcessor = new TestItemProcessor();
            }
            else
            {
                // Creates the processor registered under processorGuid. The as cast leaves
                // runtimeProcessor null if the created object does not implement IItemProcessor.
                runtimeProcessor = Activator.CreateInstance(Type.GetTypeFromCLSID(processorGuid)) as IItemProcessor;
            }

            OutputDirectory = outputDirectory;
            // Session variables start empty. They are written into every token file and refreshed
            // from the token files the processor returns.
            Variables = new Dictionary<string, string>();
        }

        protected string OutputDirectory { get; private set; }
        /// <summary>
        /// Set by subclasses once their final documents have been posted.
        /// </summary>
        public bool IsCompleted { get; protected set; }

        public bool IsSingleDocumentProcessing { get; protected set; }

        public event EventHandler<DocumentCreatedEventArgs> DocumentCreated;
        public event EventHandler<PageProcessedEventArgs> PageProcessed;
        public event EventHandler<Exception> ExceptionOccurred;
        public event EventHandler<RuntimeVariables> VariablesUpdated;

        protected Dictionary<string, string> Variables { get; set; }

        private Dictionary<string, BlockPageCriteria> pageCriteria = new Dictionary<string, BlockPageCriteria>();

        /// <summary>
        /// Messages of pages the processor flagged for removal are appended here, so they stay in
        /// the block after the page is dropped.
        /// </summary>
        protected List<RuntimeMessage> removedPageMessages = new List<RuntimeMessage>();

        public abstract void InitializeBlocks();
        public abstract IEnumerable<RuntimeVariable> GetUpdatedVariables();

        /// <summary>
        /// Loads configuration XML into the processor under a name, at most once per name. Returns
        /// true only when a load was performed. Returns false when the XML is empty, the name is
        /// already loaded, or the load threw; a throw is also reported through the exception event.
        /// </summary>
        public virtual bool LoadConfiguration(string name, string configurationXml)
        {
            try
            {
                if (!string.IsNullOrEmpty(configurationXml) && !runtimeProcessor.IsConfigurationLoaded(name))
                {
                    runtimeProcessor.LoadConfiguration(name, configurationXml);
                    return true;
                }
            }
            catch (Exception ex)
            {
                RaiseExceptionOccurredEvent(ex);
            }

            return false;
        }

        /// <summary>
        /// Runs a configuration on a document's electronic file and returns the same document
        /// instance with the results added. A null document, or one without an electronic file, is
        /// returned untouched. Exceptions are reported rather than thrown.
        /// </summary>
        public virtual RuntimeDocument RunDocumentProcesses(string configurationName, RuntimeDocument document, string documentClass = null)
        {
            try
            {
                if (document == null || string.IsNullOrEmpty(document.ElectronicDocumentFile))
                {
                    return document;
                }

                // The processor reports what it produced as ProcessingResult flags. Each output
                // file below is read only when its flag is set and the file exists.
                var output = runtimeProcessor.ProcessElectronicDocument(
                    configurationName,
                    OutputDirectory,
                    document.ID,
                    document.ElectronicDocumentFile);

                if (output.HasFlag(ProcessingResult.HasMessages))
                {
                    // Document-level outputs are named by document ID alone; for example, ID "d1"
                    // gives d1.qfm for messages and d1.qft for tokens in OutputDirectory.
                    var messageFile = Path.Combine(OutputDirectory, string.Format("{0}.qfm", document.ID));
                    if (File.Exists(messageFile))
                    {
                        document.LoadMessagesFromFile(messageFile, documentClass);
                    }
                }

                // this is only for the Destination result
                if (output.HasFlag(ProcessingResult.HasTokens))
                {
                    var tokenFile = Path.Combine(OutputDirectory, string.Format("{0}.qft", document.ID));
                    if (File.Exists(tokenFile))
                    {
                        // save off the load tokens
                        List<RuntimeToken> loadedTokens = new List<RuntimeToken>(document.GetInternalTokens());
                        LoadTokensFromFile(tokenFile, document, documentClass);

                        // sets back the load tokens because the document processor
                        // doesn't possibly update tokens that it may have loaded.
                        // i.e. Document.FilePath could point to a local file,
                        // but if the file is not found, then the document processor wouldn't create the token, thus
                        // there will be no value for Document.FilePath in the process and so if we don't set it back, 
                        // the destinations will not have the original value, such as a network share path
                        foreach (var loadedToken in loadedTokens)
                        {
                            document.SetToken(loadedToken, false);
                        }
                    }
                }

                if (output.HasFlag(ProcessingResult.PagesCreated))
                {
                    bool hasText = output.HasFlag(ProcessingResult.HasText);

                    // creating new pages one at a time is expensive
                    // we can assume that there will be a page created for each text file
                    if (hasText)
                    {
                        // Matches every text file whose name starts with the document ID, such as
                        // "{id}1.txt" and "{id}2.txt", giving one new page per file in numeric
                        // suffix order.
                        var searchPage = $"{document.ID}*.txt";
                        var pageFiles = Directory.GetFiles(OutputDirectory, searchPage);
                        // Shorter paths sort first and equal lengths sort ordinally, so "d12.txt"
                        // comes after "d9.txt". A plain ordinal sort would put it first.
                        Array.Sort(pageFiles, (a, b) => a.Length != b.Length ? a.Length.CompareTo(b.Length) : string.CompareOrdinal(a, b));
                        foreach (var file in pageFiles)
                        {
                            var page = new RuntimePage();
                            // Each created page gets a fresh GUID as its ID, which RunProcesses
                            // then uses to name that page's own files.
                            page.ID = Guid.NewGuid().ToString();
                            page.TextFile = file;
                            document.AddPage(page);
                        }
                    }
                }

                // Page processes then run on every page the document holds, including pages it had
                // before this call.
                foreach (var page in document.Pages)
                {
                    RunProcesses(configurationName, page);
                }
            }
            catch (Exception ex)
            {
                RaiseExceptionOccurredEvent(ex);
            }

            return document;
        }

        /// <summary>
        /// Runs one configuration on one page through files. It fills in missing file names, writes
        /// tokens and session variables to the token file, calls the processor, then reads back
        /// messages and tokens and records the removal flag. Returns the CriteriaSatisfied flag, or
        /// false on any exception.
        /// </summary>
        protected virtual bool RunProcesses(string configurationName, RuntimePage page, string documentClass = null)
        {
            // The processor gets page 1 when the page has not been numbered yet (PageNumber 0).
            int pageNumber = page.PageNumber == 0 ? 1 : page.PageNumber;

            try
            {
                var tokenFile = GetTokenFilename(page.ID, configurationName);

                GenerateFilenames(page);

                // The token file must be written before ProcessPage, because its path is passed to
                // the processor as an input. Writing replaces any earlier file of that name.
                SaveTokensToFile(tokenFile, page);

                var output = runtimeProcessor.ProcessPage(
                    configurationName,
                    OutputDirectory,
                    page.ID,
                    pageNumber,
                    page.ImageFile,
                    page.TextFile,
                    page.LocationFile,
                    tokenFile,
                    page.AnnotationFile);

                if (output.HasFlag(ProcessingResult.HasMessages))
                {
                    var messageFile = GetMessageFilename(page.ID, configurationName);
                    if (File.Exists(messageFile))
                    {
                        page.LoadMessagesFromFile(messageFile, documentClass);
                    }
                }

                // if a session has no page processes
                // then the page token file doesn't get loaded
                // so the session page variables don't get updated with the page tokens
                // Bug #19227
                if (output.HasFlag(ProcessingResult.HasTokens) && File.Exists(tokenFile))
                {
                    LoadTokensFromFile(tokenFile, page, documentClass);
                }

                // Assigned on every call, so a later configuration that does not report removal
                // clears an earlier removal.
                page.RemovePage = output.HasFlag(ProcessingResult.PageRemoved);
                if (page.RemovePage)
                {
                    removedPageMessages.AddRange(page.Messages);
                }

                return output.HasFlag(ProcessingResult.CriteriaSatisfied);
            }
            catch (Exception ex)
            {
                RaiseExceptionOccurredEvent(ex);
            }

            return false;
        }

        #region IReceivableSourceBlock<RuntimeDocument> Methods
        public bool TryReceive(Predicate<RuntimeDocument> filter, out RuntimeDocument item)
        {
            // Receiving is served by end, so these calls take documents straight from the
            // subclass's output buffer.
            return end.TryReceive(filter, out item);
        }

        public bool TryReceiveAll(out IList<RuntimeDocument> items)
        {
            return end.TryReceiveAll(out items);
        }
        #endregion

        #region ISourceBlock<RuntimeDocument> Methods
        public IDisposable LinkTo(ITargetBlock<RuntimeDocument> target, DataflowLinkOptions linkOptions)
        {
            // Links, reservations and consumption all go to end, so linked targets deal with the
            // output buffer directly.
            return end.LinkTo(target, linkOptions);
        }

        bool ISourceBlock<RuntimeDocument>.ReserveMessage(DataflowMessageHeader messageHeader, ITargetBlock<RuntimeDocument> target)
        {
            return end.ReserveMessage(messageHeader, target);
        }

        RuntimeDocument ISourceBlock<RuntimeDocument>.ConsumeMessage(DataflowMessageHeader messageHeader, ITargetBlock<RuntimeDocument> target, out bool messageConsumed)
        {
            return end.ConsumeMessage(messageHeader, target, out messageConsumed);
        }

        void ISourceBlock<RuntimeDocument>.ReleaseReservation(DataflowMessageHeader messageHeader, ITargetBlock<RuntimeDocument> target)
        {
            end.ReleaseReservation(messageHeader, target);
        }
        #endregion

        #region ITargetBlock<RuntimeItem> Methods
        DataflowMessageStatus ITargetBlock<RuntimeItem>.OfferMessage(DataflowMessageHeader messageHeader, RuntimeItem messageValue, ISourceBlock<RuntimeItem> source, bool consumeToAccept)
        {
            // Offers go to start, which makes this block's input the first stage of the subclass
            // pipeline.
            return start.OfferMessage(messageHeader, messageValue, source, consumeToAccept);
        }
        #endregion

        /// <summary>
        /// In the document-class blocks, end completes only after their last documents are posted,
        /// so awaiting this covers all output.
        /// </summary>
        public Task Completion
        {
            get { return end.Completion; }
        }

        /// <summary>
        /// Complete and Fault act on start. Completion reaches end only through the pipeline's own
        /// continuations.
        /// </summary>
        public void Complete()
        {
            start.Complete();
        }

        public void Fault(Exception error)
        {
            start.Fault(error);
        }

        protected void RaiseDocumentCreatedEvent()
        {
            if (DocumentCreated != null)
            {
                DocumentCreated(this, new DocumentCreatedEventArgs());
            }
        }

        protected void RaisePageProcessedEvent()
        {
            if (PageProcessed != null)
            {
                PageProcessed(this, new PageProcessedEventArgs());
            }
        }

        /// <summary>
        /// Handlers receive the document class or session name as the sender, not this block, and
        /// null for any other subclass. Nothing is raised when there are no subscribers.
        /// </summary>
        protected void RaiseExceptionOccurredEvent(Exception e)
        {
            if (ExceptionOccurred != null)
            {
                string contextName = null;

                if (this is DocumentClassProcessingBlock)
                {
                    contextName = (this as DocumentClassProcessingBlock).DocumentClassName;
                }
                else if (this is SessionProcessingBlock)
                {
                    contextName = (this as SessionProcessingBlock).SessionName;
                }

                ExceptionOccurred(contextName, e);
            }
        }

        /// <summary>
        /// Subscribers receive the variables from GetUpdatedVariables tagged with the given context
        /// ID.
        /// </summary>
        protected virtual void RaiseUpdateVariablesEvent(string contextID)
        {
            if (VariablesUpdated != null)
            {
                VariablesUpdated(this, new RuntimeVariables(contextID, GetUpdatedVariables()));
            }
        }

        #region private members

        /// <summary>
        /// Only empty file names are filled in, so paths set by earlier steps are kept. Defaults go
        /// in OutputDirectory and are named by page ID.
        /// </summary>
        private void GenerateFilenames(RuntimePage page)
        {
            if (string.IsNullOrEmpty(page.AnnotationFile))
            {
                page.AnnotationFile = GenerateFilename(page.ID, "ann");
            }

            if (string.IsNullOrEmpty(page.LocationFile))
            {
                page.LocationFile = GenerateFilename(page.ID, "loc");
            }

            if (string.IsNullOrEmpty(page.TextFile))
            {
                page.TextFile = GenerateFilename(page.ID, "txt");
            }
        }

        private string GenerateFilename(string id, string extension)
        {
            // Example: ID "p1" with extension "txt" gives OutputDirectory\p1.txt.
            return Path.Combine(OutputDirectory, $"{id}.{extension}");
        }

        private string GetTokenFilename(string ID, string configuration)
        {
            // extensions are required to be either qft for tokens and qfm for messages
            // the filename must not contain any invalid filename characters
            // so configuration id 'Python processes' will produce a non-existent tokens file
            // this needs to be accounted for in the doc gen destinations and doc gen DLLs (QF13032)
            // for this release we are just going to remove any invalid filename characters
            var name = configuration;
            foreach (var invalidChar in Path.GetInvalidFileNameChars())
            {
                var index = name.IndexOf(invalidChar);
                if (index >= 0)
                {
                    name = name.Remove(index, 1);
                }
            }

            // Page-level files are named by page ID and configuration; for example, ID "p1" with
            // configuration "Main" gives p1_Main.qft.
            return Path.Combine(OutputDirectory, string.Format("{0}_{1}.qft", ID, name));
        }

        /// <summary>
        /// Builds the name the same way as GetTokenFilename, differing only in the .qfm extension,
        /// so both files of one run share a base name.
        /// </summary>
        private string GetMessageFilename(string ID, string configuration)
        {
            var name = configuration;
            foreach (var invalidChar in Path.GetInvalidFileNameChars())
            {
                var index = name.IndexOf(invalidChar);
                if (index >= 0)
                {
                    name = name.Remove(index, 1);
                }
            }
            return Path.Combine(OutputDirectory, string.Format("{0}_{1}.qfm", ID, name));
        }

        /// <summary>
        /// A missing file or empty name is ignored without error. Otherwise the item reads its
        /// tokens from the first Page element for a page or the first Document element for a
        /// document. Each Variable inside SessionVariables then overwrites the same-named entry in
        /// Variables.
        /// </summary>
        private void LoadTokensFromFile(string filename, RuntimeItem item, string documentClass)
        {
            if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreWhitespace = true;
                settings.IgnoreComments = true;
                // CheckCharacters is off, so characters that XML forbids do not stop the read.
                settings.CheckCharacters = false;
                var isPageToken = item is RuntimePage;
                using (XmlReader reader = XmlReader.Create(filename, settings))
                {
                    reader.ReadToFollowing(isPageToken ? "Page" : "Document");

                    item.ReadTokens(reader, documentClass, IsSingleDocumentProcessing);

                    if (reader.ReadToFollowing("SessionVariables") && !reader.IsEmptyElement)
                    {
                        reader.Read();
                        // ReadElementContentAsString moves past each Variable element. The loop
                        // therefore ends at the first node that is not a Variable, such as the
                        // closing SessionVariables tag.
                        while (reader.Name.Equals("Variable", StringComparison.InvariantCultureIgnoreCase))
                        {
                            var name = reader.GetAttribute("Name");
                            var value = reader.ReadElementContentAsString();
                            Variables[name] = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the file the processor reads. Context holds SessionVariables, with one Variable
        /// per session variable, followed by TokenManager, with one Token per internal token of the
        /// item carrying name, token type and data type attributes.
        /// </summary>
        private void SaveTokensToFile(string filename, RuntimeItem item)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.Encoding = Encoding.UTF8;
            settings.OmitXmlDeclaration = true;
            settings.ConformanceLevel = ConformanceLevel.Auto;
            using (XmlWriter writer = XmlWriter.Create(filename, settings))
            {
                writer.WriteStartElement("Context");
                writer.WriteStartElement("SessionVariables");

                foreach (var kv in Variables)
                {
                    writer.WriteStartElement("Variable");
                    writer.WriteAttributeString("Name", kv.Key);
                    writer.WriteString(kv.Value);
                    writer.WriteEndElement();
                }

                writer.WriteEndElement(); // SessionVariables

                writer.WriteStartElement("TokenManager");

                foreach (var token in item.GetInternalTokens())
                {
                    writer.WriteStartElement("Token");
                    writer.WriteAttributeString("Name", token.Name);
                    writer.WriteAttributeString("TokenType", item.GetTokenType(token).ToString(System.Globalization.CultureInfo.InvariantCulture));
                    // An empty data type is written as "Undefined".
                    writer.WriteAttributeString("DataType", string.IsNullOrEmpty(token.DataType) ? "Undefined" : token.DataType);

                    // Aggregated collection values get a Size attribute plus one Data child per
                    // non-null element; for example, a list of "a" and "b" gives Size="2" and two
                    // Data elements. Other tokens write their value as the element's content.
                    if (token.IsAggregatedToken)
                    {
                        if (token.Value is System.Collections.ICollection)
                        {
                            var collection = (System.Collections.ICollection)token.Value;
                            writer.WriteAttributeString("Size", collection.Count.ToString(System.Globalization.CultureInfo.InvariantCulture));
                            foreach (var value in collection)
                            {
                                if (value != null)
                                    writer.WriteElementString("Data", value.ToString());
                            }
                        }
                        else if (token.Value != null)
                        {
                            // this shouldn't happen.  all aggregated tokens should be collections.
                            writer.WriteElementString("Data", token.Value.ToString());
                        }
                    }
                    else
                    {
                        // WriteValue writes a typed value; a null value writes no content.
                        if (token.Value != null)
                            writer.WriteValue(token.Value);
                    }

                    writer.WriteEndElement();
                }

                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Reads the element as an integer and maps zero to false and anything else to true; for
        /// example, 0 gives "False" and 5 gives "True". Content that is not an integer makes the
        /// read throw.
        /// </summary>
        private string GetDataAsBoolean(XmlReader reader)
        {
            if (reader.ReadElementContentAsInt() != 0)
            {
                return true.ToString(System.Globalization.CultureInfo.CurrentCulture);
            }

            return false.ToString(System.Globalization.CultureInfo.CurrentCulture);
        }
        #endregion

        /// <summary>
        /// CLSID that the constructor passes to Type.GetTypeFromCLSID when the test processor is
        /// not selected.
        /// </summary>
        static Guid processorGuid = new Guid("{4A7CCBA4-AA0B-4F1D-BF18-579A40476715}");
    }
}
