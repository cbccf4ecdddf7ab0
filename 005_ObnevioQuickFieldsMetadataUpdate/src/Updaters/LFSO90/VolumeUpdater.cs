/*
 * Matches a stored volume to a volume in the database and rewrites the stored volume's id, name,
 * user and repository to the database's values. Folder volume templates are skipped. The database
 * volume is looked up by name first, then by id, and the id lookup is skipped in migration runs.
 * If neither lookup finds it, the user is asked to pick a volume through a conflict. Each changed
 * property is logged with its old and new value before it is overwritten.
 */
using System;
using LFSO110Lib;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.Collections;
using Obnevio.BatchProcessor;
using System.Runtime.InteropServices;
using Obnevio.QuickFields.MetadataUpdater.Conflicts;

namespace Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90
{
    public class VolumeUpdater : VolumeUpdateBase
    {
        protected override void OnRunUpdate()
        {
            VolumeProperties fromVolume = Context.ItemToUpdate as VolumeProperties;

            if (fromVolume.IsFolderVolumeTemplate)
            {
                // always skip folder volumes when in LFSO migration mode. this works since
                // all the volumes will be updated after the QF8 templates have been updated.
                return;
            }

            ILFVolume toVolume = null;

            if (!String.IsNullOrEmpty(fromVolume.Name))
            {
                Context.FireStatusEvent(Resources.RetrieveVolumeByName, 25);

                // A COM error whose code is EntryNotFound is swallowed, leaving toVolume null so
                // the id lookup or the conflict can follow. Any other error is rethrown.
                try
                {
                    toVolume = GetCachedDatabaseVolume(fromVolume.Name);
                }
                catch (COMException exception)
                {
                    if (LFSOException.IsLFSOException(exception))
                    {
                        LFSOException lfsoException = new LFSOException(exception);
                        if (lfsoException.ErrorCode != ErrorCode.EntryNotFound)
                        {
                            throw;
                        }
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            // The id lookup runs only when the name lookup found nothing, the id is positive, and
            // this is not a migration run.
            if ((toVolume == null) && (fromVolume.Id > 0) && (!Context.IsMigrationUpdate))
            {
                Context.FireStatusEvent(Resources.RetrieveVolumeById, fromVolume.Id, 50);

                try
                {
                    toVolume = GetCachedDatabaseVolume(fromVolume.Id);
                }
                catch (COMException exception)
                {
                    if (LFSOException.IsLFSOException(exception))
                    {
                        LFSOException lfsoException = new LFSOException(exception);
                        if (lfsoException.ErrorCode != ErrorCode.EntryNotFound)
                        {
                            throw;
                        }
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            if (toVolume == null)
            {
                Context.WriteUpdateAction(Resources.VolumeNotFoundConflict, fromVolume.Name, UpdateMessageType.Conflict);
                ConflictResolveRequest resolveRequest = new ConflictResolveRequest(typeof(VolumeNotFoundConflict), ConflictButtons.Resolve, Context);
                resolveRequest.ConflictMessage = String.Format(Resources.VolumeNotFoundConflict, fromVolume.Name);
                // The user's choice comes back through the ref parameter. If it is still null
                // afterwards, the update block below is skipped.
                Context.RaiseConflict(resolveRequest, ref toVolume);
                if (toVolume == null)
                {
                    // This flags folderless volumes as not existing.
                    fromVolume = new VolumeProperties();
                }
            }
            if (toVolume != null)
            {
                int currentStep = 0;
                int totalSteps = 4;
                float currentComplete = 75;
                // With 4 steps the progress increment is 25/5 = 5, so the four reports read 75,
                // 80, 85 and 90.
                float progressDelta = 25.0f / (totalSteps + 1);

                Context.FireStatusEvent(Resources.UpdatingVolumeProperties, ++currentStep, totalSteps, (int)currentComplete);
                currentComplete += progressDelta;
                Context.WriteUpdateAction(Resources.VolumeUpdate, toVolume.Name, UpdateMessageType.Update);

                if (fromVolume.Id != toVolume.ID)
                {
                    Context.WriteUpdateAction(Resources.ModifyProperty, Resources.PropertyId, fromVolume.Id, toVolume.ID, UpdateMessageType.Modify);
                    fromVolume.Id = toVolume.ID;
                }
                Context.FireStatusEvent(Resources.UpdatingVolumeProperties, ++currentStep, totalSteps, (int)currentComplete);
                currentComplete += progressDelta;

                // The comparison is ordinal and case-sensitive, so a name differing only in letter
                // case is still rewritten and logged.
                if (fromVolume.Name != toVolume.Name)
                {
                    Context.WriteUpdateAction(Resources.ModifyProperty, Resources.PropertyName, fromVolume.Name, toVolume.Name, UpdateMessageType.Modify);
                    fromVolume.Name = toVolume.Name;
                }
                Context.FireStatusEvent(Resources.UpdatingVolumeProperties, ++currentStep, totalSteps, (int)currentComplete);
                currentComplete += progressDelta;

                // The user and repository come from the current connection and database, not from
                // the matched volume.
                string nativeUser = Connection.UserName;
                if (fromVolume.User != nativeUser)
                {
                    Context.WriteUpdateAction(Resources.ModifyProperty, Resources.PropertyUser, fromVolume.User, nativeUser, UpdateMessageType.Modify);
                    fromVolume.User = nativeUser;
                }
                Context.FireStatusEvent(Resources.UpdatingVolumeProperties, ++currentStep, totalSteps, (int)currentComplete);
                currentComplete += progressDelta;


                string nativeRepository = Database.Name;
                if (fromVolume.Repository != nativeRepository)
                {
                    Context.WriteUpdateAction(Resources.ModifyProperty, Resources.PropertyRepository, fromVolume.Repository, nativeRepository, UpdateMessageType.Modify);
                    fromVolume.Repository = nativeRepository;
                }
            }
        }
    }
}
