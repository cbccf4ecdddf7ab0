using Obnevio.QuickFields.Connection.Caching;
using Obnevio.QuickFields.Connection.Models.Application;
using System.Collections.Generic;
using System.IO;

namespace Obnevio.QuickFields.Connection
{
    /// <summary>
    /// Manages the sessions.
    /// </summary>
    public interface ISessionService
    {
        /// <summary>
        /// Obtains the information for all sessions.
        /// </summary>
        /// <returns>Returns a collection of sessions.</returns>
        [ApplicationCache(CacheKey.Sessions)]
        IEnumerable<Session> GetAllSessions();

        /// <summary>
        /// Obtains the sessions linked to a document class.
        /// </summary>
        /// <param name="documentClassId">Id of the desired document class.</param>
        /// <returns>Returns a collection of sessions.</returns>
        IEnumerable<Session> GetSessionsByDocumentClassId(int documentClassId);

        /// <summary>
        /// Obtains a list of effective access rights for a user.
        /// </summary>
        /// <param name="sid">The user sid obtained from the auth token.</param>
        /// <param name="qfGroups">The set of group Ids that this user is a member of, obtained from the auth token.</param>
        /// <returns>A collection of Access rights.</returns>
        IEnumerable<AccessRight> GetSessionDenies(string sid, IEnumerable<int> qfGroups);

        /// <summary>
        /// Obtains the information for a session by id.
        /// </summary>
        /// <param name="sessionId">The id of the desired session.</param>
        /// <returns>Returns the information of the desired session.</returns>
        Session GetSession(int sessionId);

        /// <summary>
        /// Obtains the information for a session by name.
        /// </summary>
        /// <param name="sessionName">The desired session name.</param>
        /// <returns>Returns the information of the desired session.</returns>
        Session GetSessionByName(string sessionName);

        /// <summary>
        /// Returns a unique name based on a prefix.
        /// </summary>
        /// <param name="namePrefix">The prefix.</param>
        /// <returns>Returns a unique session name.</returns>
        string GetSuggestedSessionName(string namePrefix);

        /// <summary>
        /// Obtains the user-defined metadata of a session.
        /// </summary>
        /// <param name="sessionId">The id of the desired session.</param>
        /// <returns>Returns the user-defined metadata for the desired session.</returns>
        IEnumerable<Metadata> GetSessionMetadataInfo(int sessionId);

        /// <summary>
        /// Obtains the user-defined metadata of a session by metadata name.
        /// </summary>
        /// <param name="sessionId">The id of the desired session.</param>
        /// <param name="metadataName">The desired user-defined metadata name</param>
        /// <returns>Returns the desired metadata from the session.</returns>
        Metadata GetSessionMetadata(int sessionId, string metadataName);

        /// <summary>
        /// Returns the raw text contents (QFS) of a session, to be written to a stream.
        /// </summary>
        /// <param name="sessionId">The Id of the session.</param>
        /// <param name="stream">The stream to be written to.</param>
        /// <param name="versionNumber">The version number to be collected, or zero for the active version.</param>
        /// <returns>The generated file name.</returns>
        string GetSessionDataByVersionNumber(int sessionId, Stream stream, int versionNumber = 0);

        /// <summary>
        /// Adds a session using the data given, and named based on the connection string.
        /// </summary>
        /// <param name="bytes">The data to be added.</param>
        /// <param name="sid">The sid of the current user.</param>
        /// <param name="userName">The user name of the current user.</param>
        /// <param name="sessionName">The name of the session.</param>
        /// <param name="resolveName">If the name is in use, true to make a new unique name, false to return a conflict.</param>
        /// <returns>Returns the newly added session.</returns>
        [ApplicationCache(CacheKey.Sessions, true)]
        Session AddSession(byte[] bytes, string sid, string userName, string sessionName, bool resolveName);

        /// <summary>
        /// Adds a metadata element to a session.
        /// </summary>
        /// <param name="metadata">The metadata element information.</param>
        /// <returns>Returns the newly created metadata element.</returns>
        [ApplicationCache(CacheKey.Sessions, true)]
        Metadata AddSessionMetadata(Metadata metadata);

        /// <summary>
        /// Updates a session's properties.
        /// </summary>
        /// <param name="session">The session to be updated.</param>
        /// <returns>True if successful.</returns>
        [ApplicationCache(CacheKey.Sessions, true)]
        bool UpdateSession(Session session);

        /// <summary>
        /// Updates a session's metadata element.
        /// </summary>
        /// <param name="sid">The sid of the current user.</param>
        /// <param name="metadata">The metadata element.</param>
        /// <param name="isNewVersion">True to save as a new version, false to update the latest.</param>
        /// <returns>Returns true if successful.</returns>
        [ApplicationCache(CacheKey.Sessions, true)]
        bool UpdateSessionMetadata(string sid, Metadata metadata, bool isNewVersion);

