namespace Obnevio.QuickFields.Connection
{
    using System.Collections.Generic;
    using System.IO;
    using Obnevio.QuickFields.Connection.Caching;
    using Obnevio.QuickFields.Connection.Models.Application;
    using Version = Obnevio.QuickFields.Connection.Models.Application.Version;

    /// <summary>
    /// Document Class Service Interface.
    /// </summary>
    public interface IDocumentClassService
    {
        /// <summary>
        /// Gets the document classes.
        /// </summary>
        /// <returns>List of <see cref="DocumentClass"/>.</returns>
        [ApplicationCache(CacheKey.DocumentClasses)]
        IEnumerable<DocumentClass> GetAllDocumentClasses();

        /// <summary>
        /// Gets the document class denies.
        /// </summary>
        /// <param name="sid">The current user's SID.</param>
        /// <param name="qfGroups">The qfGroups.</param>
        /// <returns>List of <see cref="AccessRight"/>.</returns>
        /// <remarks><para>Once a query is made, a cache of the query is stored for a duration of the cache. </para></remarks>
        IEnumerable<AccessRight> GetDocumentClassDenies(
            string sid,
            IEnumerable<int> qfGroups);

        /// <summary>
        /// Gets the document class.
        /// </summary>
        /// <param name="documentClassId">The document identifier.</param>
        /// <returns><see cref="DocumentClass"/>.</returns>
        DocumentClass GetDocumentClass(int documentClassId);

        /// <summary>
        /// Gets the document class by document class name.
        /// </summary>
        /// <param name="documentClassName">The document class name.</param>
        /// <returns><see cref="DocumentClass"/>.</returns>
        DocumentClass GetDocumentClassByName(string documentClassName);

        /// <summary>
        /// Generate an unused document class name based on a prefix, and optionally, the name of an associated session.
        /// </summary>
        /// <param name="namePrefix">The document class name prefix to check against.</param>
        /// <param name="sessionName">The name of the associated session.</param>
        /// <returns>An unique document class name, or an empty string if one can't be generated.</returns>
        string GetSuggestedDocumentClassName(string namePrefix, string sessionName);

        /// <summary>
        /// Gets the document classes by session identifier.
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <returns>List of <see cref="DocumentClass"/>.</returns>
        IEnumerable<DocumentClass> GetDocumentClassesBySessionId(int sessionId);

        /// <summary>
        /// Gets the document class metadata information.
        /// </summary>
        /// <param name="documentClassId">
        /// The current document class identifier.
        /// </param>
        /// <returns>
        /// A list of <see cref="Metadata"/>.
        /// </returns>
        IEnumerable<Metadata> GetDocumentClassMetadataInfo(int documentClassId);

        /// <summary>
        /// Gets the document class metadata.
        /// </summary>
        /// <param name="documentClassId">The document identifier.</param>
        /// <param name="metadataName">Name of the metadata.</param>
        /// <returns>An instance of <see cref="Metadata"/>.</returns>
        Metadata GetDocumentClassMetadata(int documentClassId, string metadataName);

        /// <summary>
        /// Gets the document class data by version number.
        /// </summary>
        /// <param name="documentClassId">
        /// The current document class identifier.
        /// </param>
        /// <param name="stream">
        /// The <see cref="Stream"/> object being rendered.
        /// </param>
        /// <param name="versionNumber">
        /// An optional version number of the document class.
        /// </param>
        /// <returns>
        /// The QuickFields Navigator Data
        /// for the provided <paramref name="documentClassId"/>
        /// and <paramref name="versionNumber"/>.
        /// </returns>
        string GetDocumentClassDataByVersionNumber(int documentClassId, Stream stream, int versionNumber = 0);

        /// <summary>
        /// Adds the document class.
        /// </summary>
        /// <param name="bytes">The bytes.</param>
        /// <param name="sid">The current user's SID.</param>
        /// <param name="userName">The current user's username.</param>
        /// <param name="documentClassName">The document class name.</param>
        /// <param name="resolveName">If the document class name should be resolved.</param>
        /// <returns><see cref="DocumentClass"/>.</returns>
        [ApplicationCache(CacheKey.DocumentClasses, true)]
        DocumentClass AddDocumentClass(byte[] bytes, string sid, string userName, string documentClassName, bool resolveName);

        /// <summary>
        /// Adds a document class associated to a session.
        /// </summary>
        /// <param name="bytes">The bytes.</param>
        /// <param name="sid">The current user's SID.</param>
        /// <param name="userName">The current user's username.</param>
        /// <param name="documentClassName">The document class name.</param>
        /// <param name="sessionId">The session identifier to be associated with.</param>
        /// <param name="resolveName">If the document class name should be resolved.</param>
        /// <returns><see cref="DocumentClass"/>.</returns>
        [ApplicationCache(CacheKey.DocumentClasses, true)]
        DocumentClass AddSessionDocumentClass(
            byte[] bytes,
            string sid,
            string userName,
            string documentClassName,
            int sessionId,
            bool resolveName);

