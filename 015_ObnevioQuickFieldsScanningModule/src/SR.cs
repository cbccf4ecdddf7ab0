/*
 * Gives process-wide, lazily created access to one ResourceManager, plus constant registry key
 * names, toolbar route and region names and the product name used by the scanning module. The
 * manager reads the resource set named after this namespace plus ".Resources" from this assembly.
 * GetObject and GetString both go through the private Instance property, so the first lookup
 * creates the manager.
 */
using System.Reflection;
using System.Resources;

namespace Obnevio.QuickFields.ScanningModule
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal sealed class SR
    {
        /// <summary>
        /// Holds the single SR built on first access through Instance; nothing else assigns it.
        /// </summary>
        private static SR instance = null;
        private System.Resources.ResourceManager resources;

        /// <summary>
        /// A registry path with single backslash separators once the escapes are applied; the three
        /// key names after it are short names with no path of their own.
        /// </summary>
        internal const string UCRegistryKey = "SOFTWARE\\ObneVio\\Universal Capture";
        internal const string UCFiltersKey = "Filters";
        internal const string UCCustomFiltersKey = "CustomFilters";
        internal const string UCRecentDirectoriesKey = "Directories";

        internal const string LfCaptureRoute = "LfCaptureToolbar";
        internal const string UCCaptureRoute = "UniversalCaptureToolbar";

        internal const string ScannerRoute = "ScannerToolbar";
        internal const string ScannerSpecificRegion = "ScannerSpecificToolbarRegion";
        internal const string ScanningToolbarRegion = "ScanningToolbarRegion";
        internal const string ScannerControlRegion = "ScannerControlToolbarRegion";
        internal const string ScannerSettingsRegion = "ScannerSettingsToolbarRegion";

        internal const string ProductName = "Obnevio Quick Fields";

        /// <summary>
        /// Base name for the ResourceManager, for example
        /// "Obnevio.QuickFields.ScanningModule.Resources", taken from the namespace so it follows a
        /// namespace rename.
        /// </summary>
        private string resourceClass = typeof(SR).Namespace + ".Resources";

        private SR()
        {
            this.resources = new System.Resources.ResourceManager(resourceClass, GetType().Assembly);
        }
        private static SR Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SR();
                }
                return instance;
            }
        }
        public static System.Resources.ResourceManager Resources
        {
            get
            {
                return Instance.resources;
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Object.
        /// </summary>
        public static object GetObject(string name)
        {
            if (Instance == null)
            {
                return null;
            }
            // Returns what ResourceManager.GetObject yields for the current UI culture, which is
            // null for a name with no entry.
            return Instance.resources.GetObject(name);
        }

        /// <summary>
        ///   Looks up a localized string similar to ...
        /// </summary>
        public static string GetString(string name)
        {
            if (Instance == null)
            {
                return null;
            }
            return Instance.resources.GetString(name);
        }
    }
}
