// Stand-in for Obnevio.LfLicense.LfLicenseReader of the maker's licence library. A licence file is signed, and the
// signature can't be verified here (the vendor's key and licence service are not available), so no licence file is
// ever read: reading one fails with the licence error that the callers handle, as for unreadable licence data.
namespace Obnevio.LfLicense
{
    using System.ComponentModel;

    public static class LfLicenseReader
    {
        public static ApplicationLicense ReadApplicationLicense(string path)
        {
            throw new LicenseException(typeof(ApplicationLicense), null, "Licensing Error: License data was unreadable.");
        }
    }
}
