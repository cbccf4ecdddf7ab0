namespace Obnevio.QuickFields.Connection
{
    using System.Collections.Generic;
    using Obnevio.QuickFields.Connection.Models.Application;

    /// <summary>
    /// Message service interface.
    /// </summary>
    public interface IMessageService
    {
        /// <summary>
        /// Gets the document messages.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <returns>List of <see cref="Message"/>.</returns>
        IEnumerable<Message> GetDocumentMessages(
            int documentId);

        /// <summary>
        /// Gets the page messages.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <returns>List of <see cref="Message"/>.</returns>
        IEnumerable<Message> GetPageMessages(
            int documentId,
            int pageNumber);

        /// <summary>
        /// Gets the page message.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="messageId">The message identifier.</param>
        /// <returns><see cref="Message"/>.</returns>
        Message GetPageMessage(
            int documentId,
            int pageNumber,
            int messageId);

        /// <summary>
        /// Gets the document message.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="messageId">The message identifier.</param>
        /// <returns><see cref="Message"/>.</returns>
        Message GetDocumentMessage(
            int documentId,
            int messageId);

        /// <summary>
        /// Gets the message statistics.
        /// </summary>
        /// <returns>List of <see cref="MessageStats"/>.</returns>
        IEnumerable<MessageStats> GetMessageStatistics();

        /// <summary>
        /// Adds the message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns><see cref="Message"/>.</returns>
        Message AddMessage(Message message);

        /// <summary>
        /// Deletes the message.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="messageId">The message identifier.</param>
        /// <returns><c>true</c> if deleted; otherwise <c>false</c>.</returns>
        bool DeleteMessage(int documentId, int pageNumber, int messageId);

        /// <summary>
        /// Deletes the document messages.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <returns><c>true</c> if deleted; otherwise <c>false</c>.</returns>
        bool DeleteDocumentMessages(int documentId);

        /// <summary>
        /// Deletes the page messages.
        /// </summary>
        /// <param name="documentId">The document identifier.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <returns><c>true</c> if deleted; otherwise <c>false</c>.</returns>
        bool DeletePageMessages(int documentId, int pageNumber);
    }
}
