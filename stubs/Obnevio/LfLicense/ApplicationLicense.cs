// Stand-in for Obnevio.LfLicense.ApplicationLicense of the maker's licence library. The signature of a licence
// can't be checked here (the vendor's key and licence service are not available), so validation never passes.
namespace Obnevio.LfLicense
{
    using System.Collections.Generic;

    public class ApplicationLicense
    {
        public List<Application> Applications { get; } = new List<Application>();

        public IEnumerable<ValidationErrorCode> ValidateEx(Application application, List<int> locations)
        {
            if (application.IsExpired())
            {
                yield return ValidationErrorCode.ErrExpired;
            }
            yield return ValidationErrorCode.ErrInvalidSignature;
        }
    }
}
