namespace Obnevio.QuickFields.Connection
{
    using System;
    using System.ComponentModel;
    using System.Resources;

    /// <summary>
    /// SR stands for string resx.  It is the name we will use for centralizing all our string constants.
    /// SR essentially defines some constant strings and has some corresponding mapped translated strings in 
    /// StringConstants.neutral.resx.  
    /// 
    /// Note that getting a corresponding translated string from the resx takes some performance, so
    /// we should try to use this only for constants that don't have to be called repeatedly and thus
    /// affect overall performance a lot.  Essentially, if we could clearly tell another developer that their
    /// changing of a string in the resx file would break this project, then we should consider placing it here.  
    /// Otherwise, we should avoid putting it here to avoid the performance issue.  
    /// (consider IdentifiedDocument's engine type value constant in Metadata.Utilities.cs)
    /// </summary>
    internal sealed class SR
    {
        internal const string StorageMethod = "storage method";
        internal const string EngineManager = "engine manager";
        internal const string UnidentifiedDocumentSettings = "unidentified document settings";
        internal const string Engine = "engine";
        internal const string GeneralSettings = "general settings";
        internal const string SlideShow = "slide show";
        internal const string Security = "security";
        internal const string SendingDocumentOptions = "sending document options";
        internal const string UpdatePageOptions = "update page options";
        internal const string MetadataUpdateOptions = "metadata update options";
        internal const string RunWorkflowOptions = "run workflow options";
        internal const string ReviewOptions = "review options";
        internal const string DocumentAccessRightMetadataOptions = "document access rights options";
        internal const string Profile = "profile";
        internal const string QFDocumentProperties = "qf document properties";
        internal const string DocumentProperties = "document properties";
        internal const string ConnectionProfile = "connection profile";
        internal const string Storage = "storage";
        internal const string Workflow = "workflow";
        internal const string Reviewers = "reviewers";
        internal const string WorkflowServer = "workflow server";
        internal const string WorkflowName = "workflow name";
        internal const string WorkflowWebService = "workflow web service";
        internal const string ConnectionServer = "server";
        internal const string ConnectionRepository = "repository";
        internal const string ConnectionUser = "user";
        internal const string DocumentName = "document name";
        internal const string FolderPath = "folder path";
        internal const string WindowsAuthentication = "(Windows Authentication)";
        internal const string ObnevioAuthentication = "(Obnevio Authentication)";
        internal const string DumbString = "{{******NULL*******}}";
        internal const string CaptureEngineProxy = "Obnevio.QuickFields.Processes.Proxies.CaptureEngineProxy";
        internal const string UniversalCaptureProxy = "Obnevio.BatchProcessor.Processes.Proxies.UniversalCaptureProxy";
        internal const string ScanConnectProxy = "Obnevio.BatchProcessor.Processes.Proxies.ScanConnectProxy";
        internal const string TWAINProxy = "Obnevio.BatchProcessor.Processes.Proxies.TWAINProxy";
        internal const string WIAProxy = "Obnevio.BatchProcessor.Processes.Proxies.WIAProxy";
        internal const string KofaxProxy = "Obnevio.BatchProcessor.Processes.Proxies.KofaxProxy";
        /// <summary>
        /// COM ProgIDs in the usual Program.Component.Version form.
        /// </summary>
        internal const string CaptureEngineProgId = "LFCE.BPEngineEx.1";
        internal const string UniversalCaptureProgId = "FileScan81.BPEngineEx.1";
        internal const string ScanConnectProgId = "ScanConnect81.BPEngineEx.1";
        internal const string TWAINProgId = "LFTwain81.BPEngineEx.1";
        internal const string WIAProgId = "WIAScan81.BPEngineEx.1";
        internal const string KofaxProgId = "LFKofax81.BPEngineEx.1";

        internal const string AppServerTimeSpan = "ApplicationServerTimeSpan";
        internal const string RootRelation = "rootitem";
        /// <summary>
        /// Base name of the embedded resources, "Obnevio.QuickFields.Connection.Resource". Moving
        /// the resx or renaming the namespace changes it, and lookups then throw
        /// MissingManifestResourceException. It is the same base name as the one read by the
        /// generated Resource class.
        /// </summary>
        readonly string resourceClass = typeof(SR).Namespace + ".Resource";  //dependant on file location
        
        SR()
        {
            // One ResourceManager per SR instance. It caches loaded resource sets per culture
            // itself.
            resources = new ResourceManager(resourceClass, this.GetType().Assembly); //singleton
        }

        static SR Instance
        {
            get
            {
                // Created on first use.
                if (instance == null)
                {
                    instance = new SR();
                }

                return instance;
            }
        }

        public static ResourceManager Resources
        {
            get
            {
                return Instance.resources;
            }
        }

        public static object GetObject(string name)
        {
            if (Instance == null)
            {
                return null;
            }

            return Instance.resources.GetObject(name);
        }

        /// <summary>
        /// Returns null when the name is not in the resources. The lookup uses the current UI
        /// culture.
        /// </summary>
        public static string GetString(string name)
        {
            if (Instance == null)
            {
                return null;
            }

            return Instance.resources.GetString(name);
        }

        static SR instance;

        ResourceManager resources;
    }

    /// <summary>
    /// If string id is loc-translated, use this attribute instead of the NCLOC one to label a 
    /// display name using the Resources.String mapping.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRDisplayNameAttribute : QFDisplayNameAttribute
    {
        //explanation:
        //http://msdn.microsoft.com/en-us/library/windows/apps/hh965325.aspx/#ResourcesInDesigner_Attributes
        public SRDisplayNameAttribute(string stringId)
            : base(stringId)
        {
            // All caller identify localized names with MS resource string ids
            // So to optimize we:
            //   1. use the passed ID (containing underscore) as the localized name
            //   2. lookup localized name the first time we need to draw the dialog
            // Note: we can't cache it since the UI culture could get changed after the 
            //       ate the component was initialized.
        }

        /// <summary>
        /// On the first read, the stored resource id is replaced by its localized text, using the
        /// UI culture current at that moment. Later reads return the stored text. An id absent from
        /// the resources leaves the display name null.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                if (!this.replaced)
                {
                    DisplayNameValue = SR.GetString(base.DisplayName);
                    this.replaced = true;
                }

                return base.DisplayName;
            }
        }

        /// <summary>
        /// Per attribute instance; set once the id has been replaced.
        /// </summary>
        bool replaced = false;
    }
}
