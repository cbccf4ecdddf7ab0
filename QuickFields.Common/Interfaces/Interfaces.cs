using System;
using System.Collections.Generic;
using System.Security;
using System.Threading.Tasks;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Connection;
using User = Obnevio.QuickFields.Connection.Models.Rest.User;
using Obnevio.QuickFields.Models;

namespace Obnevio.QuickFields.Interfaces
{
    /// <summary>
    /// Runs the captured pages and documents through the session runtime (013 ProcessingService).
    /// </summary>
    public interface IProcessingService
    {
        int GetProcessingSpeed();

        int GetProcessedPages();

        int GetProcessedDocuments();

        void LoadConfiguration(IEnumerable<ConfigurationData> configurations);

        void ProcessDocuments(DocumentClassConfiguration config, IEnumerable<Document> documents);

        void ProcessPage(DocumentClassConfiguration documentClassConfig, Page page);

        void Start();

        void Pause();

        void Stop(bool discardQueuedItems);
    }

    public interface IPageReprocessingService
    {
        void RotatePage(Page page, int degree);
    }

    /// <summary>
    /// A field process a field takes part in; ShowIcons asks the UI to mark the field.
    /// </summary>
    public class FieldProcessInfo
    {
        public FieldProcessInfo(string name, bool showIcons)
        {
            Name = name;
            ShowIcons = showIcons;
        }

        public string Name { get; private set; }

        public bool ShowIcons { get; private set; }
    }

    /// <summary>
    /// What a field process decided for one field: its new value, whether it is verified, and
    /// whether its value is to be cleared.
    /// </summary>
    public class ProcessFieldResult
    {
        public ProcessFieldResult(Field field, bool isVerificationProcess, bool isVerified, bool clearValue)
        {
            Field = field;
            IsVerificationProcess = isVerificationProcess;
            IsVerified = isVerified;
            ClearValue = clearValue;
        }

        public Field Field { get; private set; }

        public bool IsVerificationProcess { get; private set; }

        public bool IsVerified { get; private set; }

        public bool ClearValue { get; private set; }
    }

    /// <summary>
    /// Runs the field processes (database lookups and verifications) of the document classes.
    /// </summary>
    public interface IFieldProcessingService
    {
        void LoadProcesses(string documentClass, string configurationXml);

        bool IsConfigured(string documentClass);

        bool IsLookupField(string documentClass, string fieldName, out IEnumerable<FieldProcessInfo> monitoringProcesses);

        bool IsOutputField(string documentClass, string fieldName, out IEnumerable<FieldProcessInfo> outputProcesses);

        bool IsVerifiedField(string documentClass, string fieldName, out IEnumerable<FieldProcessInfo> verificationProcesses);

        List<ProcessFieldResult> ProcessField(string documentClass, Field field, IDictionary<string, object> tokens, bool isNewDocument);

        List<ProcessFieldResult> ProcessFields(string documentClass, IEnumerable<Field> fields, IDictionary<string, object> tokens, bool isNewDocument);
    }

    /// <summary>
    /// A batch: the documents captured in one run of an application configuration.
    /// </summary>
    public class Batch
    {
        public string ApplicationConfigurationID { get; set; }

        public DateTime CreationDate { get; set; }
    }

    /// <summary>
    /// The batches on this machine and the folders their documents and processing output are in.
    /// </summary>
    public interface IBatchService
    {
        string CurrentBatchID { get; }

        /// <summary>
        /// The folder the runtime writes the current batch's page and token files to.
        /// </summary>
        string OutputDirectory { get; }

        string GenerateBatchItemID();

        bool HasDocuments(string applicationConfigurationID);

        string[] GetDocumentDirectories(string applicationConfigurationID);

        string GetDocumentsDirectory(string batchID);

        IEnumerable<Batch> GetBatches();

        DateTime GetLatestBatchCreationDate(string applicationConfigurationID);
    }

    public interface IApplicationManagementService
    {
        ApplicationConfiguration GetCurrentApplicationConfiguration();

        /// <param name="isSave">True when the current configuration was only saved under another identity (it stays open).</param>
        void SetCurrentApplicationConfiguration(ApplicationConfiguration configuration, bool isSave);

        /// <summary>
        /// The loaded data of the current configuration's processing configurations.
        /// </summary>
        IEnumerable<ConfigurationData> GetCurrentProcessingConfiguration();

        Task<bool> IsProcessingConfigurationModified();
    }

    /// <summary>
    /// The configurations kept on the server (sessions, document classes) or locally (workspaces).
    /// </summary>
    public interface IConfigurationService
    {
        Task<IList<ConfigurationItem>> GetConfigurationItemsAsync(ConfigurationType configurationType);

        Task<ConfigurationData> GetConfigurationDataAsync(ConfigurationItem item);

        Task<byte[]> GetItemSampleImageThumbanil(ConfigurationItem item);

        Task<bool> IsDocumentClassesModified();

        Task<bool> IsSessionsModified();
    }

    /// <summary>
    /// Post-processing of documents whose class has post-processes.
    /// </summary>
    public interface IDocumentProcessingService
    {
        void AddToPostProcessingQueue(DocumentClassConfiguration documentClassConfiguration, Document document);

