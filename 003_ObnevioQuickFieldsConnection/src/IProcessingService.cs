namespace Obnevio.QuickFields.Connection
{
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Processing Service Interface
    /// </summary>
    public interface IProcessingService
    {
        /// <summary>
        /// Enqueues the document for processing.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="processingConfiguration">The processing configuration.</param>
        void EnqueueDocument(int documentId, string processingConfiguration);

        /// <summary>
        /// Enqueues the document for processing.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="processingConfiguration">The processing configuration.</param>
        /// <param name="connectionProfile">Configuration Profile for the repository.</param>
        /// <param name="sendingOptions">Options for sending documents.</param>
        /// <param name="pageUpdateOptions">Options for updating page pages.</param>
        /// <param name="metadataUpdateOptions">Options for updating metadata.</param>
        void EnqueueDocument(
            int documentId,
            string processingConfiguration,
            JToken connectionProfile,
            JToken sendingOptions,
            JToken pageUpdateOptions,
            JToken metadataUpdateOptions);
    }
}
