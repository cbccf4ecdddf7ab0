namespace Obnevio.QuickFields.Connection
{
    using System;
    using System.Collections.Generic;
    using Obnevio.QuickFields.Connection.Models.Application.Runtime;
    using Obnevio.QuickFields.Connection.Models.Application.Storage;

    /// <summary>
    /// Interface for the Runtime Application Server service
    /// </summary>
    public interface IRuntimeApplicationServer
    {   
        /// <summary>
        /// Adds the file.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns>The identifier of the added file.</returns>
        int AddFile(QFFile file);

        /// <summary>
        /// Adds the processing result.
        /// </summary>
        /// <param name="fileId">The file identifier.</param>
        /// <param name="result">The result.</param>
        /// <returns><c>true</c> if added; otherwise false.</returns>
        bool AddProcessingResult(int fileId, ProcessingResult result);

        /// <summary>
        /// Adds the instance.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <returns><c>true</c> if added; otherwise false.</returns>
        bool AddInstance(ProcessingInstance instance);

        /// <summary>
        /// Gets all processing instances.
        /// </summary>
        /// <returns>List of <see cref="ProcessingInstance"/>.</returns>
        IEnumerable<ProcessingInstance> GetAllProcessingInstances();

        /// <summary>
        /// Gets the processing instance.
        /// </summary>
        /// <param name="instanceId">The instance identifier.</param>
        /// <returns><see cref="ProcessingInstance"/>.</returns>
        ProcessingInstance GetProcessingInstance(Guid instanceId);

        /// <summary>
        /// Gets the processing result.
        /// </summary>
        /// <param name="instanceId">The instance identifier.</param>
        /// <returns><see cref="ProcessingResult"/>.</returns>
        ProcessingResult GetProcessingResult(Guid instanceId);

        /// <summary>
        /// Gets the processing result data.
        /// </summary>
        /// <param name="instanceId">The instance identifier.</param>
        /// <param name="resultType">The type of result to return.</param>
        /// <returns><see cref="QFFile"/>.</returns>
        QFFile GetProcessingResultData(Guid instanceId, ProcessResultTypes resultType);

        /// <summary>
        /// Updates the instance status.
        /// </summary>
        /// <param name="instanceId">The instance identifier.</param>
        /// <param name="status">The status.</param>
        /// <param name="statusMessage">The status message.</param>
        /// <returns><c>true</c> if updated; otherwise, <c>false</c>.</returns>
        bool UpdateProcessingInstanceStatus(Guid instanceId, ProcessingStatus status, string statusMessage);

        /// <summary>
        /// Queues the process.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="process">The process.</param>
        /// <returns><see cref="ProcessingInstance"/>.</returns>
        ProcessingInstance QueueProcess(QFFile file, Process process);
    }
}
