namespace Obnevio.QuickFields.Connection
{
    using System.Collections.Generic;
    using System.IO;
    using Obnevio.QuickFields.Connection.Models.Application;

    /// <summary>
    /// A page management service interface.
    /// </summary>
    public interface IPageManagementService
    {
        /// <summary>
        /// Gets the document pages.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <returns>List of <see cref="Page"/>.</returns>
        IEnumerable<Page> GetDocumentPages(int documentId);

        /// <summary>
        /// Gets the page by page number.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <returns><see cref="Page"/>.</returns>
        Page GetPageByPageNumber(
            int documentId,
            int pageNumber);

        /// <summary>
        /// Gets the page.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="pageId">The page identifier.</param>
        /// <returns><see cref="Page"/>.</returns>
        Page GetPage(
            int documentId,
            int pageId);

        /// <summary>
        /// Adds the page.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="page">The page.</param>
        /// <param name="userSid">Still valid SID of the current user.</param>
        /// <returns><see cref="Page"/>.</returns>
        Page AddPage(
            int documentId,
            Page page,
            string userSid);

        /// <summary>
        /// Deletes the page by page number.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="userSid">Still valid SID of the current user.</param>
        /// <returns><c>true</c> if deleted; otherwise, <c>false</c>.</returns>
        bool DeletePageByPageNumber(
            int documentId,
            int pageNumber,
            string userSid);

        /// <summary>
        /// Deletes the page.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="pageId">The page identifier.</param>
        /// <param name="userSid">Still valid SID of the current user.</param>
        /// <returns><c>true</c> if deleted; otherwise, <c>false</c>.</returns>
        bool DeletePage(
            int documentId,
            int pageId,
            string userSid);

        /// <summary>
        /// Deletes the page range.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="pageRange">The page range.</param>
        /// <param name="userSid">Still valid SID of the current user.</param>
        /// <returns><c>true</c> if deleted; otherwise, <c>false</c>.</returns>
        bool DeletePageRange(
            int documentId,
            string pageRange,
            string userSid);

        /// <summary>
        /// Moves the pages.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="sourcePages">The source pages.</param>
        /// <param name="insertBeforePageNumber">The insert before page number.</param>
        /// <param name="userSid">Still valid SID of the current user.</param>
        /// <returns><see cref="AppStatus"/>.</returns>
        AppStatus MovePages(
            int documentId,
            string sourcePages,
            int insertBeforePageNumber,
            string userSid);

        /// <summary>
        /// Gets the image data.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <returns><see cref="ContentStream"/>.</returns>
        ContentStream GetImageData(
            int documentId,
            int pageNumber);

        /// <summary>
        /// Gets the image data.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="imageType">Type of the image.</param>
        /// <returns><see cref="ContentStream"/>.</returns>
        ContentStream GetImageData(
            int documentId,
            int pageNumber,
            string imageType);

        /// <summary>
        /// Gets the thumbnail data.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <returns><see cref="ContentStream"/>.</returns>
        ContentStream GetThumbnailData(
            int documentId,
            int pageNumber);

        /// <summary>
        /// Gets the thumbnail data.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="imageType">Type of the image.</param>
        /// <returns><see cref="ContentStream"/>.</returns>
        ContentStream GetThumbnailData(
            int documentId,
            int pageNumber,
            string imageType);

        /// <summary>
        /// Gets the image.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <returns><see cref="Image"/>.</returns>
        Image GetImage(
            int documentId,
            int pageNumber);

        /// <summary>
        /// Deletes the image.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="userSid">Still valid SID of the current user.</param>
        /// <returns><c>true</c> if deleted; otherwise, <c>false</c>.</returns>
        bool DeleteImage(
            int documentId,
            int pageNumber,
            string userSid);

        /// <summary>
        /// Adds the image.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="imageStream">The image stream.</param>
        /// <param name="userSid">Still valid SID of the current user.</param>
        /// <returns><see cref="Image"/>.</returns>
        Image AddImage(
            int documentId,
            int pageNumber,
            ContentStream imageStream,
            string userSid);

        /// <summary>
        /// Gets the text data.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <returns><see cref="Stream"/>.</returns>
        Stream GetTextData(
            int documentId,
            int pageNumber);

        /// <summary>
        /// Gets the text.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <returns><see cref="Text"/>.</returns>
        Text GetText(
            int documentId,
            int pageNumber);

        /// <summary>
        /// Gets the text locations.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <returns><see cref="TextLocations"/>.</returns>
        TextLocations GetTextLocations(
            int documentId,
            int pageNumber);

        /// <summary>
        /// Adds the text.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="textStream">The text stream.</param>
        /// <param name="userSid">Still valid SID of the current user.</param>
        /// <returns><see cref="Text"/>.</returns>
        Text AddText(
            int documentId,
            int pageNumber,
            Stream textStream,
            string userSid);

        /// <summary>
        /// Updates the text locations.
        /// </summary>
        /// <param name="textLocations">The text locations.</param>
        /// <param name="userSid">Still valid SID of the current user.</param>
        /// <returns><c>true</c> if updated; otherwise, <c>false</c>.</returns>
        bool UpdateTextLocations(
            TextLocations textLocations,
            string userSid);
            
        /// <summary>
        /// Deletes the text.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="userSid">Still valid SID of the current user.</param>
        /// <returns><c>true</c> if deleted; otherwise, <c>false</c>.</returns>
        bool DeleteText(
            int documentId,
            int pageNumber,
            string userSid);

        /// <summary>
        /// Deletes the text locations.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="userSid">Still valid SID of the current user.</param>
        /// <returns><c>true</c> if deleted; otherwise, <c>false</c>.</returns>
        bool DeleteTextLocations(
            int documentId,
            int pageNumber,
            string userSid);
    }
}
