/*
 * Reconciles one field definition against the fields the template held before the update and,
 * failing that, against the independent fields kept alongside it. It copies properties from the
 * matching entry into the definition and adds the definition to the template's field list.
 * Matching looks for a case-insensitive name match and, outside migrations, an id match; when the
 * two point to different entries, the id match wins and a conflict is logged. A found entry is
 * removed from its list (in an id/name conflict, the name-matched one), so the caller's lists
 * shrink as fields are consumed.
 */
using System.Collections.Generic;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.QuickFields.ComponentModel;
using LFSO110Lib;
using Obnevio.BatchProcessor;

namespace Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90
{
    public class TemplateFieldUpdater : FieldUpdateBase
    {
        /// <summary>
        /// Both lists are held by reference and modified by OnRunUpdate. templateField is passed on
        /// to the base-property update, and defaultRanking to the design-property update.
        /// </summary>
        public TemplateFieldUpdater(QFFields fields, TemplateProperties template, ILFTemplateField templateField, List<FieldProperties> originalTemplateFields, List<FieldProperties> indieFields, int defaultRanking) : base()
        {
            this.fields = fields;
            this.template = template;
            this.templateField = templateField;
            this.originalTemplateFields = originalTemplateFields;
            this.indieFields = indieFields;
            this.defaultRanking = defaultRanking;
        }

