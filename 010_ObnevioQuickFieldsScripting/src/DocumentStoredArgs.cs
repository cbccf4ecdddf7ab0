namespace Obnevio.QuickFields.Scripting
{
    using Obnevio.BatchProcessor.ComponentModel;
    using Obnevio.BatchProcessor.Runtime;
    using Obnevio.QuickFields.ComponentModel;
    using Obnevio.QuickFields.Scripting.Events;
    using Obnevio.QuickFields.Scripting.Workflow;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Event arguments to reference after a document has been stored. This event is only available to scripting implementations at the Session level.
    /// </summary>
    public class DocumentStoredArgs : BaseScriptingArgs
    {
        /// <summary>
        /// Indicates an additional entry type link.
        /// </summary>
        public const string Link = "LINK";

        /// <summary>
        /// Indicates an additional entry type version.
        /// </summary>
        public const string Version = "VERSION";

        /// <summary>
        /// The fields below are built once in the constructor and never reassigned, so every getter
        /// returns the same wrapper objects for the life of these arguments.
        /// </summary>
        private Scripting.ComponentModel.StoredDocument storedDocument;
        private Scripting.ComponentModel.ObnevioDocumentData data;
        private Scripting.ComponentModel.ObnevioEntryData otherEntry;
        /// <summary>
        /// <see cref="Link"/> or <see cref="Version"/>.
        /// </summary>
        private string otherEntryType;
        private Scripting.ComponentModel.ObnevioEntryData folder;
        /// <summary>
        /// Marked NonSerialized, so a copy made by serialization has a null result;
        /// HasStorageError, HasInvalidFields and InvalidFieldNames test for that, while
        /// DocumentWasCreatedByQuickFields, StorageErrors and StartWorkflow read it without a
        /// check.
        /// </summary>
        [NonSerialized]
        private StoreDocumentResult result;

        /// <summary>
        /// Leaves every field null, so the properties return null or false and the null-checked
        /// members fall back to their empty answers.
        /// </summary>
        internal DocumentStoredArgs()
        {
        }

        internal DocumentStoredArgs(Obnevio.QuickFields.ComponentModel.QFDocument document, Obnevio.BatchProcessor.Runtime.StoreDocumentResult storeResult)
        {
            // storeResult.Item is wrapped without a null check, so a result with no item throws
            // here rather than later.
            storedDocument = new Scripting.ComponentModel.StoredDocument(document);
            data = new Scripting.ComponentModel.ObnevioDocumentData(storeResult.Item);
            // Folder and additional entry are optional; when absent, FolderData, AdditionalEntry
            // and AdditionalEntryType stay null.
            if (storeResult.ParentFolder != null)
                folder = new Scripting.ComponentModel.ObnevioEntryData(storeResult.ParentFolder);
            if (storeResult.AdditionalItem != null)
            {
                otherEntry = new Scripting.ComponentModel.ObnevioEntryData(storeResult.AdditionalItem);
                // Expected to be Link or Version, but it is copied as given and not checked
                // against those constants.
                otherEntryType = storeResult.AdditionalItemType;
            }
            result = storeResult;
        }

        /// <summary>
        /// Gets the stored Quick Fields document.
        /// </summary>
        public Obnevio.QuickFields.Scripting.IStoredDocument Document
        {
            get { return storedDocument; }
        }

        /// <summary>
        /// Gets a reference to the Obnevio document representing the stored document.
        /// </summary>
        public ComponentModel.ObnevioDocumentData DocumentData
        {
            get { return data; }
        }

        /// <summary>
        /// Gets a reference to the Obnevio document representing the stored document. Use DocumentData instead of this.
        /// </summary>
        public ComponentModel.ObnevioDocumentData ObnevioData
        {
            // Same object as DocumentData; both properties return the one wrapper.
            get { return data; }
        }

        /// <summary>
        /// Gets the folder that the document was stored in.
        /// </summary>
        public ComponentModel.ObnevioEntryData FolderData
        {
            get { return folder; }
        }

        /// <summary>
        /// Gets the additional entry that was created in addition to the document, or null if no additional entry was created.
        /// </summary>
        public ComponentModel.ObnevioEntryData AdditionalEntry
        {
            get { return otherEntry; }
        }

        /// <summary>
        /// Gets a value indicating if a new document was created. If this value is true, then DocumentData will be a document that has
        /// just been created and is checked out for editing; if this returns false, then DocumentData represents a pre-existing document in the repository,
        /// and any edits made to it will not be committed unless the document is checked in.
        /// </summary>
        public bool DocumentWasCreatedByQuickFields
        {
            get { return result.CreatedNew; }
        }

        /// <summary>
        /// Gets the type of additional linked or versioned document that was stored, or null if no additional entry was stored.
        /// </summary>
        public string AdditionalEntryType
        {
            get { return otherEntryType; }
        }

        /// <summary>
        /// Gets a value indicating if there were errors while storing the document.
        /// </summary>
        public bool HasStorageError
        {
            get { return result != null && result.Errors.Count > 0; }
        }

        /// <summary>
        /// True only when the store result is present and lists at least one invalid field; a
        /// missing result counts as no invalid fields.
        /// </summary>
        public bool HasInvalidFields
        {
            get { return result != null && result.InvalidFields.Count > 0; }
        }

        /// <summary>
        /// Gets a collection of Exceptions encountered while storing the document, or an empty collection if no errors occurred while storing.
        /// </summary>
        public IList<Exception> StorageErrors
        {
            get { return result.Errors; }
        }

        /// <summary>
        /// Returns a new empty list when there is no store result, so callers never get null from
        /// this property.
        /// </summary>
        public ICollection<string> InvalidFieldNames
        {
            get
            {
                if (result == null)
                    return new List<string>();
                return result.InvalidFields;
            }
        }

        /// <summary>
        /// Starts a workflow on the specified server and workflow using the specified stored entry.
        /// </summary>
        /// <param name="workflowServer">The name of the server where the workflow is located.</param>
        /// <param name="workflowName">The workflow definition to start.</param>
        /// <param name="entry">The entry (document or folder) to use when starting the specified workflow.</param>
        /// <returns>True if the workflow was successfully started, false otherwise.</returns>
        public bool StartWorkflow(string workflowServer, string workflowName, ComponentModel.ObnevioEntryData entry)
        {
            // The rule name defaults to "Quick Fields Session " followed by the current session
            // name, for example "Quick Fields Session Invoices".
            return StartWorkflow(workflowServer, workflowName, entry, string.Format("Quick Fields Session {0}", QFManager.CurrentSession.Name));
        }

        /// <summary>
        /// Starts a workflow on the specified server and workflow using the specified stored documents and entry.
        /// </summary>
        /// <param name="workflowServer">The name of the server where the workflow is located.</param>
        /// <param name="workflowName">The workflow definition to start.</param>
        /// <param name="entry">The entry (document or folder) to use when starting the specified workflow.</param>
        /// <param name="ruleName">The name to use as the rule name when starting the workflow.</param>
        /// <returns>True if the workflow was successfully started, false otherwise.</returns>
        public bool StartWorkflow(string workflowServer, string workflowName, ComponentModel.ObnevioEntryData entry, string ruleName)
        {
            // Invalid input returns false without touching the queue: a null entry, an ID of zero
            // or below, or an empty workflow or server name.
            if (entry == null || entry.ID <= 0 || string.IsNullOrEmpty(workflowName) || string.IsNullOrEmpty(workflowServer))
                return false;
            // Any failure, including a malformed EntryGuid or a send error, is recorded through
            // the API and turned into a false return rather than thrown to the script.
            try
            {
                using (CreationServiceClient sc = new CreationServiceClient(workflowServer))
                {
                    Obnevio.Workflow.ComponentModel.WorkflowCreationDetails details = new Obnevio.Workflow.ComponentModel.WorkflowCreationDetails();
                    // Server, repository, user name and SID come from the store result, so this
                    // overload needs these arguments to have been built from a real store.
                    details.Parameters["LfServer"] = result.Server;
                    details.Parameters["LfRepository"] = result.Item.Repository;
                    details.WorkflowName = workflowName;
                    details.RuleName = ruleName;
                    details.Parameters["LfUser"] = result.UserName;
                    details.Parameters["LfUserSID"] = result.UserSID;
                    details.Parameters["LfEntryId"] = entry.ID;
                    details.Parameters["LfEntryPath"] = entry.FullPath;
                    // EntryGuid must parse as a GUID string; otherwise the Guid constructor throws
                    // and the method returns false.
                    details.Parameters["LfEntryGuid"] = new Guid(entry.EntryGuid);
                    details.Parameters["WorkflowStartedMoreThanOnce"] = false;
                    // The request goes onto a message queue, so true means it was handed over for
                    // delivery, not that the workflow has already started.
                    sc.CreateWorkflow(details);
                }
                return true;
            }
            catch (Exception ex)
            {
                API.RecordException(ex);
            }
            return false;
        }

        /// <summary>
        /// Starts a workflow on the specified server and workflow using the specified stored documents and entry.
        /// </summary>
        /// <param name="workflowServer">The name of the server where the workflow is located.</param>
        /// <param name="workflowName">The workflow definition to start.</param>
        /// <param name="entry">The entry (document or folder) to use when starting the specified workflow.</param>
        /// <param name="ruleName">The name to use as the rule name when starting the workflow.</param>
        /// <param name="obnevioServer">The name of the repository server where the entry is located.</param>
        /// <param name="obnevioRepository">The name of the repository where the entry is located.</param>
        /// <param name="userName">The name of the user to use when connecting to the repository and starting the workflow.</param>
        /// <param name="userSID">The user's SID, as a string.</param>
        /// <returns>True if the workflow was successfully started, false otherwise.</returns>
        public bool StartWorkflow(string workflowServer, string workflowName, ComponentModel.ObnevioEntryData entry, string ruleName, string obnevioServer, string obnevioRepository, string userName, string userSID)
        {
            // Same checks and parameters as the overload above, but every repository and user
            // value comes from the caller, so it does not depend on the store result.
            if (entry == null || entry.ID <= 0 || string.IsNullOrEmpty(workflowName) || string.IsNullOrEmpty(workflowServer))
                return false;
            try
            {
                using (CreationServiceClient sc = new CreationServiceClient(workflowServer))
                {
                    Obnevio.Workflow.ComponentModel.WorkflowCreationDetails details = new Obnevio.Workflow.ComponentModel.WorkflowCreationDetails();
                    details.Parameters["LfServer"] = obnevioServer;
                    details.Parameters["LfRepository"] = obnevioRepository;
                    details.WorkflowName = workflowName;
                    details.RuleName = ruleName;
                    details.Parameters["LfUser"] = userName;
                    details.Parameters["LfUserSID"] = userSID;
                    details.Parameters["LfEntryId"] = entry.ID;
                    details.Parameters["LfEntryPath"] = entry.FullPath;
                    details.Parameters["LfEntryGuid"] = new Guid(entry.EntryGuid);
                    details.Parameters["WorkflowStartedMoreThanOnce"] = false;
                    sc.CreateWorkflow(details);
                }
                return true;
            }
            catch (Exception ex)
            {
                API.RecordException(ex);
            }
            return false;
        }
    }
}
