using System.Configuration;
using System.Globalization;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Interfaces;

namespace Obnevio.QuickFields.Services
{
    /// <summary>
    /// The client's licence, read through 003's licence check from the file named by the app setting
    /// "LicenseFile" for the product of the setting "ProductID". It throws when there is no licence.
    /// </summary>
    public class QuickFieldsLicenseService : ILicenseService
    {
        private IApplicationLicense license;

        public IApplicationLicense GetApplicationLicense()
        {
            if (license == null)
            {
                string file = ConfigurationManager.AppSettings["LicenseFile"] ?? "QuickFields.lic";
                int productId = int.Parse(ConfigurationManager.AppSettings["ProductID"] ?? "0", CultureInfo.InvariantCulture);
                license = new QFApplicationLicense(file, productId);
            }
            return license;
        }
    }
}
