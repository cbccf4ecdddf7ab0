// Stand-in for Obnevio.LfLicense.ValidationErrorCode of the maker's licence library.
namespace Obnevio.LfLicense
{
    public enum ValidationErrorCode
    {
        ErrNone,
        ErrExpired,
        ErrFileNotRegistered,
        ErrHttpRequest,
        ErrHttpWebRequest,
        ErrOutOfCpuCount,
        ErrInvalidSignature,
        ErrManagerNotFound,
        ErrInvalidData,
        ErrMismatchedFingerprint,
        ErrMismatchedHostID,
        ErrRequestTimeout,
        ErrUnknown,
        ErrWeb
    }
}
