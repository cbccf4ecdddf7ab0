/*
 * Gives typed, lazily loaded access to the assembly's embedded strings, bitmaps and icons. Every
 * property looks up its entry by name through one shared ResourceManager with the Culture below.
 * GetString and GetObject return null for a missing entry, so the image casts then yield null; an
 * entry of another type makes the cast throw InvalidCastException.
 */
namespace Obnevio.QuickFields.BriviZo.Properties
{
    using System.Drawing;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// The texts and images of the repository services and the folder browser.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Created on the first lookup of any property and reused for all later ones.
        /// </summary>
        private static ResourceManager resourceMan;

        /// <summary>
        /// Every string and image property goes through this getter, so the manager is built on
        /// whichever lookup comes first.
        /// </summary>
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    // The base name and the assembly must match the embedded resources, or every
                    // lookup throws MissingManifestResourceException.
                    resourceMan = new ResourceManager("Obnevio.QuickFields.BriviZo.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Null by default, which makes each lookup use the current thread's UI culture; setting it
        /// fixes the language for all of these properties.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        /// <summary>Select a repository entry.</summary>
        internal static string EntryBrowser_SelectAObnevioEntry => ResourceManager.GetString("EntryBrowser_SelectAObnevioEntry", Culture);

        /// <summary>Browse for Entry</summary>
        internal static string EntryBrowser_Title => ResourceManager.GetString("EntryBrowser_Title", Culture);

        /// <summary>{0}#,##0.00</summary>
        internal static string FieldFormat_Currency => ResourceManager.GetString("FieldFormat_Currency", Culture);

        /// <summary>D</summary>
        internal static string FieldFormat_LongDate => ResourceManager.GetString("FieldFormat_LongDate", Culture);

        /// <summary>F</summary>
        internal static string FieldFormat_LongDateTime => ResourceManager.GetString("FieldFormat_LongDateTime", Culture);

        /// <summary>P</summary>
        internal static string FieldFormat_Percentage => ResourceManager.GetString("FieldFormat_Percentage", Culture);

        /// <summary>E</summary>
        internal static string FieldFormat_Scientific => ResourceManager.GetString("FieldFormat_Scientific", Culture);

        /// <summary>t</summary>
        internal static string FieldFormat_ShortTime => ResourceManager.GetString("FieldFormat_ShortTime", Culture);

        /// <summary>Loading...</summary>
        internal static string LoadingDotDotDot => ResourceManager.GetString("LoadingDotDotDot", Culture);

        internal static Bitmap FolderClosed16 => (Bitmap)ResourceManager.GetObject("FolderClosed16", Culture);

        internal static Bitmap FolderOpen16 => (Bitmap)ResourceManager.GetObject("FolderOpen16", Culture);

        internal static Bitmap RecordFolder16 => (Bitmap)ResourceManager.GetObject("RecordFolder16", Culture);

        internal static Bitmap RecordFolderOpen16 => (Bitmap)ResourceManager.GetObject("RecordFolderOpen16", Culture);

        internal static Bitmap RecordSeries16 => (Bitmap)ResourceManager.GetObject("RecordSeries16", Culture);

        internal static Bitmap RecordSeriesOpen16 => (Bitmap)ResourceManager.GetObject("RecordSeriesOpen16", Culture);

        internal static Bitmap RecordSeriesShort => (Bitmap)ResourceManager.GetObject("RecordSeriesShort", Culture);

        /// <summary>
        /// Resource keys are case-sensitive by default, so these lower-case keys must match the
        /// resource file exactly.
        /// </summary>
        internal static Bitmap recordSeriesOpenShort => (Bitmap)ResourceManager.GetObject("recordSeriesOpenShort", Culture);

        internal static Bitmap recordFolderShort => (Bitmap)ResourceManager.GetObject("recordFolderShort", Culture);

        internal static Bitmap recordFolderOpenShort => (Bitmap)ResourceManager.GetObject("recordFolderOpenShort", Culture);

        internal static Bitmap FolderClosedShort16 => (Bitmap)ResourceManager.GetObject("FolderClosedShort16", Culture);

        internal static Bitmap folderOpenShort16 => (Bitmap)ResourceManager.GetObject("folderOpenShort16", Culture);

        /// <summary>
        /// These two entries are cast to Icon, not Bitmap, so they must hold icons.
        /// </summary>
        internal static Icon document => (Icon)ResourceManager.GetObject("document", Culture);

        internal static Icon docshortcut => (Icon)ResourceManager.GetObject("docshortcut", Culture);
    }
}
