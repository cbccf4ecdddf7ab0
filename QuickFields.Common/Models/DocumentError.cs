/*
 * Holds one document problem as read-only values. The four-argument constructor turns a single
 * warning flag into the two flags that the full constructor stores, and ErrorContent exposes the
 * message to the validation interface.
 */
using System;
using Obnevio.QuickFields.Interfaces;

namespace Obnevio.QuickFields.Models
{
    /// <summary>
    /// An error or warning about a document: from its processing, or from validating it.
    /// </summary>
    [Serializable]
    public class DocumentError : IValidationError
    {
        /// <summary>
        /// IsError is set to the opposite of isWarning, so exactly one flag is true: isWarning
        /// false gives IsError true.
        /// </summary>
        public DocumentError(string message, bool isWarning, string source, int errorCode, int pageNumber = 0)
            : this(message, !isWarning, isWarning, source, errorCode, pageNumber)
        {
        }

        /// <summary>
        /// Both flags are stored as given, so both or neither may be true.
        /// </summary>
        public DocumentError(string message, bool isError, bool isWarning, string source, int errorCode, int pageNumber = 0)
        {
            Message = message;
            IsError = isError;
            IsWarning = isWarning;
            Source = source;
            ErrorCode = errorCode;
            PageNumber = pageNumber;
        }

        public string Message { get; private set; }

        public bool IsError { get; private set; }

        public bool IsWarning { get; private set; }

        public string Source { get; private set; }

        public int ErrorCode { get; private set; }

        public int PageNumber { get; private set; }

        public string ErrorContent => Message;
    }
}
