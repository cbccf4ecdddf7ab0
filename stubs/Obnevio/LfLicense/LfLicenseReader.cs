// Stand-in for Obnevio.LfLicense.LfLicenseReader of the maker's licence library. Reads a plain XML licence:
// <License><Application ProductID="…" Version="…" Expiration="yyyy-MM-dd" Databases="…">
//   <Feature>…</Feature><Connection>…</Connection></Application></License>
namespace Obnevio.LfLicense
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;

    public static class LfLicenseReader
    {
        public static ApplicationLicense ReadApplicationLicense(string path)
        {
            ApplicationLicense license = new ApplicationLicense();
            foreach (XElement element in XDocument.Load(path).Root.Elements("Application"))
            {
                Application application = new Application
                {
                    ProductID = (int)element.Attribute("ProductID"),
                    Version = (string)element.Attribute("Version"),
                    Databases = (int?)element.Attribute("Databases")
                };
                string expiration = (string)element.Attribute("Expiration");
                if (!string.IsNullOrEmpty(expiration))
                {
                    application.Expiration = DateTime.Parse(expiration, CultureInfo.InvariantCulture);
                }
                application.Features.AddRange(element.Elements("Feature").Select(f => f.Value));
                application.Connections.AddRange(element.Elements("Connection").Select(c => c.Value));
                license.Applications.Add(application);
            }
            return license;
        }
    }
}
