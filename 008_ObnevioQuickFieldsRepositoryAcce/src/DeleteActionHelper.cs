/*
 * Deletes one repository entry by ID through the connection's session, without opening its
 * document info first as the other helpers do.
 */
using Obnevio.RepositoryAccess;
using Obnevio.QuickFields.Connection;

namespace Obnevio.QuickFields.RepositoryAccess
{
    public static class DeleteActionHelper
    {
        #region Internal Methods
        public static void DeleteHelper(int originalEntryID, BriviZo lfConn)
        {
            global::Obnevio.RepositoryAccess.Entry.Delete(originalEntryID, lfConn.ISession);
        }
        #endregion
    }
}
