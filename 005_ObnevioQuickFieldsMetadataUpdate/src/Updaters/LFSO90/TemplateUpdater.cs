using Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.ComponentModel;
using Obnevio.QuickFields.ComponentModel;
using LFSO110Lib;
using System;
using System.Collections.Generic;
using Obnevio.QuickFields.MetadataUpdater.Conflicts;

namespace Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90
{
    /// <summary>
    /// Restores a document class's output fields against its repository in four ordered stages
    /// sharing one 0-100 progress range.
    /// </summary>
    public class TemplateUpdater : TemplateUpdateBase
    {
        private QF8DocumentClass documentClass;

        public TemplateUpdater(QF8DocumentClass documentClass)
        {
            this.documentClass = documentClass;
        }

        /// <summary>
        /// Runs the process to update the template contained in this class.
        /// </summary>
        protected override void OnRunUpdate()
        {
            // RestoreTemplate must run before RestoreAdditionalFields, since it moves removed
            // template fields into AdditionalFields, which the next stage then filters.
            QFFields fields = Context.ItemToUpdate as QFFields;
            RepositoryInfo repositoryInfo = documentClass.Repository;

            // restore fields from the template to output fields
            RestoreTemplate(fields, repositoryInfo, 0, 25);

            // restore additional fields from the template to output fields
            RestoreAdditionalFields(fields, repositoryInfo, 25, 25);

            // restore the QF output field structure from the QF8 template
            RestoreDesign(fields, repositoryInfo, 50, 25);

            // restore the output field value structure from the QF8 values
            RestoreValues(fields, repositoryInfo, 75, 25);
        }


        #region Restore Methods

        /// <summary>
        /// Restore the primary template on the fields.
        /// </summary>
        /// <param name="fields"></param>
        /// <param name="repositoryInfo"></param>
        /// <param name="currentProgress"></param>
        /// <param name="totalProgress"></param>
        private void RestoreTemplate(QFFields fields, RepositoryInfo repositoryInfo, float currentProgress, float totalProgress)
        {
            float currentComplete = currentProgress;
            float progressDelta = 100;
            int restoringIndex = 0;
            int restoringCount = 0;

            // Fields the archive could not restore onto the template; each is either dropped or
            // turned back into an additional field.
            IList<FieldProperties> removedFields = new List<FieldProperties>();
            repositoryInfo.RestoreFromArchive(fields.Template, out removedFields);
            fields.TemplateRequiredFields.Clear();
            fields.TemplateRequiredFields.AddRange(fields.Template.TemplateRequiredFields);

            List<FieldProperties> deletedFields = repositoryInfo.RetrieveDeletedFields();

            List<FieldProperties> confirmedRemovedFields = new List<FieldProperties>();
            if (removedFields != null && removedFields.Count > 0)
            {
                // Walks backwards so RemoveAt(i) does not shift entries not yet visited.
                for (int i = removedFields.Count - 1; i >= 0; i--)
                {
                    FieldProperties field = removedFields[i];

                    bool fieldRemoved = false;

                    foreach (FieldProperties deletedField in deletedFields)
                    {
                        if (string.Equals(deletedField.Name, field.Name, StringComparison.InvariantCultureIgnoreCase))
                        {
                            fieldRemoved = true;
                            removedFields.RemoveAt(i);
                            break;
                        }
                    }
                    // A field the user cannot read is dropped silently rather than offered back as
                    // an additional field.
                    if (!fieldRemoved && !field.HasRight(FieldSecurity.Read))
                    {
                        fieldRemoved = true;
                        removedFields.RemoveAt(i);
                    }
                    if (!fieldRemoved)
                    {
                        confirmedRemovedFields.Add(field);
                    }
                }
                // Any field still in removedFields here was kept in confirmedRemovedFields, so the
                // conflict lets the user edit that confirmed list by reference.
                if (removedFields.Count > 0)
                {
                    Context.WriteUpdateAction(Resources.RemoveFromTemplateConflict, UpdateMessageType.Conflict);
                    ConflictResolveRequest request = new ConflictResolveRequest(typeof(RemovedFromTemplateConflict), ConflictButtons.Resolve, Context);
                    request.ConflictMessage = Resources.RemoveFromTemplateConflict;
                    Context.RaiseConflict(request, ref confirmedRemovedFields);
                }
                // The +1 keeps the divisor above zero when the list is empty; with totalProgress
                // 25 and 4 fields each step adds 5.
                progressDelta = totalProgress / (confirmedRemovedFields.Count + 1);
                restoringCount = confirmedRemovedFields.Count;
                // change back to indie fields
                foreach (FieldProperties removedField in confirmedRemovedFields)
                {
                    Context.FireStatusEvent(Resources.ProcessingTemplateFields, ++restoringIndex, restoringCount, (int)currentComplete);
                    currentComplete += progressDelta;

                    Context.WriteUpdateAction(Resources.ModifyTemplateFieldToIndieField, removedField.Name, UpdateMessageType.Modify);
                    fields.AdditionalFields.Add(removedField);
                }            
            }
        }