        /// <summary>
        /// Adds the document class metadata.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        /// <returns><see cref="Metadata"/>.</returns>
        [ApplicationCache(CacheKey.DocumentClasses, true)]
        Metadata AddDocumentClassMetadata(Metadata metadata);

        /// <summary>
        /// Updates the document class.
        /// </summary>
        /// <param name="documentClass">The document class.</param>
        /// <returns><c>true</c> if updated; otherwise <c>false</c>.</returns>
        [ApplicationCache(CacheKey.DocumentClasses, true)]
        bool UpdateDocumentClass(DocumentClass documentClass);

        /// <summary>
        /// Updates the document class metadata.
        /// </summary>
        /// <param name="sid">The current user's SID.</param>
        /// <param name="metadata">The metadata.</param>
        /// <param name="isNewVersion">If <c>true</c>, this is a new version.</param>
        /// <returns><c>true</c> if updated; otherwise <c>false</c>.</returns>
        [ApplicationCache(CacheKey.DocumentClasses, true)]
        bool UpdateDocumentClassMetadata(string sid, Metadata metadata, bool isNewVersion);

        /// <summary>
        /// Updates the document class metadata list.
        /// </summary>
        /// <param name="documentClassId">The document class identifier.</param>
        /// <param name="sid">The still active SID of the current user.</param>
        /// <param name="metadataList">The metadata list.</param>
        /// <param name="isNewVersion">If <c>true</c>, this is a new version.</param>
        /// <returns><c>true</c> if updated; otherwise <c>false</c>.</returns>
        [ApplicationCache(CacheKey.DocumentClasses, true)]
        bool UpdateDocumentClassMetadataList(
            int documentClassId,
            string sid,
            IList<Metadata> metadataList,
            bool isNewVersion);

        /// <summary>
        /// Updates the document class link associated with a session.
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="documentClassId">The document class identifier.</param>
        /// <returns><see cref="AppStatus"/>.</returns>
        AppStatus UpdateSessionDocumentClassLink(int sessionId, int documentClassId);

        /// <summary>
        /// Updates the document class data.
        /// </summary>
        /// <param name="documentClassId">The document class identifier.</param>
        /// <param name="sid">The current user's SID.</param>
        /// <param name="userName">The current user's username.</param>
        /// <param name="bytes">The bytes.</param>
        /// <param name="documentClassName">The document class name.</param>
        /// <param name="resolveName">If the document class name should be resolved.</param>
        /// <returns><see cref="AppStatus"/>.</returns>
        [ApplicationCache(CacheKey.DocumentClasses, true)]
        AppStatus UpdateDocumentClassData(
            int documentClassId,
            string sid,
            string userName,
            byte[] bytes,
            out string documentClassName,
            bool resolveName);

        /// <summary>
        /// Deletes the document class.
        /// </summary>
        /// <param name="documentClassId">The document class identifier.</param>
        /// <returns><c>true</c> if deleted; otherwise <c>false</c>.</returns>
        [ApplicationCache(CacheKey.DocumentClasses, true)]
        bool DeleteDocumentClass(int documentClassId);

        /// <summary>
        /// Deletes the document class link associated with a document class.
        /// </summary>
        /// <param name="documentClassId">The document class identifier.</param>
        /// <returns><c>true</c> if deleted; otherwise <c>false</c>.</returns>
        /// <remarks><para>This method is not cached because it affects multiple object types.</para></remarks>
        bool DeleteDocumentClassLinkByDocumentClassId(int documentClassId);

        /// <summary>
        /// Deletes the session document class link.
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="documentClassId">The document class identifier.</param>
        /// <returns><c>true</c> if deleted; otherwise <c>false</c>.</returns>
        /// <remarks><para>This method is not cached because it affects multiple object types.</para></remarks>
        bool DeleteSessionDocumentClassLink(int sessionId, int documentClassId);

        /// <summary>
        /// Adds the document class access right.
        /// </summary>
        /// <param name="accessRight">The access right.</param>
        /// <returns><see cref="AccessRight"/>.</returns>
        AccessRight AddDocumentClassAccessRight(AccessRight accessRight);

        /// <summary>
        /// Gets the document class access rights.
        /// </summary>
        /// <param name="documentClassId">The document class identifier.</param>
        /// <returns>List of <see cref="AccessRight"/>.</returns>
        IEnumerable<AccessRight> GetDocumentClassAccessRights(int documentClassId);

        /// <summary>
        /// Gets the document class access right.
        /// </summary>
        /// <param name="documentClassId">The document identifier.</param>
        /// <param name="accessRightId">The access right identifier.</param>
        /// <returns><see cref="AccessRight"/>.</returns>
        AccessRight GetDocumentClassAccessRight(int documentClassId, int accessRightId);

