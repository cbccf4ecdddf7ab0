using System.Collections.Generic;
using Obnevio.QuickFields.Connection.Models.Application;

namespace Obnevio.QuickFields.Connection
{
    /// <summary>
    /// Manipulates annotations.
    /// </summary>
    public interface IAnnotationService
    {
        /// <summary>
        /// Gets all annotations on the specified page.
        /// </summary>
        /// <param name="documentId">The ID of the document.</param>
        /// <param name="pageNumber">The page of the document.</param>
        /// <returns>All annotations on the specified page.</returns>
        IEnumerable<Models.Application.Annotation> GetAnnotations(int documentId, int pageNumber);

        /// <summary>
        /// Gets the specified annotation.
        /// </summary>
        /// <param name="documentId">The ID of the document.</param>
        /// <param name="pageNumber">The page of the document.</param>
        /// <param name="annotationId">The Id of the annotation.</param>
        /// <returns>The specified annotation.</returns>
        Models.Application.Annotation GetAnnotation(int documentId, int pageNumber, int annotationId);

        /// <summary>
        /// Adds the specified annotation.
        /// </summary>
        /// <param name="annotation">An annotation with its Id set to 0. This method will assign this Id.</param>
        /// <returns>The added annotation.</returns>
        Models.Application.Annotation AddAnnotation(Models.Application.Annotation annotation);

        /// <summary>
        /// Updates the specified annotation.
        /// </summary>
        /// <param name="annotation">An existing annotation.</param>
        /// <returns>True if the update succeeded; otherwise, false.</returns>
        bool UpdateAnnotation(Models.Application.Annotation annotation);

        /// <summary>
        /// Deletes the specified annotation.
        /// </summary>
        /// <param name="documentId">The ID of the document.</param>
        /// <param name="PageNumber">The page of the document.</param>
        /// <param name="annotationId">The Id of the annotation.</param>
        /// <param name="userSid">The User's Sid.</param>
        /// <returns>True if the delete succeeded; otherwise, false.</returns>
        bool DeleteAnnotation(int documentId, int PageNumber, int annotationId, string userSid);
    }
}
