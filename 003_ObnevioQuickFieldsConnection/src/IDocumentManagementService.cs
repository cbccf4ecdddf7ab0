namespace Obnevio.QuickFields.Connection
{
    using System.Collections.Generic;
    using Obnevio.QuickFields.Connection.Caching;
    using Obnevio.QuickFields.Connection.Models.Application;

    /// <summary>
    /// The document management service.
    /// </summary>
    public interface IDocumentManagementService
    {
        /// <summary>
        /// Checks the document existence.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <returns><c>true</c> if the document exists; otherwise <c>false</c>.</returns>
        bool CheckDocumentExistence(
            int documentId);

        /// <summary>
        /// Checks the document and page existence.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="pageNum">The page number.</param>
        /// <returns><c>true</c> if the document and page exists; otherwise <c>false</c>.</returns>
        bool CheckDocumentAndPageExistence(
            int documentId,
            int pageNum);

        /// <summary>
        /// Gets the documents.
        /// </summary>
        /// <returns>List of <see cref="Document"/>.</returns>
        [ApplicationCache(CacheKey.Documents)]
        IEnumerable<Document> GetAllDocuments();

        /// <summary>
        /// Gets all documents of batch.
        /// </summary>
        /// <param name="batchId">The batch identifier.</param>
        /// <returns>List of <see cref="Document"/>.</returns>
        IEnumerable<Document> GetBatchDocuments(string batchId);

        /// <summary>
        /// Gets the document.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <returns><see cref="Document"/>.</returns>
        Document GetDocument(
            int documentId);

        /// <summary>
        /// Gets the document denies.
        /// </summary>
        /// <param name="sid">The current user's SID.</param>
        /// <param name="qfGroups">The qf groups.</param>
        /// <returns>List of <see cref="AccessRight"/>.</returns>
        /// <remarks><para>Once a query is made, a cache of the query is stored for a duration of the cache. </para></remarks>
        IEnumerable<AccessRight> GetDocumentDenies(
            string sid,
            IEnumerable<int> qfGroups);

        /// <summary>
        /// Adds the document.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <returns><see cref="Document"/>.</returns>
        [ApplicationCache(CacheKey.Documents, true)]
        Document AddDocument(
            Document document);

        /// <summary>
        /// Deletes the document.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <returns><c>true</c> if deleted; otherwise, <c>false</c>.</returns>
        [ApplicationCache(CacheKey.Documents, true)]
        bool DeleteDocument(
            int documentId);

        /// <summary>
        /// Updates the document.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <returns><c>true</c> if updated; otherwise, <c>false</c>.</returns>
        [ApplicationCache(CacheKey.Documents, true)]
        bool UpdateDocument(
            Document document);

        /// <summary>
        /// Updates the state of the document.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="state">The state.</param>
        /// <param name="currentState">The current state.</param>
        /// <returns><c>true</c> if updated; otherwise, <c>false</c>.</returns>
        bool UpdateDocumentState(
            int documentId,
            DocumentApprovalState state,
            DocumentApprovalState? currentState = null);

        /// <summary>
        /// Gets the document electronic file.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <returns>
        /// <see cref="ContentStream"/>.
        /// </returns>
        ContentStream GetDocumentElectronicFile(
            int documentId);

        /// <summary>
        /// Gets the document electronic file by version number.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="versionNumber">The version number.</param>
        /// <returns><see cref="ContentStream"/>.</returns>
        ContentStream GetDocumentElectronicFileByVersionNumber(
            int documentId,
            int versionNumber);

        /// <summary>
        /// Adds the document electronic file.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="fileStream">The file stream.</param>
        /// <param name="userSid">The current user's SID.</param>
        /// <returns><see cref="AppStatus"/>.</returns>
        [ApplicationCache(CacheKey.Documents, true)]
        AppStatus AddDocumentElectronicFile(
            int documentId,
            ContentStream fileStream,
            string userSid);

        /// <summary>
        /// Deletes the document electronic file.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="userSid">The current user's SID.</param>
        /// <returns><c>true</c> if deleted; otherwise, <c>false</c>.</returns>
        [ApplicationCache(CacheKey.Documents, true)]
        bool DeleteDocumentElectronicFile(
            int documentId,
            string userSid);

        /// <summary>
        /// Updates the document electronic file.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="fileStream">The file stream.</param>
        /// <param name="userSid">The current user's SID.</param>
        /// <returns><c>true</c> if updated; otherwise, <c>false</c>.</returns>
        [ApplicationCache(CacheKey.Documents, true)]
        bool UpdateDocumentElectronicFile(
            int documentId,
            ContentStream fileStream,
            string userSid);

        /// <summary>
        /// Adds the document access right.
        /// </summary>
        /// <param name="accessRight">The access right.</param>
        /// <returns><see cref="AccessRight"/>.</returns>
        AccessRight AddDocumentAccessRight(
            AccessRight accessRight);

        /// <summary>
        /// Gets the document access right.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="accessRightId">The access right identifier.</param>
        /// <returns><see cref="AccessRight"/>.</returns>
        AccessRight GetDocumentAccessRight(
            int documentId,
            int accessRightId);

        /// <summary>
        /// Gets the document access rights.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <returns>List of <see cref="AccessRight"/>.</returns>
        IEnumerable<AccessRight> GetDocumentAccessRights(
            int documentId);

        /// <summary>
        /// Gets the document field values.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <returns>List of <see cref="FieldValue"/>.</returns>
        IEnumerable<FieldValue> GetDocumentFieldValues(
            int documentId);

        /// <summary>
        /// Gets the document tag values.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <returns>List of <see cref="TagValue"/>.</returns>
        IEnumerable<TagValue> GetDocumentTagValues(
            int documentId);

        /// <summary>
        /// Gets the document versions.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <returns>List of <see cref="Version"/>.</returns>
        IEnumerable<Version> GetDocumentVersions(
            int documentId);

        /// <summary>
        /// Gets the document version number.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="versionNumber">The version number.</param>
        /// <returns><see cref="Version"/>.</returns>
        Version GetDocumentVersionByVersionNumber(
            int documentId,
            int versionNumber);

        /// <summary>
        /// Updates the document access right.
        /// </summary>
        /// <param name="accessRight">The access right.</param>
        /// <returns><c>true</c> if updated; otherwise, <c>false</c>.</returns>
        bool UpdateDocumentAccessRight(
            AccessRight accessRight);

        /// <summary>
        /// Deletes the document access right.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="accessRightId">The access right identifier.</param>
        /// <returns><c>true</c> if deleted; otherwise, <c>false</c>.</returns>
        bool DeleteDocumentAccessRight(
            int documentId,
            int accessRightId);

        /// <summary>
        /// Gets the document metadata.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="metadataName">Name of the metadata.</param>
        /// <returns><see cref="Metadata"/>.</returns>
        Metadata GetDocumentMetadata(
            int documentId,
            string metadataName);

        /// <summary>
        /// Gets the document metadata by version number.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="metadataName">Name of the metadata.</param>
        /// <param name="versionNumber">The version number.</param>
        /// <returns><see cref="Metadata"/>.</returns>
        Metadata GetDocumentMetadataByVersionNumber(
            int documentId,
            string metadataName,
            int versionNumber);

        /// <summary>
        /// Gets the document metadata information.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <returns>List of <see cref="Metadata"/>.</returns>
        IEnumerable<Metadata> GetDocumentMetadataInfo(
            int documentId);

        /// <summary>
        /// Gets the document metadata information by version number.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="versionNumber">The version number.</param>
        /// <returns>List of <see cref="Metadata"/>.</returns>
        IEnumerable<Metadata> GetDocumentMetadataInfoByVersionNumber(
            int documentId,
            int versionNumber);

        /// <summary>
        /// Adds the document metadata.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="metadata">The metadata.</param>
        /// <param name="userSid">Still valid SID of the current user.</param>
        /// <returns><see cref="Metadata"/>.</returns>
        [ApplicationCache(CacheKey.Documents, true)]
        Metadata AddDocumentMetadata(
            int documentId,
            Metadata metadata,
            string userSid);

        /// <summary>
        /// Updates the document metadata.
        /// </summary>
        /// <param name="modifierSid">Still valid SID of the current user.</param>
        /// <param name="metadata">The metadata.</param>
        /// <returns><c>true</c> if updated; otherwise, <c>false</c>.</returns>
        [ApplicationCache(CacheKey.Documents, true)]
        bool UpdateDocumentMetadata(
            string modifierSid,
            Metadata metadata);

        /// <summary>
        /// Deletes the document metadata.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="metadataName">Name of the metadata.</param>
        /// <param name="userSid">Still valid SID of the current user.</param>
        /// <returns><c>true</c> if deleted; otherwise, <c>false</c>.</returns>
        [ApplicationCache(CacheKey.Documents, true)]
        bool DeleteDocumentMetadata(
            int documentId,
            string metadataName,
            string userSid);

        /// <summary>
        /// Find documents using search query
        /// </summary>
        /// <param name="query">The search query</param>
        /// <param name="options">options for the search query</param>
        /// <returns>A list of search results</returns>
        IEnumerable<DocumentSearchResult> FindDocuments(string query, DocumentSearchOptions options);

        /// <summary>
        /// Moves the document pages.
        /// </summary>
        /// <param name="sourceDocumentId">
        /// The source document identifier.
        /// </param>
        /// <param name="sourcePages">
        /// The source pages.
        /// </param>
        /// <param name="targetDocumentId">
        /// The target document identifier.
        /// </param>
        /// <param name="insertBeforePageNumber">
        /// The insert before page number.
        /// </param>
        /// <returns>
        /// <see cref="Document"/>.
        /// </returns>
        [ApplicationCache(CacheKey.Documents, true)]
        Document MoveDocumentPages(
            int sourceDocumentId,
            string sourcePages,
            int targetDocumentId,
            int insertBeforePageNumber);

        /// <summary>
        /// Gets the document reviewers.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <returns>List of <see cref="Reviewer"/>.</returns>
        IEnumerable<Reviewer> GetDocumentReviewers(int documentId);

        /// <summary>
        /// Gets the pending document reviewers.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <returns>List of <see cref="Reviewer"/>.</returns>
        IEnumerable<Reviewer> GetPendingDocumentReviewers(int documentId);
    }
}
