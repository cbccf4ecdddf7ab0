/*
 * Exposes the process's status-message texts as static properties, each looking up its own key
 * through a single ResourceManager over the BPPDFProcessor.Resources table in this assembly,
 * created on first use and applying the Culture override when one is set.
 */
namespace BPPDFProcessor
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// The process's texts (status messages), read from its Resources table.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// Stays null until ResourceManager is first read, then holds the same manager for every
        /// later lookup.
        /// </summary>
        private static ResourceManager resourceMan;

        /// <summary>
        /// While this is null, GetString falls back to the current thread's UI culture.
        /// </summary>
        private static CultureInfo resourceCulture;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    // The base name must match the embedded resource name, or each GetString call
                    // throws MissingManifestResourceException.
                    resourceMan = new ResourceManager("BPPDFProcessor.Resources", typeof(Resources).Assembly);
                }

                return resourceMan;
            }
        }

        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        /// Like every getter below, this returns null when its key is absent from the table.
        /// </summary>
        internal static string NoMasterPDF
        {
            get { return ResourceManager.GetString("NoMasterPDF", resourceCulture); }
        }

        internal static string TokenMessageFormat
        {
            get { return ResourceManager.GetString("TokenMessageFormat", resourceCulture); }
        }

        internal static string PDFFieldActivity_InvalidRegExFormat
        {
            get { return ResourceManager.GetString("PDFFieldActivity_InvalidRegExFormat", resourceCulture); }
        }

        internal static string PDFFieldActivity_InvalidIndexFormat
        {
            get { return ResourceManager.GetString("PDFFieldActivity_InvalidIndexFormat", resourceCulture); }
        }

        internal static string PDFFieldActivity_DuplicateIndexFormat
        {
            get { return ResourceManager.GetString("PDFFieldActivity_DuplicateIndexFormat", resourceCulture); }
        }

        internal static string PDFFieldActivity_NoIndexFormat
        {
            get { return ResourceManager.GetString("PDFFieldActivity_NoIndexFormat", resourceCulture); }
        }
    }
}
