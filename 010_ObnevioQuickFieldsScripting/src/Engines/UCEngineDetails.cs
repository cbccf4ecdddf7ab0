namespace Obnevio.QuickFields.Scripting.Engines
{
    using Obnevio.BatchProcessor.ComponentModel;
    using System;

    /// <summary>
    /// Provides information about a Obnevio File System Engine by storing a copy of values from various engine settings.
    /// </summary>
    [Serializable]
    public class UCEngineDetails
    {
        private string scanDirectory;
        private string fileExtension;
        private bool includeSubFolders;

        internal UCEngineDetails(Obnevio.BatchProcessor.ComponentModel.EngineProxy engineProxy)
        {
            // These casts are not guarded, so a missing or wrong-typed setting throws out of the
            // constructor.
            scanDirectory = (string)engineProxy.BPEngineEx.Properties["SEARCHDIRECTORY"];
            fileExtension = (string)engineProxy.BPEngineEx.Properties["PAGEFILTER"];
            includeSubFolders = (bool)engineProxy.BPEngineEx.Properties["INCLUDESUBFOLDERS"];
        }

        /// <summary>
        /// Gets the full path of the scan directory.
        /// </summary>
        public string ScanDirectory
        {
            get { return scanDirectory; }
        }

        /// <summary>
        /// Gets the file type of the files in the scan directory.
        /// </summary>
        public string FileType
        {
            get { return fileExtension; }
        }

        /// <summary>
        /// Gets if Quick Fields will automatically include the subdirectories when locating available files of this engine.
        /// </summary>
        public bool IncludeSubFolders
        {
            get { return includeSubFolders; }
        }
    }
}