        protected override void OnRunUpdate()
        {
            FieldProperties fieldDefinition = this.Context.ItemToUpdate as FieldProperties;
            FieldProperties originalIdField = null;
            FieldProperties originalNameField = null;
            FieldProperties indieIdField = null;
            FieldProperties indieNameField = null;
            float currentProgress = 0;
            // Scanning the original fields takes up to about 15 progress points: with 4 fields
            // each step is 15 / 5 = 3, so progress reaches 12 after a full scan.
            float progressPerLoop = 15f / (originalTemplateFields.Count + 1);
            this.Context.WriteUpdateAction(Resources.FieldUpdate, fieldDefinition.Name, UpdateMessageType.Update);
            if (originalTemplateFields.Count > 0)
            {
                foreach (FieldProperties originalField in originalTemplateFields)
                { //Going through the original fields in the template
                    this.Context.FireStatusEvent(Resources.FindingFieldLocatoion, (int)currentProgress);
                    currentProgress += progressPerLoop;
                    if (string.Compare(originalField.Name, fieldDefinition.Name, true) == 0)
                    {
                        originalNameField = originalField;
                    }
                    // Migrations skip the id test, so only names can match; outside migrations ids
                    // must be exactly equal.
                    if (originalField.Id == fieldDefinition.Id && !this.Context.IsMigrationUpdate)
                    { //Found in template
                        originalIdField = originalField;
                    }
                    // The loop stops early once both a name match and an id match are known; they
                    // may be the same entry.
                    if (originalIdField != null && originalNameField != null)
                    {
                        break;
                    }
                }
            }
            bool foundInTemplate = originalIdField != null || originalNameField != null;
            // Independent fields are searched only when the template had no match, and progress
            // continues from where the template scan stopped. For example, 3 independent fields
            // add 15 / 4 = 3.75 per step.
            if (!foundInTemplate && indieFields.Count > 0)
            { //If it wasnt found in template we check in the individual fields under process settings
                progressPerLoop = 15f / (indieFields.Count + 1);
                foreach (FieldProperties indieField in indieFields)
                {
                    this.Context.FireStatusEvent(Resources.FindingFieldLocatoion, (int)currentProgress);
                    currentProgress += progressPerLoop;
                    if (string.Compare(indieField.Name, fieldDefinition.Name, true) == 0)
                    {
                        indieNameField = indieField;
                    }
                    if (indieField.Id == fieldDefinition.Id && !this.Context.IsMigrationUpdate)
                    { //Found in Indie
                        indieIdField = indieField;
                    }
                    if (indieIdField != null && indieNameField != null)
                    {
                        break;
                    }
                }
            }
            bool foundInIndie = indieIdField != null || indieNameField != null;
            FieldProperties fieldToUpdateFrom = null;
            if (foundInIndie && foundInTemplate)
            { //If the field appears in both the template and indie fields
                this.Context.WriteUpdateAction(Resources.FieldInBothConflict, UpdateMessageType.Conflict);
                if (indieIdField != indieNameField)
                {
                    this.Context.WriteUpdateAction(Resources.FieldFoundTwiceConflict, UpdateMessageType.Conflict);
                    fieldToUpdateFrom = indieIdField;
                    indieFields.Remove(indieNameField);
                }
                else
                {
                    fieldToUpdateFrom = indieNameField;
                    indieFields.Remove(indieNameField);
                }
                if (originalIdField != originalNameField)
                {
                    this.Context.WriteUpdateAction(Resources.FieldFoundTwiceConflict, UpdateMessageType.Conflict);
                    fieldToUpdateFrom = originalIdField;
                    originalTemplateFields.Remove(originalNameField);
                }
                else
                {
                    fieldToUpdateFrom = originalNameField;
                    originalTemplateFields.Remove(originalNameField);
                }
                fieldToUpdateFrom = originalIdField;
            }
            else if (foundInIndie)
            {
                // When only one of the two lookups matched, that entry becomes the source and is
                // removed from the list.
                if (indieNameField == null)
                {
                    fieldToUpdateFrom = indieIdField;
                    indieFields.Remove(indieIdField);
                }
                else if (indieIdField == null)
                {
                    fieldToUpdateFrom = indieNameField;
                    indieFields.Remove(indieNameField);
                }
                else if (indieIdField != indieNameField)
                { //If the name and id point to two different fields, id is found first since having two field with the same name is not supported
                    // Name and id matched different entries, so the id match becomes the source
                    // while the name-matched entry is the one dropped from the list.
                    this.Context.WriteUpdateAction(Resources.FieldFoundTwiceConflict, UpdateMessageType.Conflict);
                    fieldToUpdateFrom = indieIdField;
                    indieFields.Remove(indieNameField);
                }
                else
                {
                    fieldToUpdateFrom = indieIdField;
                    indieFields.Remove(indieIdField);
                }
                // Every path through this branch logs the field as moving from the independent
                // fields into the template.
                this.Context.WriteUpdateAction(Resources.ModifyIndietFieldToTemplateField, fieldToUpdateFrom.Name, UpdateMessageType.Modify);
            }
            else if (foundInTemplate)
            {
                // The same selection rules as for independent fields apply to the template's
                // original fields, without the move message.
                if (originalNameField == null)
                {
                    fieldToUpdateFrom = originalIdField;
                    originalTemplateFields.Remove(originalIdField);
                }
                else if (originalIdField == null)
                {
                    fieldToUpdateFrom = originalNameField;
                    originalTemplateFields.Remove(originalNameField);
                }
                else if (originalIdField != originalNameField)
                { //If the name and id point to two different field, id is found first since having two field with the same name is not supported
                    this.Context.WriteUpdateAction(Resources.FieldFoundTwiceConflict, UpdateMessageType.Conflict);
                    fieldToUpdateFrom = originalIdField;
                    originalTemplateFields.Remove(originalNameField);
                }
                else
                {
                    fieldToUpdateFrom = originalIdField;
                    originalTemplateFields.Remove(originalIdField);
                }
            }
            else
            {
                // With no match in either list, the updates below get a null source, and the field
                // is reported as added.
                fieldToUpdateFrom = null;
                this.Context.WriteUpdateAction(Resources.FieldAddedToTemplate, UpdateMessageType.Added);
            }
            // The progress values run from wherever the scans stopped up to 75, then 75 to 100 for
            // the design properties.
            this.UpdateBaseProperties(fieldDefinition, fieldToUpdateFrom, templateField, currentProgress, 75);
            this.UpdateDesignProperties(fieldDefinition, fieldToUpdateFrom, defaultRanking, 75, 100);
            // Since this field is originally a field in the template, add it to the template
            this.template.Fields.Add(fieldDefinition);
        }

        #region Field

        private QFFields fields;
        private TemplateProperties template;
        private ILFTemplateField templateField;
        private List<FieldProperties> originalTemplateFields;
        private List<FieldProperties> indieFields;
        /// <summary>
        /// The initializer is always replaced by the constructor argument.
        /// </summary>
        private int defaultRanking = -1;

        #endregion
    }
}