        /// <summary>
        /// Restore the additional fields on the fields.
        /// </summary>
        /// <param name="fields"></param>
        /// <param name="repositoryInfo"></param>
        /// <param name="currentProgress"></param>
        /// <param name="totalProgress"></param>
        private void RestoreAdditionalFields(QFFields fields, RepositoryInfo repositoryInfo, float currentProgress, float totalProgress)
        {
            IList<FieldProperties> deletedFields = null;

            repositoryInfo.RestoreFromArchive(fields.AdditionalFields, out deletedFields);

            // remove any archived fields that are still in the audit template, so it is known that the user's changes were lost
            // this is required as of 8.1 since the field will get deleted in the repo, but is still in the audit template

            // create a set of the DB fields still in the template
            HashSet<int> databaseIndieFieldIds = null;

            // Backwards so removal by index leaves earlier entries in place; the id set is built
            // only once and only when there is at least one additional field.
            for (int i = fields.AdditionalFields.Count - 1; i >= 0; i--)
            {
                FieldProperties repoIndieField = fields.AdditionalFields[i];
                if(databaseIndieFieldIds == null)
                {
                    databaseIndieFieldIds = new HashSet<int>();
                    foreach (FieldProperties databaseTemplateField in fields.Template.Fields)
                    {
                        databaseIndieFieldIds.Add(databaseTemplateField.Id);
                    }
                }
                // A field id that is also on the template is treated as a template field, so the
                // additional copy is removed and the template copy wins.
                if(databaseIndieFieldIds.Contains(repoIndieField.Id))
                {
                    fields.AdditionalFields.RemoveAt(i);
                }    
            }

            // Fields reported here were in the archive but no longer exist, so they are only
            // logged, not restored.
            if (deletedFields != null)
            {
                foreach (FieldProperties deletedField in deletedFields)
                {
                    Context.WriteUpdateAction(String.Format(Resources.FieldDeleted, deletedField.Name), UpdateMessageType.Delete);
                }
            }

        }

        /// <summary>
        /// Restore the QF design on the fields.
        /// </summary>
        /// <param name="fields"></param>
        /// <param name="repositoryInfo"></param>
        /// <param name="currentProgress"></param>
        /// <param name="totalProgress"></param>
        private void RestoreDesign(QFFields fields, RepositoryInfo repositoryInfo, float currentProgress, float totalProgress)
        {
            fields.SynchronizeDesignCache();
        }

        /// <summary>
        /// Restore the output field values of the fields.
        /// </summary>
        /// <param name="fields"></param>
        /// <param name="repositoryInfo"></param>
        /// <param name="currentProgress"></param>
        /// <param name="totalProgress"></param>
        private void RestoreValues(QFFields fields, RepositoryInfo repositoryInfo, float currentProgress, float totalProgress)
        {
            // Restore original field name-value pairs
            foreach (FieldProperties property in fields.Fields)
            {
                FieldProperties originalProperty = property.OriginalItem as FieldProperties;

                // A type change takes priority over a rename; only string-to-blob or any change
                // away from blob gets a value converter, other type changes keep values as they
                // are.
                bool isFieldTypeUpdate = (originalProperty != null) && (property.Type != originalProperty.Type);
                if (isFieldTypeUpdate)
                {
                    if ((property.Type == FieldType.BinaryLargeObject && originalProperty.Type == FieldType.String) ||
                        (originalProperty.Type == FieldType.BinaryLargeObject))
                    {
                        StringToBinaryValueUpdater newFieldValueUpdater = new StringToBinaryValueUpdater(property);
                        // Queued on the whole field set in the current pass so the conversion runs
                        // after this restore finishes.
                        Context.QueueUpdate(Context.ItemToUpdate, newFieldValueUpdater, Context.CurrentUpdatePass);
                    }
                }
                else if (property.OriginalItem != null)
                {
                    string originalName = property.OriginalItem.Name;
                    // Compared ignoring case, so a change in letter case alone does not move the
                    // value.
                    if (!string.IsNullOrEmpty(originalName) && !string.Equals(originalName, property.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        // restore the stored value
                        object[] value = fields.GetFieldValue(originalName);
                        // The value is read before the old entry is deleted and then stored under
                        // the new field, otherwise it would be lost.
                        fields.FieldValueStore.DeleteFieldValue(originalName);
                        fields.SetFieldValue(property, value);
                    }
                }
            }
        }

        #endregion
    }
}
