namespace Obnevio.QuickFields.Connection
{
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Processing result repository service interface
    /// </summary>
    public interface IRepositoryStorageService
    {
        /// <summary>
        /// Enqueues the document for processing.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="connectionProfile">Configuration profile for the repository.</param>
        /// <param name="sendingOptions">Options for sending documents.</param>
        /// <param name="pageUpdateOptions">Options for updating page pages.</param>
        /// <param name="metadataUpdateOptions">Options for updating metadata.</param>
        void EnqueueDocument(
            int documentId,
            JToken connectionProfile,
            JToken sendingOptions,
            JToken pageUpdateOptions,
            JToken metadataUpdateOptions);
    }
}
