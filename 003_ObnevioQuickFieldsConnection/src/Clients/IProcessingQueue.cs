using Obnevio.QuickFields.Connection.Models.Application;
using Obnevio.QuickFields.Connection.Models.Application.Runtime;
using Obnevio.QuickFields.Connection.Models.Application.Storage;
using Process = Obnevio.QuickFields.Connection.Models.Application.Runtime.Process;
using System;
using System.Collections.Generic;

namespace Obnevio.QuickFields.Connection.Clients
{
    /// <summary>
    /// Class that writes to the QuickFields queue.
    /// </summary>
    public interface IProcessingQueue
    {
        /// <summary>
        /// Writes an artificial image to the request queue for a user's assigned processes.
        /// </summary>
        /// <param name="instanceId">The runtime instance Guid assigned to all processing of the same request.</param>
        /// <param name="file">The Rendition artificial document file.</param>
        /// <param name="processes">The list of processes used for processing.</param>
        void QueueProcesses(Guid instanceId, QFFile file, List<Process> processes);

        /// <summary>
        /// Writes an artificial image to the request queue for a user's assigned sessions and document classes.
        /// </summary>
        /// <param name="instanceId">The runtime instance Guid assigned to all processing of the same request.</param>
        /// <param name="file">The Rendition artificial document file.</param>
        /// <param name="sessionId">The target session Id for processing.</param>
        /// <param name="documentClassId">The target document class Id for processing (if applicable).</param>
        void QueueQuickFieldsProcessing(Guid instanceId, QFFile file, int sessionId, int documentClassId);
    }
}
