namespace Obnevio.QuickFields.Scripting.Engines
{
    using Obnevio.BatchProcessor.ComponentModel;
    using Obnevio.QuickFields.Scripting.ComponentModel;
    using System;

    /// <summary>
    /// Provides information about a Obnevio Capture Engine by storing a copy of values from various engine settings.
    /// </summary>
    [Serializable]
    public class LFCEEngineDetails
    {
        private string searchDirectory;
        private string searchQuery;
        private string templateName;
        private string server;
        private string repository;
        private string username;

        internal LFCEEngineDetails(EngineProxy engine)
        {
            // Any missing key or wrong-typed value stops the reads at that point; the fields not
            // yet read stay null and no error reaches the caller.
            try
            {
                searchDirectory = (string)engine.BPEngineEx.Properties["SEARCHFOLDER"];
                searchQuery = (string)engine.BPEngineEx.Properties["PROP_ADV_SEACH_COMMAND"];
                templateName = (string)engine.BPEngineEx.Properties["TEMPLATE"];
                server = (string)engine.BPEngineEx.Properties["SERVER"];
                repository = (string)engine.BPEngineEx.Properties["DATABASE"];
                // Without a saved login the username is left null, which IsLoginRequired reports as
                // true.
                bool savedLogin = (bool)engine.BPEngineEx.Properties["SAVELOGIN"];
                if (!savedLogin)
                    username = null;
                else
                    username = (string)engine.BPEngineEx.Properties["USERNAME"];
            }
            catch { }
        }

        /// <summary>
        /// Gets the search directory for the engine.
        /// </summary>
        public string SearchDirectory
        {
            get { return searchDirectory; }
        }

        /// <summary>
        /// Gets the search query used to locate documents. This property is case sensitive.
        /// </summary>
        public string SearchQuery
        {
            get { return searchQuery; }
        }

        /// <summary>
        /// Gets if the engine is using advanced search.
        /// </summary>
        public bool UsingAdvancedSearch
        {
            // Advanced search is inferred only from an empty search folder; the query text itself
            // is not checked.
            get { return string.IsNullOrEmpty(searchDirectory); }
        }

        /// <summary>
        /// Gets if a template filter is used by the engine.
        /// </summary>
        public bool HasTemplateFilter
        {
            get { return !string.IsNullOrEmpty(templateName); }
        }

        /// <summary>
        /// Gets the template filter of the engine.
        /// </summary>
        public string TemplateNameFilter
        {
            get { return templateName; }
        }

        /// <summary>
        /// Gets the username of the current user.
        /// </summary>
        public string Username
        {
            get { return username; }
        }

        /// <summary>
        /// Gets if windows authentication is enabled.
        /// </summary>
        public bool WindowsAuthentication
        {
            // True only for an empty stored username; null (no saved login) does not count.
            get { return username == string.Empty; }
        }

        /// <summary>
        /// Gets if a login is required because no password and username is saved.
        /// </summary>
        public bool IsLoginRequired
        {
            get { return username == null; }
        }

        /// <summary>
        /// Gets the repository saved within the project.
        /// </summary>
        public string Repository
        {
            get { return repository; }
        }

        /// <summary>
        /// Gets the Obnevio server containing the repository.
        /// </summary>
        public string Server
        {
            get { return server; }
        }
    }
}
