namespace Obnevio.QuickFields.Connection
{
    using System.Collections.Generic;
    using System.IO;
    using Obnevio.QuickFields.Connection.Models.Application;

    /// <summary>
    /// A sample management service interface.
    /// </summary>
    public interface ISampleService
    {
        /// <summary>
        /// Gets the session sample.
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="sampleId">The sample identifier.</param>
        /// <returns><see cref="Sample"/>.</returns>
        Sample GetSessionSample(int sessionId, int sampleId);

        /// <summary>
        /// Gets the document class sample.
        /// </summary>
        /// <param name="documentClassId">The document class identifier.</param>
        /// <param name="sampleId">The sample identifier.</param>
        /// <returns><see cref="Sample"/>.</returns>
        Sample GetDocumentClassSample(
            int documentClassId,
            int sampleId);

        /// <summary>
        /// Gets the sample by parent identifier.
        /// </summary>
        /// <param name="sampleId">The sample identifier.</param>
        /// <param name="parentId">The parent identifier.</param>
        /// <returns><see cref="Sample"/>.</returns>
        Sample GetSampleByParentId(
            int sampleId,
            int parentId);

        /// <summary>
        /// Gets all session samples.
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <returns>List of <see cref="Sample"/>.</returns>
        IEnumerable<Sample> GetSessionSamples(int sessionId);

        /// <summary>
        /// Gets document class samples.
        /// </summary>
        /// <param name="documentClassId">The document class identifier.</param>
        /// <returns>List of <see cref="Sample"/>.</returns>
        IEnumerable<Sample> GetDocumentClassSamples(int documentClassId);

        /// <summary>
        /// Gets the sample data by version number.
        /// </summary>
        /// <param name="sampleId">The sample identifier.</param>
        /// <param name="objectId">The object identifier.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="stream">The stream.</param>
        /// <param name="versionNumber">The version number.</param>
        void GetSampleDataByVersionNumber(
            int sampleId,
            int objectId,
            ObjectType objectType,
            Stream stream,
            int versionNumber = 0);

        /// <summary>
        /// Gets the sample thumbnail data by version number.
        /// </summary>
        /// <param name="sampleId">The sample identifier.</param>
        /// <param name="objectId">The object identifier.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="stream">The stream.</param>
        /// <param name="versionNumber">The version number.</param>
        void GetSampleThumbnailDataByVersionNumber(
            int sampleId,
            int objectId,
            ObjectType objectType,
            Stream stream,
            int versionNumber = 0);

        /// <summary>
        /// Adds the sample.
        /// </summary>
        /// <param name="sample">The sample.</param>
        /// <param name="userSid">The current user's SID.</param>
        /// <returns><see cref="Sample"/>.</returns>
        Sample AddSample(Sample sample, string userSid);

        /// <summary>
        /// Adds the sample data.
        /// </summary>
        /// <param name="sampleId">The sample identifier.</param>
        /// <param name="bytes">The bytes.</param>
        /// <returns><c>true</c> if added; otherwise <c>false</c>.</returns>
        bool AddSampleData(int sampleId, byte[] bytes);

        /// <summary>
        /// Adds the sample.
        /// </summary>
        /// <param name="sample">The sample.</param>
        /// <param name="bytes">The bytes.</param>
        /// <param name="userSid">The current user's SID.</param>
        /// <returns><see cref="Sample"/>.</returns>
        Sample AddSample(Sample sample, byte[] bytes, string userSid);

        /// <summary>
        /// Updates the sample.
        /// </summary>
        /// <param name="sample">The sample.</param>
        /// <param name="bytes">The bytes.</param>
        /// <param name="userSid">The current user's SID.</param>
        /// <returns><c>true</c> if updated; otherwise <c>false</c>.</returns>
        bool UpdateSample(Sample sample, byte[] bytes, string userSid);

        /// <summary>
        /// Updates the sample thumbnail.
        /// </summary>
        /// <param name="sample">The sample.</param>
        /// <param name="bytes">The bytes.</param>
        /// <param name="userSid">The current user's SID.</param>
        /// <returns><c>true</c> if updated; otherwise <c>false</c>.</returns>
        bool UpdateSampleThumbnail(Sample sample, byte[] bytes, string userSid);

        /// <summary>
        /// Deletes the sample.
        /// </summary>
        /// <param name="sampleId">The sample identifier.</param>
        /// <returns><c>true</c> if deleted; otherwise <c>false</c>.</returns>
        bool DeleteSample(int sampleId);
    }
}
