// Stand-in for Obnevio.LfLicense.Application of the maker's licence library: one product entry of a licence file.
namespace Obnevio.LfLicense
{
    using System;
    using System.Collections.Generic;

    public class Application
    {
        public int ProductID { get; set; }

        public string Version { get; set; }

        public DateTime? Expiration { get; set; }

        public List<string> Features { get; set; } = new List<string>();

        public List<string> Connections { get; set; } = new List<string>();

        public int? Databases { get; set; }

        public bool IsExpired()
        {
            return Expiration.HasValue && Expiration.Value < DateTime.Today;
        }

        public bool IsFeaturePresent(string feature)
        {
            return Features.Contains(feature);
        }
    }
}
