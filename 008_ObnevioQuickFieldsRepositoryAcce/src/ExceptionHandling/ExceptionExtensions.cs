using System;

namespace Obnevio.QuickFields.RepositoryAccess.ExceptionHandling
{
    /// <summary>
    /// Provide static methods to simplify handling of repository and application exceptions.
    /// </summary>
    internal static class ExceptionExtensions
    {
        /// <summary>
        /// Handle Exceptions caused by unexpected conditions in Obnevio config or document repository.
        /// </summary>
        /// <param name="error">Exception to be handled.</param>
        /// <returns>True if the operation can be retried; false if the operation cannot be retried.</returns>
        public static bool HandleStorageException(this Exception error) => true;

        /// <summary>
        /// Handle Exceptions caused by an unexpected condition encountered in Quick Fields code.
        /// </summary>
        /// <param name="error">Exception to be handled.</param>
        /// <returns>True if the operation can be retried; false if the operation cannot be retried.</returns>
        public static bool HandleApplicationException(this Exception error) => true;
    }
}
