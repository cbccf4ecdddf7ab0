/*
 * Exceptions for licensing failures. All but one derive from the abstract LicenseException, so one
 * catch of that type handles them; NoConnectionToLicenseServerException derives from
 * HttpRequestException instead and escapes such a catch. Parameterless constructors take their
 * message from the Resource class, while the string overloads replace that text entirely. Two
 * types carry extra data: a host fingerprint and an HTTP status code.
 */
namespace Obnevio.QuickFields.Connection
{
    using System;
    using System.Net;
    using System.Net.Http;

    /// <summary>
    /// Abstract, so it is never thrown itself; catching it handles every licensing subtype declared
    /// below at once.
    /// </summary>
    public abstract class LicenseException : Exception
    {
        public LicenseException() : base()
        {
        }

        public LicenseException(string message) : base(message)
        {

        }

        public LicenseException(string message, Exception innerException) : base(message, innerException)
        {

        }
    }

    /// <summary>
    /// No constructor here takes a custom message: the text is always the
    /// LicenseErrorMismatchedHostID resource, and the fingerprint travels separately in
    /// HostFingerprint.
    /// </summary>
    public class LicenseErrorMismatchedHostIDException : LicenseException
    {
        public LicenseErrorMismatchedHostIDException(string hostFingerprint) : base(Resource.LicenseErrorMismatchedHostID)
        {
            HostFingerprint = hostFingerprint;
        }

        public LicenseErrorMismatchedHostIDException(string hostFingerprint, Exception innerException) : base(Resource.LicenseErrorMismatchedHostID, innerException)
        {
            HostFingerprint = hostFingerprint;
        }

        /// <summary>
        /// Set only by the constructors, so it holds whatever fingerprint string the thrower
        /// passed, null included.
        /// </summary>
        public string HostFingerprint { get; private set; }
    }

    public class LicenseErrorMismatchedFingerPrintException : LicenseException
    {
        public LicenseErrorMismatchedFingerPrintException() : base(Resource.LicenseErrorMismatchedFingerprint)
        {

        }

        /// <summary>
        /// A caller-supplied message replaces the LicenseErrorMismatchedFingerprint text entirely
        /// rather than being appended to it.
        /// </summary>
        public LicenseErrorMismatchedFingerPrintException(string message) : base(message)
        {
        }

        public LicenseErrorMismatchedFingerPrintException(string message, Exception ex) : base(message, ex)
        {
        }
    }

    public class LicenseErrorExpiredException : LicenseException
    {
        public LicenseErrorExpiredException() : base(Resource.LicenseErrorExpired)
        {
        }

        public LicenseErrorExpiredException(string message) : base(message)
        {
        }

        public LicenseErrorExpiredException(string message, Exception ex) : base(message, ex)
        {
        }
    }

    public class LicenseErrorExceededCPUCountException : LicenseException
    {
        public LicenseErrorExceededCPUCountException() : base(Resource.LicenseErrorExceededCPUCount)
        {
        }

        public LicenseErrorExceededCPUCountException(string message) : base(message)
        {
        }

        public LicenseErrorExceededCPUCountException(string message, Exception ex) : base(message, ex)
        {
        }
    }

    public class LicenseErrorMismatchedDataException : LicenseException
    {
        public LicenseErrorMismatchedDataException() : base(Resource.LicenseErrorMismatchedData)
        {
        }

        public LicenseErrorMismatchedDataException(string message) : base(message)
        {
        }

        public LicenseErrorMismatchedDataException(string message, Exception ex) : base(message, ex)
        {
        }
    }

    /// <summary>
    /// Its default Message reads the same as LicenseErrorMismatchedDataException's, per the
    /// resource entries, so tell the two apart by type, not by text.
    /// </summary>
    public class LicenseErrorInvalidSignatureException : LicenseException
    {
        public LicenseErrorInvalidSignatureException() : base(Resource.LicenseErrorInvalidSignature)
        {
        }

        public LicenseErrorInvalidSignatureException(string message) : base(message)
        {
        }