        /// <summary>
        /// Updates a session's metadata.
        /// </summary>
        /// <param name="sessionId">The id of the session.</param>
        /// <param name="sid">The sid of the user.</param>
        /// <param name="metadataList">The metadata set.</param>
        /// <param name="isNewVersion">True to update the active version, false to create a new version.</param>
        /// <returns>Returns true if successful.</returns>
        [ApplicationCache(CacheKey.Sessions, true)]
        bool UpdateSessionMetadataList(int sessionId, string sid, IList<Metadata> metadataList, bool isNewVersion);

        /// <summary>
        /// Updates a session's data.
        /// </summary>
        /// <param name="sessionId">The id of the session.</param>
        /// <param name="sid">The sid of the user.</param>
        /// <param name="userName">The user name of the user.</param>
        /// <param name="bytes">The raw text data (QFS).</param>
        /// <param name="sessionName">The name of the session.</param>
        /// <param name="resolveName">True if resolving name conflicts, false otherwise.</param>
        /// <returns>Returns the status of the operation.</returns>
        [ApplicationCache(CacheKey.Sessions, true)]
        AppStatus UpdateSessionData(int sessionId, string sid, string userName, byte[] bytes, out string sessionName, bool resolveName);

        /// <summary>
        /// Deletes a session.
        /// </summary>
        /// <param name="sessionId">The id of the session to delete.</param>
        /// <returns>Returns true is successful.</returns>
        [ApplicationCache(CacheKey.Sessions, true)]
        bool DeleteSession(int sessionId);

        /// <summary>
        /// Adds a session access right.
        /// </summary>
        /// <param name="accessRight">The access right to be added.</param>
        /// <returns>Returns the newly created access right.</returns>
        AccessRight AddSessionAccessRight(AccessRight accessRight);

        /// <summary>
        /// Obtains all of the access rights of a session.
        /// </summary>
        /// <param name="sessionId">The id of the desired session.</param>
        /// <returns>Returns a collection of access rights for the session.</returns>
        IEnumerable<AccessRight> GetSessionAccessRights(int sessionId);

        /// <summary>
        /// Obtains a session's access right by id.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <param name="accessRightId">The id of the desired access right.</param>
        /// <returns>Returns the desired access right.</returns>
        AccessRight GetSessionAccessRight(int sessionId, int accessRightId);

        /// <summary>
        /// Updates a session access right.
        /// </summary>
        /// <param name="accessRight">The access right to be updated.</param>
        /// <returns>Returns rue if successful.</returns>
        bool UpdateSessionAccessRight(AccessRight accessRight);

        /// <summary>
        /// Deletes a session access right.
        /// </summary>
        /// <param name="sessionId">The id of the session that the access right is linked to.</param>
        /// <param name="accessRightId">The id of the access right to be deleted.</param>
        /// <returns>Returns true if successful.</returns>
        bool DeleteSessionAccessRight(int sessionId, int accessRightId);


        /// <summary>
        /// Obtains the history of a given session.
        /// </summary>
        /// <param name="sessionId">The id of the desired session.</param>
        /// <returns>Returns a collection of versions for the session.</returns>
        IEnumerable<Version> GetSessionVersions(int sessionId);

        /// <summary>
        /// Gets the version from a session's history at a given index number.
        /// </summary>
        /// <param name="sessionId">The id of the session.</param>
        /// <param name="versionNumber">The index number of the version.</param>
        /// <returns>Returns the version at the given index number.</returns>
        Version GetSessionVersionByVersionNumber(int sessionId, int versionNumber);

        /// <summary>
        /// Updates a session version.
        /// </summary>
        /// <param name="version">The version to be updated.</param>
        /// <returns>Returns true is successful.</returns>
        [ApplicationCache(CacheKey.Sessions, true)]
        bool UpdateSessionVersion(Version version);

        /// <summary>
        /// Restores a version of a session.
        /// </summary>
        /// <param name="sid">sid of the session.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="sessionId">Id of the session.</param>
        /// <param name="version">The version to be restored.</param>
        /// <returns>Returns the newly created version.</returns>
        Version RestoreSessionVersion(string sid, string userName, int sessionId, Version version);

        /// <summary>
        /// Deletes the document classes linked to a session.
        /// </summary>
        /// <param name="sessionId">The id of the desired session.</param>
        /// <returns>Returns true if successful.</returns>
        [ApplicationCache(CacheKey.Sessions, true)]
        bool DeleteSessionDocumentClassLinks(int sessionId);

        /// <summary>
        /// Deletes all of the session children data.
        /// </summary>
        /// <param name="sessionId">The id of the desired session.</param>
        /// <returns>Returns true if successful.</returns>
        [ApplicationCache(CacheKey.Sessions, true)]
        bool DeleteSessionChildren(int sessionId);

    }
}
