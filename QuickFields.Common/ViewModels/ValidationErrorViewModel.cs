using Obnevio.QuickFields.Interfaces;

namespace Obnevio.QuickFields.ViewModels
{
    /// <summary>
    /// A validation error or warning as a list shows it; Source names what it is about (for
    /// example "Document.Field.NAME[i]" or "NameValidation"), so that a click can go there.
    /// </summary>
    public class ValidationErrorViewModel : IValidationError
    {
        public ValidationErrorViewModel(string message, bool isWarning, string source, int errorCode)
        {
            ErrorContent = message;
            IsWarning = isWarning;
            Source = source;
            ErrorCode = errorCode;
        }

        public string ErrorContent { get; private set; }

        public bool IsWarning { get; private set; }

        public bool IsError => !IsWarning;

        public string Source { get; private set; }

        public int ErrorCode { get; private set; }

        public override string ToString()
        {
            return ErrorContent;
        }
    }
}
