/*
 * Sets the named template on one repository entry and saves it, passing the negated clear flag to
 * SetTemplate. Errors are rethrown unchanged, and the entry info is still disposed by the using
 * block.
 */
using Obnevio.RepositoryAccess;
using Obnevio.QuickFields.Connection;
using System;

namespace Obnevio.QuickFields.RepositoryAccess
{
    
    public static class AssignTemplateActionHelper
    {
        #region Internal Methods
        public static void AssignTemplateHelper(int resolvedEntryID, BriviZo lfConn, string Template, bool ClearFieldsFromPreviousTemplate)
        {
            using (DocumentInfo documentInfo = Document.GetDocumentInfo(resolvedEntryID, lfConn.ISession))
            {
                try
                {
                    // If SetTemplate throws, Save is skipped, so the template change is not
                    // stored.
                    documentInfo.SetTemplate(Template, !ClearFieldsFromPreviousTemplate);
                    documentInfo.Save();
                }
                catch (Exception)
                {
                    // On any failure the error is passed on to the caller.
                    throw;
                }
            }
        }
        #endregion
    }
}
