/*
 * Loads one document with a given document class, saves it when loading left it modified, and
 * unloads it again. During a migration update it also moves the document in the session tree. A
 * document whose folder belongs to a repository other than the connected one is taken out of that
 * folder. It is then placed in a folder of the same name under the connected repository, and
 * missing repository and folder entries are created. Failures are logged with message and trace
 * and shown to the user.
 */
using System;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.QuickFields.ComponentModel;
using LFSO110Lib;
using Obnevio.BatchProcessor;
using System.Windows.Forms;
using Obnevio.BatchProcessor.UI;
using Obnevio.Project;

namespace Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90
{
    /// <summary>
    /// :<see cref="UpdaterBase"/> class for simple document updates (which only call LoadDocument and
    /// UnloadDocument).
    /// </summary>
    public class SimpleDocumentUpdater : UpdaterBase
    {
        /// <summary>
        /// Class handed to LoadDocument; set once by the constructor.
        /// </summary>
        private DocumentClass documentClassToUse;

        /// <summary>
        /// Creates a document updater which will call only LoadDocument and UnloadDocument
        /// on the document or document template.
        /// </summary>
        /// <param name="documentClass"></param>
        public SimpleDocumentUpdater(DocumentClass documentClass)
        {
            this.documentClassToUse = documentClass;
        }

        protected override void OnRunUpdate()
        {
            // can not cancel this operation
            Context.CanBeCancelled = false;
            // Items that are not a QFDocument pass through with no action.
            QFDocument document = Context.ItemToUpdate as QFDocument;
            try
            {
                if (document != null)
                {
                    Context.WriteLogMessage(Resources.UpdatingDocument_Load, document.Name, document.StorageItemId);
                    document.LoadDocument(documentClassToUse);

                    if (document.IsModified)
                    {
                        // force a save with the close because this is a migration (which is not recognized as 
                        // a modification)
                        document.Save();
                        Context.WriteLogMessage(Resources.UpdatingDocument_Save);
                    }

                    Context.WriteLogMessage(Resources.UpdatingDocument_Unload);

                    if (Context.IsMigrationUpdate)
                    {
                        DocumentClass currentClass = document.DocumentClass;
                        // The connected repository's name, taken from the ILFConnection service,
                        // is the target for placement.
                        string currentRepository = GetService<LFSO110Lib.ILFConnection>().DatabaseName;
                        bool useTreeViewer = BPManager.Instance.SessionTreeViewer != null;

                        Folder parentFolder = document.Parent as Folder;
                        // A document with no folder parent always has to be added to one below.
                        bool needsAdd = parentFolder == null;
                        string expectedFolder = null;
                        ISession session = BPManager.Instance.FindSession(document.DocumentClass);
                                                                        
                        if (parentFolder != null)
                        {
                            // make sure its in the correct parent folder -- it might not
                            // be if the original repo != current repo
                            expectedFolder = parentFolder.Name;
                            Repository oldRepository = parentFolder.Parent as Repository;

                            // string.Equals here is ordinal and case-sensitive, so names differing
                            // only in case count as different repositories and trigger the move.
                            if (oldRepository != null
                                && !string.Equals(oldRepository.Name, currentRepository))
                            {
                                // hide from the user
                                if (useTreeViewer)
                                {
                                    BPManager.Instance.SessionTreeViewer.RemoveItem(document);
                                }

                                // remove from the parent
                                parentFolder.Remove(document);
                                needsAdd = true;

                                // see if we need to remove this one
                                if (parentFolder.Count == 0)
                                {
                                    // remove the parent -- <do not> delete it since its still in use on disk!
                                    BPManager.Instance.ItemProcessor.DeleteItem(parentFolder);
                                }
                            }
                        }
                        
                        // Without a session for the document's class no repository or folder is
                        // looked up, so a document taken out of its folder above is not added back
                        // here.
                        if (session != null)
                        {
                            if (string.IsNullOrEmpty(expectedFolder))
                            {
                                // With no old folder, the document's own FolderPath names the
                                // target folder.
                                expectedFolder = document.FolderPath;
                            }
                            Repository repository = session.DocumentManager.GetRepository(currentRepository);
                            if (repository == null)
                            {
                                repository = new Repository();
                                repository.Name = currentRepository;
                                // add the repository
                                Runtime.AddItemOptions repositoryOptions = new Runtime.AddItemOptions();
                                // The suggested index is Count - 1, or 0 for an empty manager:
                                // with three entries it is 2.
                                repositoryOptions.SuggestedIndex = session.DocumentManager.Count == 0 ? 0 : session.DocumentManager.Count - 1;
                                repositoryOptions.SelectAfterAdd = false;
                                BPManager.Instance.ItemProcessor.AddItem(session.DocumentManager, repository, repositoryOptions);
                                session.DocumentManager.Add(repository);
                            }
                            // find the folder
                            if (repository != null)
                            {
                                // The target folder is looked up by name in the connected
                                // repository and created there when absent.
                                parentFolder = repository.GetFolder(expectedFolder);
                                if (parentFolder == null)
                                {
                                    // create the folder
                                    parentFolder = new Folder();
                                    parentFolder.Name = expectedFolder;
                                    Runtime.AddItemOptions folderOptions = new Runtime.AddItemOptions();
                                    folderOptions.SuggestedIndex = -1;
                                    folderOptions.SelectAfterAdd = false;
                                    BPManager.Instance.ItemProcessor.AddItem(repository, parentFolder, folderOptions);
                                    repository.Add(parentFolder);
                                }
                            }

                            // The document is added only when it had no folder or was taken out of
                            // its old one, so a document that stayed in its folder is not added
                            // again.
                            if (parentFolder != null && needsAdd)
                            {                              
                                Runtime.AddItemOptions documentOptions = new Runtime.AddItemOptions();
                                documentOptions.SelectAfterAdd = false;
                                documentOptions.SuggestedIndex = -1;
                                parentFolder.Add(document);
                                BPManager.Instance.ItemProcessor.AddItem(parentFolder, document, documentOptions);
                            }
                        }
                    }

                    document.UnloadDocument();
                }
            }catch(Exception ex){
                // The message goes to the log and the full exception text to the trace before
                // ShowErrorMessage is called with true; the exception is not rethrown.
                Context.WriteLogMessage(ex.Message);
                Context.WriteTraceMessage(ex.ToString());

                BaseProject.ShowErrorMessage(ex, true);
            }
        }
    }
}
