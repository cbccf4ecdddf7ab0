/*
 * Matches a stored public stamp to the stamp in the connected repository and brings the two in
 * line. TryUpdateStampByName looks the stamp up by its Id and reports whether one was found.
 * UpdateStampProperties then copies the stored name onto the repository stamp and takes the
 * current connection's user and repository into the stored properties.
 */
using Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.BatchProcessor.UI;
using LFSO110Lib;
using System.Runtime.InteropServices;

namespace Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90
{
    /// <summary>
    /// Updater class for PublicStamps
    /// </summary>
    public class PublicStampUpdater : LFSO90UpdateBase
    {
        protected override void OnRunUpdate()
        {
        }
                
        /// <summary>
        /// An Id of -1 returns false without a lookup. A COM error returns false only when
        /// LFSOException recognises it and its code says the stamp does not exist; any other
        /// exception is rethrown with throw, which keeps its stack.
        /// </summary>
        protected virtual bool TryUpdateStampByName(StampProperties stampToUpdate, out ILFCommonStamp databaseStamp)
        {
            databaseStamp = null;
            try
            {
                if (stampToUpdate.Id == -1)
                {
                    // skip if id == -1
                    return false;
                }
                else
                {
                    databaseStamp = Database.GetPublicStampByID(stampToUpdate.Id);
                    return true;
                }
            }
            catch (COMException ex)
            {
                if (LFSOException.IsLFSOException(ex))
                {
                    LFSOException lfsoEx = new LFSOException(ex);
                    if (lfsoEx.ErrorCode == ErrorCodes.DBENGINE_STAMP_DOES_NOT_EXIST)
                    {
                        return false;
                    }
                }
                throw;
            }
        }

        protected virtual bool TryUpdateStampById(StampProperties stamp)
        {
            return false;
        }

        protected virtual void UpdateStampProperties(StampProperties stampToUpdate, ILFCommonStamp databaseStamp)
        {
            if (databaseStamp.Name != stampToUpdate.Name)
            {
                databaseStamp.Name = stampToUpdate.Name;
                Context.WriteUpdateAction(Resources.ModifyProperty, Resources.PropertyName, stampToUpdate.Name, databaseStamp.Name, UpdateMessageType.Modify);
            }
            // User and repository come from the live connection, so the stored stamp follows the
            // logged-on session rather than its saved values.
            string user = Connection.UserName;
            if (stampToUpdate.User != user)
            {
                stampToUpdate.User = user;
                Context.WriteUpdateAction(Resources.ModifyProperty, Resources.PropertyUser, stampToUpdate.User, user, UpdateMessageType.Modify);
            }
            /// Repository name is case sensitive so it needs to match what's 
            /// returned by the GetDatabases() function
            string repository = Connection.DatabaseName;
            if (stampToUpdate.Repository != repository)
            {
                stampToUpdate.Repository = repository;
                Context.WriteUpdateAction(Resources.ModifyProperty, Resources.PropertyUser, stampToUpdate.User, user, UpdateMessageType.Modify);
            }
        }
    }
}
