using Obnevio.QuickFields.Connection.Models.Application;
using System.Collections.Generic;

namespace Obnevio.QuickFields.Connection
{
    /// <summary>
    /// Manages the tokens.
    /// </summary>
    public interface ITokenService
    {
        /// <summary>
        /// Obtains the document level tokens for a document.
        /// </summary>
        /// <param name="documentId">The Id of the document.</param>
        /// <returns>Returns a collection of tokens.</returns>
        IEnumerable<Token> GetDocumentTokens(int documentId);

        /// <summary>
        /// Obtains all of the tokens matching a given query.
        /// </summary>
        /// <param name="query">A query that determines which token values to return.</param>
        /// <returns>A list of all the matching tokens.</returns>
        IEnumerable<Token> FindTokens(string query);

        /// <summary>
        /// Obtains a single document token.
        /// </summary>
        /// <param name="documentId">The document Id.</param>
        /// <param name="tokenId">The token id.</param>
        /// <returns>Returns the desired document token.</returns>
        Token GetDocumentToken(int documentId, int tokenId);

        /// <summary>
        /// Adds a document token to a document image.
        /// </summary>
        /// <param name="token">The token to be added.</param>
        /// <returns>Returns the newly created token.</returns>
        Token AddDocumentToken(Token token);

        /// <summary>
        /// Updates an existing document token.
        /// </summary>
        /// <param name="token">The token to be updated.</param>
        /// <returns>Returns true if successful.</returns>
        bool UpdateDocumentToken(Token token);

        /// <summary>
        /// Deletes a document token.
        /// </summary>
        /// <param name="documentId">The document Id.</param>
        /// <param name="tokenId">The token Id.</param>
        /// <returns>Returns true if successful.</returns>
        bool DeleteDocumentToken(int documentId, int tokenId);

        /// <summary>
        /// Deletes all of the document tokens.
        /// </summary>
        /// <param name="documentId">The document Id.</param>
        /// <returns>Returns true if successful.</returns>
        bool DeleteDocumentTokens(int documentId);

        /// <summary>
        /// Obtains the tokens of a given page in a document.
        /// </summary>
        /// <param name="documentId">The document Id.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <returns>Returns a collection of tokens for the page.</returns>
        IEnumerable<Token> GetPageTokens(int documentId, int pageNumber);

        /// <summary>
        /// Obtains a single page token.
        /// </summary>
        /// <param name="documentId">The document Id.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="tokenId">The token Id.</param>
        /// <returns>Returns the desired page token.</returns>
        Token GetPageToken(int documentId, int pageNumber, int tokenId);

        /// <summary>
        /// Adds a page token to a document image.
        /// </summary>
        /// <param name="token">The token to be added.</param>
        /// <returns>Returns the newly created token.</returns>
        Token AddPageToken(Token token);

        /// <summary>
        /// Updates an existing page token.
        /// </summary>
        /// <param name="token">The token to be updated.</param>
        /// <returns>Returns true if successful.</returns>
        bool UpdatePageToken(Token token);

        /// <summary>
        /// Deletes a page token.
        /// </summary>
        /// <param name="documentId">The document Id.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="tokenId">The token Id.</param>
        /// <returns>Returns true if successful.</returns>
        bool DeletePageToken(int documentId, int pageNumber, int tokenId);

        /// <summary>
        /// Deletes all page tokens for a given page.
        /// </summary>
        /// <param name="documentId">The document Id.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <returns>Returns true if successful.</returns>
        bool DeletePageTokens(int documentId, int pageNumber);
    }
}
