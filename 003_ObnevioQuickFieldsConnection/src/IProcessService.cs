namespace Obnevio.QuickFields.Connection
{
    using System.Collections.Generic;
    using Obnevio.QuickFields.Connection.Caching;
    using Obnevio.QuickFields.Connection.Models.Application;

    /// <summary>
    /// Process service interface.
    /// </summary>
    public interface IProcessService
    {
        /// <summary>
        /// Gets all processes.
        /// </summary>
        /// <param name="sid">The current user's SID.</param>
        /// <returns>List of <see cref="Process"/>.</returns>
        [ApplicationCache(CacheKey.Processes)]
        IEnumerable<Process> GetAllProcesses(string sid);

        /// <summary>
        /// Gets the session process.
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="processId">The process identifier.</param>
        /// <returns><see cref="Process"/>.</returns>
        Process GetSessionProcess(int sessionId, int processId);

        /// <summary>
        /// Gets the document class process.
        /// </summary>
        /// <param name="documentClassId">The document class identifier.</param>
        /// <param name="processId">The process identifier.</param>
        /// <returns><see cref="Process"/>.</returns>
        Process GetDocumentClassProcess(int documentClassId, int processId);

        /// <summary>
        /// Gets the section processes.
        /// </summary>
        /// <param name="section">The section.</param>
        /// <param name="sid">The current user's SID.</param>
        /// <returns>List of <see cref="Process"/>.</returns>
        IEnumerable<Process> GetProcessesBySection(string section, string sid);

        /// <summary>
        /// Gets the type processes.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="sid">The current user's SID.</param>
        /// <returns>List of <see cref="Process"/>.</returns>
        IEnumerable<Process> GetProcessesByType(string type, string sid);

        /// <summary>
        /// Gets the object identifier processes.
        /// </summary>
        /// <param name="objectId">The object identifier.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <returns>List of <see cref="Process"/>.</returns>
        IEnumerable<Process> GetProcessesByObjectId(int objectId, ObjectType objectType);

        /// <summary>
        /// Adds the process.
        /// </summary>
        /// <param name="process">The process.</param>
        /// <param name="objectId">The object identifier.</param>
        /// <returns><see cref="Process"/>.</returns>
        [ApplicationCache(CacheKey.Processes, true)]
        Process AddProcess(Process process, int objectId);

        /// <summary>
        /// Updates the process.
        /// </summary>
        /// <param name="process">The process.</param>
        /// <param name="objectId">The object identifier.</param>
        /// <returns><c>true</c> if updated; otherwise, <c>false</c>.</returns>
        [ApplicationCache(CacheKey.Processes, true)]
        bool UpdateProcess(Process process, int objectId);
    }
}
