using System;
using QFCS = Obnevio.QuickFields.ComponentModel;
using Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90;
using Obnevio.QuickFields.MetadataUpdater.Conflicts;
using LFBP = Obnevio.BatchProcessor;
using LFSO = LFSO110Lib;
using LFCS = Obnevio.BatchProcessor.ComponentModel;
using Obnevio.ComponentModel;
using Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.ComponentModel;

namespace Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90
{
    /// <summary>
    /// Represents a class allows updates to field value store
    /// </summary>
    public class FieldValueStoreUpdater : FieldUpdateBase
    {
        #region FieldValueStoreUpdater Overrides

        /// <summary>
        /// Performs the update
        /// </summary>
        protected override void OnRunUpdate()
        {
            QFCS.QFFields fields = Context.ItemToUpdate as QFCS.QFFields;
            // A copy is taken before clearing: each field still in the collection gets its stored
            // value back, and the values left over are fed through conflict resolution.
            LFCS.FieldValueStore originalValues = fields.CreateCopyOfFieldValues(true);

            fields.ClearFieldValues();

            int progressCount;
            int maxCount = fields.Fields.Count;

            float progress = 0;
            float stepProgress = 100.0f / (maxCount + 1);
            if (maxCount > 0 || originalValues.FieldCount > 0)
            {
                Context.WriteUpdateAction(Resources.UpdateFieldValueStore, UpdateMessageType.Update);
                progressCount = 0;
                foreach (LFCS.FieldProperties field in fields.Fields)
                {
                    Context.FireStatusEvent(Resources.UpdatingFieldValueProgress, ++progressCount, maxCount, (int)progress); progress += stepProgress;
                    fields.SetFieldValue(field, (object[])originalValues[field.Name]);
                    originalValues.DeleteFieldValue(field.Name);
                }
                // Each non-empty value left over raises a conflict. Skipped values are dropped,
                // since the store has already been cleared.
                if (originalValues.FieldCount > 0)
                {
                    foreach (string fieldKeyValue in originalValues.GetNonEmptyFields())
                    {
                        Context.WriteUpdateAction(Resources.FieldValueConflict, fieldKeyValue, UpdateMessageType.Conflict);

                        FieldValueConflictEvent conflict = new FieldValueConflictEvent(fieldKeyValue, (object[])originalValues[fieldKeyValue], fields);
                        ConflictResolveRequest request = new ConflictResolveRequest(typeof(FieldValueConflict), ConflictButtons.SkipResolve, Context);
                        request.ConflictMessage = string.Format(Resources.FieldValueConflict, fieldKeyValue);
                        if (Context.RaiseConflict(request, ref conflict) == ConflictResult.Resolve)
                        {
                            // check if we got a field in return
                            IValued value = conflict.FieldToSet;

                            if (value != null)
                            {
                                if (value.ExpectedValueType == typeof(LFCS.FieldProperties))
                                {
                                    LFCS.FieldProperties newField = value.Value as LFCS.FieldProperties;
                                    // we need to look up the value store now.
                                    fields.SetFieldValue(newField, (object[])originalValues[fieldKeyValue]);
                                }
                                else if (value.ExpectedValueType == typeof(LFSO.ILFTemplateField))
                                {
                                    // we need to recompile the value store
                                    LFSO.ILFTemplateField field = (LFSO.ILFTemplateField)value.Value;
                                    // A repository field that is not yet in the collection gets
                                    // its own updater, which runs immediately with the saved
                                    // values.
                                    AddNewFieldUpdater additionalFieldUpdater = new AddNewFieldUpdater(field, (object[])originalValues[fieldKeyValue]);
                                    Context.RunUpdateInPlace(fields, additionalFieldUpdater);
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region FieldValueStoreUpdater Members
      
        /// <summary>
        /// Only a change from String to BinaryLargeObject queues a conversion, and the conversion
        /// runs in the current pass.
        /// </summary>
        private void CheckAndPerformDataMigration(LFCS.FieldProperties field, LFCS.FieldProperties originalField)
        {
            // check if data migration needs to be performed
            if (field.Type == Obnevio.ComponentModel.FieldType.BinaryLargeObject && originalField.Type == Obnevio.ComponentModel.FieldType.String)
            {
                StringToBinaryValueUpdater binaryUpdater = new StringToBinaryValueUpdater(field);
                Context.QueueUpdate(Context.ItemToUpdate, binaryUpdater, Context.CurrentUpdatePass);
            }
        }
        #endregion
    }
}