        public LicenseErrorInvalidSignatureException(string message, Exception ex) : base(message, ex)
        {
        }
    }

    public class LicenseErrorManagerNotFoundException : LicenseException
    {
        public LicenseErrorManagerNotFoundException() : base(Resource.LicenseErrorManagerNotFound)
        {
        }

        public LicenseErrorManagerNotFoundException(string message) : base(message)
        {
        }

        public LicenseErrorManagerNotFoundException(string message, Exception ex) : base(message, ex)
        {
        }
    }

    public class LicenseErrorUnknownException : LicenseException
    {
        public LicenseErrorUnknownException() : base(Resource.LicenseErrorUnknownException)
        {
        }

        public LicenseErrorUnknownException(string message) : base(message)
        {
        }

        public LicenseErrorUnknownException(string message, Exception ex) : base(message, ex)
        {
        }
    }

    /// <summary>
    /// The parameterless form reuses the LicenseErrorExpired resource, so its Message matches
    /// LicenseErrorExpiredException's; only the type tells them apart.
    /// </summary>
    public class LicenseErrorExpirationWithUsageException : LicenseException
    {
        public LicenseErrorExpirationWithUsageException() : base(Resource.LicenseErrorExpired)
        {
        }

        public LicenseErrorExpirationWithUsageException(string message) : base(message)
        {
        }

        public LicenseErrorExpirationWithUsageException(string message, Exception ex) : base(message, ex)
        {
        }
    }

    public class LicenseErrorBadResponseException : LicenseException
    {
        public LicenseErrorBadResponseException() : base(Resource.LicenseErrorBadResponse)
        {
        }

        public LicenseErrorBadResponseException(string message) : base(message)
        {
        }

        public LicenseErrorBadResponseException(string message, Exception ex) : base(message, ex)
        {
        }
    }

    public class LicenseErrorTimeoutException : LicenseException
    {
        public LicenseErrorTimeoutException() : base(Resource.LicenseErrorTimeout)
        {
        }

        public LicenseErrorTimeoutException(string message) : base(message)
        {
        }

        public LicenseErrorTimeoutException(string message, Exception ex) : base(message, ex)
        {
        }
    }

    /// <summary>
    /// Every constructor formats the status code into the message, so callers cannot replace the
    /// text. Example: HttpStatusCode.NotFound puts the enum name "NotFound" in the {0} slot of the
    /// resource string.
    /// </summary>
    public class LicenseErrorUnknownWebException : LicenseException
    {
        public LicenseErrorUnknownWebException(HttpStatusCode statusCode)
            : base(string.Format(Resource.LicenseErrorUnknownWebException, statusCode))
        {
            StatusCode = statusCode;
        }

        /// <summary>
        /// The extra message does not become Message here; it is wrapped in a new Exception and set
        /// as InnerException.
        /// </summary>
        public LicenseErrorUnknownWebException(HttpStatusCode statusCode, string message)
            : base(string.Format(Resource.LicenseErrorUnknownWebException, statusCode), new Exception(message))
        {
            StatusCode = statusCode;
        }

        public LicenseErrorUnknownWebException(HttpStatusCode statusCode, Exception ex)
            : base(string.Format(Resource.LicenseErrorUnknownWebException, statusCode), ex)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; private set; }
    }

    /// <summary>
    /// Unlike the other subtypes, it has no constructor that takes an inner exception.
    /// </summary>
    public class LicenseNotRegisteredException : LicenseException
    {
        public LicenseNotRegisteredException() : base(Resource.LicenseNotRegistered)
        {
        }

        public LicenseNotRegisteredException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Handlers for failed HTTP requests catch it, while catch blocks for LicenseException do not;
    /// all its messages come from the caller, with no resource default.
    /// </summary>
    public class NoConnectionToLicenseServerException : HttpRequestException
    {
        public NoConnectionToLicenseServerException() : base()
        {
        }

        public NoConnectionToLicenseServerException(string message) : base(message)
        {
        }

        public NoConnectionToLicenseServerException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
