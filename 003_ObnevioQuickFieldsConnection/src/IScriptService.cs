namespace Obnevio.QuickFields.Connection
{
    using System.Collections.Generic;
    using System.IO;
    using Obnevio.QuickFields.Connection.Caching;
    using Obnevio.QuickFields.Connection.Models.Application;

    /// <summary>
    /// A script management service interface.
    /// </summary>
    public interface IScriptService
    {
        /// <summary>
        /// Gets the scripts.
        /// </summary>
        /// <param name="userSid">The current user's SID.</param>
        /// <returns>List of  <see cref="Script"/>.</returns>
        [ApplicationCache(CacheKey.Scripts)]
        IEnumerable<Script> GetAllScripts(string userSid);

        /// <summary>
        /// Gets the script.
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="scriptId">The script identifier.</param>
        /// <returns><see cref="Script"/>.</returns>
        Script GetSessionScript(
            int sessionId,
            int scriptId);

        /// <summary>
        /// Gets the scripts by session identifier.
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <returns>List of <see cref="Script"/>.</returns>
        IEnumerable<Script> GetScriptsBySessionId(int sessionId);

        /// <summary>
        /// Gets the script data by version number.
        /// </summary>
        /// <param name="scriptId">The script identifier.</param>
        /// <param name="objectId">The object identifier.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="stream">The stream.</param>
        /// <param name="versionNumber">The version number.</param>
        void GetScriptDataByVersionNumber(
            int scriptId,
            int objectId,
            ObjectType objectType,
            Stream stream,
            int versionNumber = 0);

        /// <summary>
        /// Adds the script.
        /// </summary>
        /// <param name="script">The script.</param>
        /// <param name="userSid">The current user's SID.</param>
        /// <returns><see cref="Script"/>.</returns>
        [ApplicationCache(CacheKey.Scripts, true)]
        Script AddScript(Script script, string userSid);

        /// <summary>
        /// Adds the script data.
        /// </summary>
        /// <param name="scriptId">The script identifier.</param>
        /// <param name="bytes">The bytes.</param>
        /// <returns><c>true</c> if added; otherwise <c>false</c>.</returns>
        [ApplicationCache(CacheKey.Scripts, true)]
        bool AddScriptData(
            int scriptId,
            byte[] bytes);

        /// <summary>
        /// Adds the script.
        /// </summary>
        /// <param name="script">The script.</param>
        /// <param name="bytes">The bytes.</param>
        /// <param name="userSid">The current user's SID.</param>
        /// <returns><see cref="Script"/>.</returns>
        [ApplicationCache(CacheKey.Scripts, true)]
        Script AddScript(Script script, byte[] bytes, string userSid);

        /// <summary>
        /// Updates the script.
        /// </summary>
        /// <param name="script">The script.</param>
        /// <param name="bytes">The bytes.</param>
        /// <param name="userSid">The current user's SID.</param>
        /// <returns><c>true</c> if updated; otherwise <c>false</c>.</returns>
        [ApplicationCache(CacheKey.Scripts, true)]
        bool UpdateScript(Script script, byte[] bytes, string userSid);

        /// <summary>
        /// Deletes the script.
        /// </summary>
        /// <param name="scriptId">The script identifier.</param>
        /// <returns><c>true</c> if deleted; otherwise <c>false</c>.</returns>
        [ApplicationCache(CacheKey.Scripts, true)]
        bool DeleteScript(int scriptId);
    }
}
