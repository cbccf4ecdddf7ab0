/*
 * Rechecks each long-term (independent) field stored in the repository info against the repository
 * and rebuilds it from the field found there. A field that is not found goes to the deleted list,
 * and so does a rebuilt copy that lacks the ApplyIndependently right. The rest go to the new list,
 * and both lists are handed to the repository info in one call at the end.
 */
using System;
using System.Collections.Generic;
using Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90;
using LFSO = LFSO110Lib;
using LFCS = Obnevio.BatchProcessor.ComponentModel;
using LFBP = Obnevio.BatchProcessor;
using Obnevio.QuickFields.MetadataUpdater.Conflicts;
using QFCS = Obnevio.QuickFields.ComponentModel;
using Obnevio.BatchProcessor.ComponentModel;

namespace Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90
{
    /// <summary>
    /// Represents a field updater for independent field updates.
    /// </summary>
    public class RepositoryInfoIndependentFieldUpdater : FieldUpdateBase
    {
        #region FieldUpdateBase Overrides

        /// <summary>
        /// Performs the field update
        /// </summary>
        protected override void OnRunUpdate()
        {
            LFCS.RepositoryInfo info = Context.ItemToUpdate as LFCS.RepositoryInfo;
            // The loop walks this snapshot rather than info.LongTermFields itself.
            List<LFCS.FieldProperties> independentFields = new List<LFCS.FieldProperties>(info.LongTermFields);
            
            List<LFCS.FieldProperties> newIndependentFields = new List<LFCS.FieldProperties>();
            List<LFCS.FieldProperties> deletedFields = new List<LFCS.FieldProperties>();

            float progress = 0;
            // The +1 keeps the divisor non-zero for an empty list; 3 fields step by 25.
            float stepProgress = 100.0f / (independentFields.Count + 1);


            foreach (LFCS.FieldProperties originalField in independentFields)
            {
                Context.FireStatusEvent(Resources.IndieFieldUpdate, originalField.Name, (int)progress);
                LFSO.ILFTemplateField field = null;
                // A migration update matches by name only; otherwise the ID is tried first and the
                // name is the fallback, so a renamed field is still found by its ID.
                if (Context.IsMigrationUpdate)
                {
                    field = GetFieldByName(originalField, -1);
                }
                else
                {
                    field = GetFieldById(originalField, -1);
                    if (field == null)
                    {
                        field = GetFieldByName(originalField, -1);
                    }
                }
                if (field == null)
                {
                    Context.WriteUpdateAction(Resources.FieldDeleted, originalField.Name, UpdateMessageType.Delete);
                    deletedFields.Add(originalField);
                }
                else
                {
                    LFCS.FieldProperties fieldToUpdate = new LFCS.FieldProperties();

                    fieldToUpdate.Id = field.ID;
                    fieldToUpdate.Name = field.Name;

                    fieldToUpdate.Repository = Database.Name;
                    fieldToUpdate.User = Connection.UserName;
                    // int.MaxValue marks the rank as undefined.
                    fieldToUpdate.Rank = int.MaxValue; // undefined rank

                    // The old field is kept as OriginalItem on migration or when the name changed;
                    // the comparison ignores case, so a case-only rename does not count.
                    if (Context.IsMigrationUpdate || !string.Equals(fieldToUpdate.Name, originalField.Name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        fieldToUpdate.OriginalItem = new LFCS.ObnevioItemProperties(originalField);
                    }

                    Context.WriteUpdateAction(Resources.IndieFieldUpdate, fieldToUpdate.Name, UpdateMessageType.Update);

                    UpdateBaseProperties(fieldToUpdate, originalField, field, progress, stepProgress);

                    if (fieldToUpdate.HasRight(Obnevio.ComponentModel.FieldSecurity.ApplyIndependently))
                    {
                        newIndependentFields.Add(fieldToUpdate);
                    }
                    else
                    {
                        // Here the rebuilt field, not the original, is what is passed as deleted.
                        deletedFields.Add(fieldToUpdate);
                    }
                }
                progress += stepProgress;
            }

            info.UpdateArchivedLongTermFields(newIndependentFields, deletedFields);
        }
      

        #endregion
    }
}
