/*
 * Re-links the fields used by real-time revision processes to the fields of the current document
 * class. OnRunUpdate divides the progress bar among the processes and, for each data process,
 * repairs the trigger fields and then the output fields through UpdateFields. RestoreField matches
 * each field against the class's template fields, and a match copies the template field's identity
 * onto it through RestoreFieldFromField. Trigger fields with no match are removed; output fields
 * with no match are only logged.
 */
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.BatchProcessor.UI;
using Obnevio.QuickFields.ComponentModel;
using Obnevio.QuickFields.Processes.Revision;
using System;
using System.Collections.Generic;

namespace Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90
{
    /// <summary>
    /// Updater for DataFile/EDocument/Form Real Time Processes
    /// </summary>
    public class RealTimeProcessUpdater : UpdaterBase
    {

        protected override void OnRunUpdate()
        {
            if (Context.ItemToUpdate is ISupportRevisionProcessing)
            {
                ISupportRevisionProcessing supportsRevisions = (ISupportRevisionProcessing)Context.ItemToUpdate;
                float currentProgressPercentage = 0F;
                // Each process gets an equal share of 100, with one spare share: three processes
                // give 100 / 4 = 25 each.
                float progress = 100F / (supportsRevisions.RevisionProcesses.Count + 1);
                foreach (RevisionProcess rp in supportsRevisions.RevisionProcesses)
                {
                    Context.WriteUpdateAction(Resources.UpdatingProcessAction, rp.Name, UpdateMessageType.Message);
                    Context.FireStatusEvent(Resources.UpdatingProcessStatus, (int)currentProgressPercentage);
                    if (rp is DataRevisionProcess)
                    {
                        // A data process splits its share in half, one half for trigger fields and
                        // one for output fields; the second half is added even when the action has
                        // no output fields.
                        float scaledProcessProgress = progress / 2;
                        DataRevisionProcess process = (DataRevisionProcess)rp;                        
                        UpdateFields(process.Trigger, currentProgressPercentage, scaledProcessProgress);
                        currentProgressPercentage += scaledProcessProgress;
                        if (process.Action is DataOutputFieldProcessAction)
                        {
                            UpdateFields(((DataOutputFieldProcessAction)process.Action).OutputFields, currentProgressPercentage, scaledProcessProgress);                            
                        }
                        currentProgressPercentage += scaledProcessProgress;
                    }
                    else
                    {
                        currentProgressPercentage += progress;
                    }
                }
            }
        }

        /// <summary>
        /// currentProgress is a copy, so the caller advances its own total afterwards. Each field
        /// adds totalProgress / (count + 1): with 12.5 and four fields the step is 2.5, and the
        /// reported values run from start + 2.5 to start + 10. The cast to QFDocumentClass throws
        /// InvalidCastException for any other item type.
        /// </summary>
        private void UpdateFields(List<DataOutputField> list, float currentProgress, float totalProgress)
        {
            IList<FieldProperties> templateFields = ((QFDocumentClass)Context.ItemToUpdate).DocumentProperties.Fields.GetFields(GetFieldOptions.PartitionedTypeId, SortFieldMethods.Alphabetical);
            float progress = totalProgress / (list.Count + 1f);
            int fieldCount = list.Count;
            int numDone = 0;

            for (int i = list.Count - 1; i >= 0; i--)
            {
                numDone++;
                currentProgress += progress;
                Context.FireStatusEvent(Resources.ProcessingTemplateFields, numDone, fieldCount, (int)currentProgress);
                if (!RestoreField(list[i].Field, templateFields))
                {
                    Context.WriteUpdateAction(Resources.CouldNotUpdateOutputField, list[i].Field.Name, list[i].Value, UpdateMessageType.Delete);
                }
            }
        }

        private void UpdateFields(DataProcessTrigger dataProcessTrigger, float currentProgress, float totalProgress)
        {
            IList<FieldProperties> templateFields = ((QFDocumentClass)Context.ItemToUpdate).DocumentProperties.Fields.GetFields(GetFieldOptions.PartitionedTypeId, SortFieldMethods.Alphabetical);
            float progress = totalProgress / (dataProcessTrigger.Fields.Count + 1f);
            int fieldCount = dataProcessTrigger.Fields.Count;
            int numDone = 0;

            // Walking from the last index down lets RemoveAt drop the current field without
            // shifting fields not yet visited.
            for (int i = dataProcessTrigger.Fields.Count - 1; i >=0; i--)
            {
                numDone++;
                currentProgress += progress;
                Context.FireStatusEvent(Resources.ProcessingTemplateFields, numDone, fieldCount, (int)currentProgress);
                if (!RestoreField(dataProcessTrigger.Fields[i], templateFields))
                {
                    // remove the trigger & delete the process using same name
                    Context.WriteUpdateAction(Resources.FieldDeleted, dataProcessTrigger.Fields[i].Name, UpdateMessageType.Delete);
                    dataProcessTrigger.Fields.RemoveAt(i);
                }
            }
        }
        
        /// <summary>
        /// Retrieve the original field from the template field
        /// </summary>
        /// <param name="fieldToRestore"></param>
        /// <param name="classFields"></param>
        /// <returns></returns>
        private bool RestoreField(FieldProperties fieldToRestore, IEnumerable<FieldProperties> classFields)
        {
            // The first template field that matches wins. A migrated template field matches on its
            // original item's name, ignoring case. A field that is not migrated matches on equal
            // Id, and only when that Id is zero or more, so negative ids never match.
            foreach (FieldProperties field in classFields)
            {
                if (field.IsMigrated)
                {
                    if (field.OriginalItem != null && string.Equals(fieldToRestore.Name,
                        field.OriginalItem.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        RestoreFieldFromField(fieldToRestore, field);
                        return true;
                    }
                }
                else if(fieldToRestore.Id == field.Id && field.Id >= 0)
                {
                    RestoreFieldFromField(fieldToRestore, field);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only identity data is copied (original item, Id, name, repository, user and time stamp),
        /// so the field's other settings stay as they were.
        /// </summary>
        private void RestoreFieldFromField(FieldProperties fieldToRestore, FieldProperties archivedField)
        {
            fieldToRestore.OriginalItem = archivedField.OriginalItem;
            fieldToRestore.Id = archivedField.Id;
            fieldToRestore.Name = archivedField.Name;
            fieldToRestore.Repository = archivedField.Repository;
            fieldToRestore.User = archivedField.User;
            fieldToRestore.TimeStamp = archivedField.TimeStamp;
        }
    }
}