        /// <summary>
        /// Runs the post-processes now (when the document is stored) and returns the processed document.
        /// </summary>
        Document RunPostProcesses(DocumentClassConfiguration documentClassConfiguration, Document document);
    }

    /// <summary>
    /// The storage service needs credentials for a repository connection: the handler fills in the
    /// secure connection string, or cancels.
    /// </summary>
    public class CredentialsRequestedArgs : EventArgs
    {
        public CredentialsRequestedArgs(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; private set; }

        public SecureString SecureConnectionResult { get; set; }

        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Stores documents in the repository.
    /// </summary>
    public interface IStorageService
    {
        event EventHandler<CredentialsRequestedArgs> CredentialsRequested;

        void Store(Document document);

        Task StoreAll(IEnumerable<Document> documents);
    }

    /// <summary>
    /// The user signed in to the Quick Fields server (null: nobody).
    /// </summary>
    public interface IAccountService
    {
        User GetCurrentUser();

        /// <summary>
        /// Signs in to the server as the given user, or with the Windows account for an empty name;
        /// false when the server refuses.
        /// </summary>
        Task<bool> SetCurrentUser(string userName, SecureString password);
    }

    public interface ILicenseService
    {
        IApplicationLicense GetApplicationLicense();
    }

    public interface IValidationError
    {
        string Source { get; }

        int ErrorCode { get; }

        string ErrorContent { get; }

        bool IsWarning { get; }
    }

    /// <summary>
    /// Checks documents' names, storage paths and field values.
    /// </summary>
    public interface IDocumentValidationService
    {
        void Validate(Document document, IEnumerable<FieldDefinition> fieldDefinitions, List<string> templateRequiredFields);

        IEnumerable<IValidationError> ValidateDocumentName(string documentName);

        IEnumerable<IValidationError> ValidateDocumentPath(string documentPath);

        IEnumerable<IValidationError> ValidateDocumentPathPart(string documentPathPart);

        IEnumerable<IValidationError> ValidateField(FieldDefinition definition, object fieldValues, bool isRequiredByTemplate = false, bool isDynamicField = false, IEnumerable<string> dynamicListValues = null);
    }

    /// <summary>
    /// The result of checking one field value against its definition.
    /// </summary>
    public class FieldValidationResult
    {
        public FieldValidationResult(IEnumerable<IValidationError> validationErrors)
        {
            ValidationErrors = validationErrors;
        }

        public IEnumerable<IValidationError> ValidationErrors { get; private set; }
    }

    public interface IFieldValidationService
    {
        FieldValidationResult ValidateFieldValue(FieldDefinition definition, bool isDynamicField, IEnumerable<string> dynamicListValues, object value);
    }

    /// <summary>
    /// The local store of captured documents that are not stored yet.
    /// </summary>
    public interface ILocalDocumentService
    {
        void LoadDocumentsAsync(string applicationConfigurationID);

        void AddDocument(Document document);

        bool RemoveDocument(Document document);

        bool UpdateDocument(Document document);

        int GetDocumentCount(string applicationConfigurationID);

        object ClipboardDataSource { get; set; }

        ViewModels.ObservableCollectionEx<object> ClipboardData { get; }
    }

    public class DocumentSelectionEventArgs : EventArgs
    {
        public DocumentSelectionEventArgs(IEnumerable<Document> selectedDocuments, IEnumerable<Document> previousDocuments, IEnumerable<Document> addedDocuments, string source)
        {
            SelectedDocuments = selectedDocuments;
            PreviousDocuments = previousDocuments;
            AddedItems = addedDocuments;
            Source = source;
        }

        public IEnumerable<Document> SelectedDocuments { get; private set; }

        public IEnumerable<Document> PreviousDocuments { get; private set; }

        public IEnumerable<Document> AddedItems { get; private set; }

        public string Source { get; private set; }
    }

    public class PageSelectionEventArgs : EventArgs
    {
        public PageSelectionEventArgs(Document document, IEnumerable<Page> selectedPages, Document previousDocument, IEnumerable<Page> previousPages, string source)
        {
            Document = document;
            SelectedPages = selectedPages;
            PreviousDocument = previousDocument;
            PreviousPages = previousPages;
            Source = source;
        }

        public Document Document { get; private set; }

        public IEnumerable<Page> SelectedPages { get; private set; }

        public Document PreviousDocument { get; private set; }

        public IEnumerable<Page> PreviousPages { get; private set; }

        public string Source { get; private set; }
    }

    public interface IDocumentSelectionService
    {
        event EventHandler<DocumentSelectionEventArgs> DocumentSelectionChanged;

        event EventHandler<PageSelectionEventArgs> PageSelectionChanged;

        IEnumerable<Document> SelectedDocuments { get; }

        int SelectedDocumentsCount { get; }

        Document DocumentWithSelectedPages { get; }

        IEnumerable<Page> SelectedPages { get; }

        int SelectedPagesCount { get; }

        void SelectDocuments(IEnumerable<Document> documentsToSelect, string source);

        void SelectPages(Document document, IEnumerable<Page> pagesToSelect, string source);

        void ReplaceDocumentReference(Document oldDocument, Document newDocument);
    }

    public interface IMessageLogService
    {
        Task<IEnumerable<LogMessage>> GetDocumentMessagesAsync(Document document);

        BatchLogSummary GetBatchSummary(IEnumerable<Document> batchDocuments);
    }
}