        /// <summary>
        /// Updates the document class access right.
        /// </summary>
        /// <param name="accessRight">The access right.</param>
        /// <returns><c>true</c> if updated; otherwise <c>false</c>.</returns>
        bool UpdateDocumentClassAccessRight(AccessRight accessRight);

        /// <summary>
        /// Deletes the document class access right.
        /// </summary>
        /// <param name="documentClassId">The document class identifier.</param>
        /// <param name="accessRightId">The access right identifier.</param>
        /// <returns><c>true</c> if deleted; otherwise <c>false</c>.</returns>
        bool DeleteDocumentClassAccessRight(int documentClassId, int accessRightId);

        /// <summary>
        /// Gets the document class versions.
        /// </summary>
        /// <param name="documentClassId">The document class identifier.</param>
        /// <returns>List of <see cref="Version"/>.</returns>
        IEnumerable<Version> GetDocumentClassVersions(int documentClassId);

        /// <summary>
        /// Gets the document class version number.
        /// </summary>
        /// <param name="documentClassId">The document class identifier.</param>
        /// <param name="versionNumber">The version number.</param>
        /// <returns><see cref="Version"/>.</returns>
        Version GetDocumentClassVersionByVersionNumber(int documentClassId, int versionNumber);

        /// <summary>
        /// Updates the document class version.
        /// </summary>
        /// <param name="version">The version.</param>
        /// <returns><c>true</c> if updated; otherwise <c>false</c>.</returns>
        [ApplicationCache(CacheKey.DocumentClasses, true)]
        bool UpdateDocumentClassVersion(Version version);

        /// <summary>
        /// Restores the document class version.
        /// </summary>
        /// <param name="sid">The current user's SID.</param>
        /// <param name="userName">The current user's username.</param>
        /// <param name="documentClassId">The document class identifier.</param>
        /// <param name="version">Instance of <see cref="Version"/>.</param>
        /// <returns><see cref="Version"/>.</returns>
        [ApplicationCache(CacheKey.DocumentClasses, true)]
        Version RestoreDocumentClassVersion(string sid, string userName, int documentClassId, Version version);

        /// <summary>
        /// Deletes the document class children.
        /// </summary>
        /// <param name="documentClassId">The document class identifier.</param>
        /// <returns><c>true</c> if deleted; otherwise <c>false</c>.</returns>
        [ApplicationCache(CacheKey.DocumentClasses, true)]
        bool DeleteDocumentClassChildren(int documentClassId);

        /// <summary>
        /// Adds the document class reviewer.
        /// </summary>
        /// <param name="reviewer">The reviewer.</param>
        /// <returns><see cref="Reviewer"/>.</returns>
        Reviewer AddDocumentClassReviewer(Reviewer reviewer);

        /// <summary>
        /// Gets the document class reviewers.
        /// </summary>
        /// <param name="documentClassId">The document class identifier.</param>
        /// <returns>List of <see cref="Reviewer"/>.</returns>
        IEnumerable<Reviewer> GetDocumentClassReviewers(int documentClassId);

        /// <summary>
        /// Deletes the document class reviewer.
        /// </summary>
        /// <param name="documentClassId">The document class identifier.</param>
        /// <param name="reviewerId">The reviewer identifier.</param>
        /// <returns><c>true</c> if deleted; otherwise <c>false</c>.</returns>
        bool DeleteDocumentClassReviewer(int documentClassId, int reviewerId);

        /// <summary>
        /// Gets the document class reviewer by user identifier.
        /// </summary>
        /// <param name="documentClassId">The document class identifier.</param>
        /// <param name="userId">The user identifier.</param>
        /// <returns>
        /// <see cref="Reviewer"/>.
        /// </returns>
        Reviewer GetDocumentClassReviewerByUserId(int documentClassId, int userId);

        /// <summary>
        /// Updates the document class reviewer.
        /// </summary>
        /// <param name="reviewer">The reviewer.</param>
        /// <returns><c>true</c> if updated; otherwise <c>false</c>.</returns>
        bool UpdateDocumentClassReviewer(Reviewer reviewer);

        /// <summary>
        /// Gets the document class document access rights.
        /// </summary>
        /// <param name="documentClassId">The document class identifier.</param>
        /// <returns>List of <see cref="AccessRight"/>.</returns>
        IEnumerable<AccessRight> GetDocumentClassDocumentAccessRights(int documentClassId);

        /// <summary>
        /// Gets the document class services.
        /// </summary>
        /// <param name="documentClassId">The document class identifier.</param>
        /// <returns>List of <see cref="ExternalService"/>.</returns>
        IEnumerable<ExternalService> GetDocumentClassServices(int documentClassId);

        /// <summary>
        /// Gets the document class service.
        /// </summary>
        /// <param name="documentClassId">The document identifier.</param>
        /// <param name="serviceId">The service identifier.</param>
        /// <returns><see cref="ExternalService"/>.</returns>
        ExternalService GetDocumentClassService(int documentClassId, int serviceId);
    }
}
