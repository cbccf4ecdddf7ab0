namespace Obnevio.QuickFields.Connection
{
    /// <summary>
    /// Encapsulates all Obnevio QuickFields services.
    /// </summary>
    public interface IApplicationServer
    {
        /// <summary>
        /// Sessions, which control the set of document classes and processes to be applied to a document.
        /// </summary>
        ISessionService SessionService { get; }

        /// <summary>
        /// Document classes, which control the set of fields and tags to be applied to a document belonging to that document class.
        /// </summary>
        IDocumentClassService DocumentClassService { get; }

        /// <summary>
        /// Samples, which are dynamically updated templates associated either with a field or a process.
        /// </summary>
        ISampleService SampleService { get; }

        /// <summary>
        /// Scripts, which are files associated either with a field or a process.
        /// </summary>
        IScriptService ScriptService { get; }

        /// <summary>
        /// User properties and Contacts
        /// </summary>
        IUserService UserService { get; }

        /// <summary>
        /// Security
        /// </summary>
        ISecurityService SecurityService { get; }

        /// <summary>
        /// Processes, which extract fields and tags from documents or document text.
        /// </summary>
        IProcessService ProcessService { get; }

        /// <summary>
        /// Properties and values associated with the application.
        /// </summary>
        ISettingsService SettingsService { get; }

        /// <summary>
        /// Modifications of the database (dirty bit).
        /// </summary>
        IModificationService ModificationService { get; }

        /// <summary>
        /// ExternalServiceManager
        /// </summary>
        IExternalServiceManager ExternalServiceManager { get; }
    }
}
