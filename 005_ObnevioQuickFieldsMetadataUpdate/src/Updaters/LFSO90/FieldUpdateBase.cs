using System;
using System.Collections.Generic;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.BatchProcessor.ComponentModel.Design;
using Obnevio.BatchProcessor.UI;
using Obnevio.ComponentModel;
using LFSO110Lib;
using Obnevio.QuickFields.ComponentModel;
using LFSOException = Obnevio.BatchProcessor.LFSOException;

namespace Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90
{

    /// <summary>
    ///  Describes a field update.
    /// </summary>
    public abstract class FieldUpdateBase : LFSO90UpdateBase
    {

        #region Internal Methods
        /// <summary>
        /// Retrieves the cached field information by ID. The id is prioritized first, then name.
        /// </summary>
        /// <param name="field">The field to retrieve the name of.</param>
        /// <returns>The cached template field.</returns>
        protected virtual ILFTemplateField RetrieveCachedTemplateField(FieldProperties field)
        {
            // During a migration, IDs from the old repository are meaningless, so lookup goes by
            // name only.
            if (this.Context.IsMigrationUpdate)
            {
                return this.GetFieldByName(field, -1);
            }
            else
            {
                // Falls back to the name when the ID is unset, unknown, or returns no field.
                ILFTemplateField cached = this.GetFieldById(field, -1);
                if (cached == null)
                {
                    cached = this.GetFieldByName(field, -1);
                }
                return cached;
            }
        }

        /// <summary>
        /// Gets the database field by name.
        /// </summary>
        /// <param name="field">The field properties representing the database field.</param>
        /// <param name="progress">Progress made in this update pass.</param>
        /// <returns>Returns the ILFTemplateField with the corresponding name.</returns>
        protected virtual ILFTemplateField GetFieldByName(FieldProperties field, int progress)
        {
            // Results are cached per repository and field name. A missing field throws before the
            // store, so that lookup is not cached.
            string cacheKey = DatabaseCacheKeyPrefix + "_DatabaseFieldsName_" + field.Name;
            try
            {
                if (!this.Context.ContainsKey(cacheKey))
                {
                    this.Context.FireStatusEvent(Properties.Resources.FindFieldByName, field.Name, progress);
                    this.Context[cacheKey] = this.Database.GetTemplateFieldByName(field.Name);
                }
                return (ILFTemplateField)this.Context[cacheKey];
            }
            catch (System.Runtime.InteropServices.COMException comEx)
            {
                if (LFSOException.IsLFSOException(comEx))
                {
                    // Repository error 9016 (no fields returned) means "not found" and yields
                    // null; any other error is rethrown.
                    LFSOException exception = new LFSOException(comEx);
                    // 9016 means no fields returned.
                    if (exception.ErrorCode != 9016)
                    {
                        throw;
                    }
                }
                else
                {
                    throw;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the database field by id.
        /// </summary>
        /// <param name="field">The field properties representing the database field.</param>
        /// <param name="progress">Progress made in this update pass.</param>
        /// <returns>Returns the ILFTemplateField with the corresponding id.</returns>
        protected virtual ILFTemplateField GetFieldById(FieldProperties field, int progress)
        {
            string cacheKey = DatabaseCacheKeyPrefix + "_DatabaseFields_" + field.Id.ToString();
            try
            {
                // IDs of zero or less, and any lookup during a migration, return null without
                // calling the repository.
                if (field.Id > 0 && !(this.Context.IsMigrationUpdate))
                {
                    if (!this.Context.ContainsKey(cacheKey))
                    {
                        this.Context.FireStatusEvent(Properties.Resources.FindFieldById, field.Id, progress);
                        this.Context[cacheKey] = this.Database.GetTemplateFieldByID(field.Id);
                    }
                    return (ILFTemplateField)this.Context[cacheKey];
                }
            }
            catch (System.Runtime.InteropServices.COMException comEx)
            {
                if (LFSOException.IsLFSOException(comEx))
                {
                    LFSOException exception = new LFSOException(comEx);
                    // 9016 means no fields returned.
                    if (exception.ErrorCode != 9016)
                    {
                        throw;
                    }
                }
                else
                {
                    throw;
                }
            }
            return null;
        }


        /// <summary>
        /// Updates the base properties including name, id, type, repo, user, size, regex, regex error, required, multivalued, and default value.
        /// </summary>
        /// <param name="field">The field to apply the updates to.</param>
        /// <param name="originalField">The original repository field.</param>
        /// <param name="databaseField">The database field.</param>
        /// <param name="progress">Progress made in this update pass.</param>
        /// <param name="totalProgress">Progress made in total.</param>
        protected virtual void UpdateBaseProperties(FieldProperties field, FieldProperties originalField, ILFTemplateField databaseField, float progress, float totalProgress)
        {
            // Step 3, Keep track of progress.
            int totalSteps = 13;
            // Thirteen steps share the range from progress to totalProgress, split into 14 parts.
            // For example, 0 to 90 gives increments of about 6.43.
            int innerProgress = 0;
            float innerIncrement = (totalProgress - progress) / (totalSteps + 1);

            // Step 5, Update the type property
            this.Context.FireStatusEvent(Properties.Resources.UpdatingFieldProperties, ++innerProgress, totalSteps, (int)progress);
            progress += innerIncrement;
            // Each step sets the new value first, then logs a change only when an original field
            // exists and differs; for an added field nothing is logged.
            field.Type = Field_TypeToFieldType(databaseField.Type);
            if (originalField != null && originalField.Type != field.Type)
            {
                string originalType = AttributeHelper.GetEnumDisplayName(originalField.Type);
                string newType = AttributeHelper.GetEnumDisplayName(field.Type);
                this.Context.WriteUpdateAction(Properties.Resources.ModifyProperty, Properties.Resources.PropertyFieldType, originalType, newType, UpdateMessageType.Modify);
            }

            // Step 6, Update the name property.
            this.Context.FireStatusEvent(Properties.Resources.UpdatingFieldProperties, ++innerProgress, totalSteps, (int)progress);
            progress += innerIncrement;
            field.Name = databaseField.Name;
            if (originalField != null && originalField.Name != field.Name)
            {
                this.Context.WriteUpdateAction(Properties.Resources.ModifyProperty, Properties.Resources.PropertyName, originalField.Name, field.Name, UpdateMessageType.Modify);
            }
            
            // Step 7, Update the ID property.
            this.Context.FireStatusEvent(Properties.Resources.UpdatingFieldProperties, ++innerProgress, totalSteps, (int)progress);
            progress += innerIncrement;
            field.Id = databaseField.ID;
            if (originalField != null && originalField.Id != field.Id)
            {
                this.Context.WriteUpdateAction(Properties.Resources.ModifyProperty, Properties.Resources.PropertyId, originalField.Id, field.Id, UpdateMessageType.Modify);
            }
           
            // Step 8, Update the Repository property.
            this.Context.FireStatusEvent(Properties.Resources.UpdatingFieldProperties, ++innerProgress, totalSteps, (int)progress);
            progress += innerIncrement;
            // Repository and user come from the current connection rather than from the template
            // field, so a migration records the new server's values.
            field.Repository = this.Database.Name;
            if (originalField != null && originalField.Repository != field.Repository)
            {
                this.Context.WriteUpdateAction(Properties.Resources.ModifyProperty, Properties.Resources.PropertyRepository, originalField.Repository, field.Repository, UpdateMessageType.Modify);
            }

            // Step 9, Update the User property (could come from a connection)
            this.Context.FireStatusEvent(Properties.Resources.UpdatingFieldProperties, ++innerProgress, totalSteps, (int)progress);
            progress += innerIncrement;
            field.User = this.Connection.UserName;
            if (originalField != null && originalField.User != field.User)
            {
                this.Context.WriteUpdateAction(Properties.Resources.ModifyProperty, Properties.Resources.PropertyUser, originalField.User, field.User, UpdateMessageType.Modify);
            }

            
            // Type conflicts are checked here, as they could trigger events.
            this.CheckForFieldTypeConflicts(field, originalField);

            // Step 10, Update the Size Property
            this.Context.FireStatusEvent(Properties.Resources.UpdatingFieldProperties, ++innerProgress, totalSteps, (int)progress);
            progress += innerIncrement;
            field.Size = databaseField.Size;
            if (originalField != null && originalField.Size != field.Size)
            {
                this.Context.WriteUpdateAction(Properties.Resources.ModifyProperty, Properties.Resources.PropertySize, originalField.Size, field.Size, UpdateMessageType.Modify);
            }
            // Size conflicts are handled after the size is updated.
            this.CheckForSizeConflicts(field, originalField);

            // Step 11, Update the Regular Expression Error Property
            this.Context.FireStatusEvent(Properties.Resources.UpdatingFieldProperties, ++innerProgress, totalSteps, (int)progress);
            progress += innerIncrement;
            field.RegexError = databaseField.RegexError;
            if (originalField != null && originalField.RegexError != field.RegexError)
            {
                this.Context.WriteUpdateAction(Properties.Resources.ModifyProperty, Properties.Resources.PropertyRegexError, originalField.RegexError, field.RegexError, UpdateMessageType.Modify);
            }

            // Step 12, Update the Regular Expression Property
            this.Context.FireStatusEvent(Properties.Resources.UpdatingFieldProperties, ++innerProgress, totalSteps, (int)progress);
            progress += innerIncrement;
            field.Regex = databaseField.Regex;
            // Unlike the other checks, this runs before the change is logged, so an override can
            // still alter the regex before it is compared.
            this.CheckForRegexConflicts(field, originalField);
            if (originalField != null && originalField.Regex != field.Regex)
            {
                this.Context.WriteUpdateAction(Properties.Resources.ModifyProperty, Properties.Resources.PropertyRegex, originalField.Regex, field.Regex, UpdateMessageType.Modify);
            }

            // Step 13, Update the Required Property
            this.Context.FireStatusEvent(Properties.Resources.UpdatingFieldProperties, ++innerProgress, totalSteps, (int)progress);
            progress += innerIncrement;
            field.IsRequired = databaseField.Required;
            if (originalField != null && originalField.IsRequired != field.IsRequired)
            {
                this.Context.WriteUpdateAction(Properties.Resources.ModifyProperty, Properties.Resources.PropertyIsRequired, originalField.IsRequired, field.IsRequired, UpdateMessageType.Modify);
            }
            this.CheckForRequiredConflicts(field, originalField);

            // Step 14, Update the Multivalued Property
            this.Context.FireStatusEvent(Properties.Resources.UpdatingFieldProperties, ++innerProgress, totalSteps, (int)progress);
            progress += innerIncrement;
            field.IsMultiValued = databaseField.MultiValued;
            if (originalField != null && originalField.IsMultiValued != field.IsMultiValued)
            {
                this.Context.WriteUpdateAction(Properties.Resources.ModifyProperty, Properties.Resources.PropertyIsMultiValued, originalField.IsMultiValued, field.IsMultiValued, UpdateMessageType.Modify);
            }
            this.CheckForMultiValuedConflicts(field, originalField);

            // Step 15, Update the DefaultValue Property
            this.Context.FireStatusEvent(Properties.Resources.UpdatingFieldProperties, ++innerProgress, totalSteps, (int)progress);
            progress += innerIncrement;
            field.DefaultValue = databaseField.Default;
            // Migration runs before the comparison, so a token that only changed format is logged
            // as a change.
            this.CheckDefaultValueForOldTokenFormat(field);
            if (originalField != null && originalField.DefaultValue != field.DefaultValue)
            {
                string originalVal = originalField.DefaultValue != null ? originalField.DefaultValue.ToString() : string.Empty;
                string newValue = field.DefaultValue != null ? field.DefaultValue.ToString() : string.Empty;
                // Values are compared as strings, so two distinct objects with equal text are not
                // logged as a change; null counts as empty.
                if (string.Compare(originalVal, newValue) != 0)
                {
                    this.Context.WriteUpdateAction(Properties.Resources.ModifyProperty, Properties.Resources.PropertyDefaultValue, originalVal, newValue, UpdateMessageType.Modify);
                }
            }

            // Step 16, Update the Effective Security Property
            this.Context.FireStatusEvent(Properties.Resources.UpdatingFieldProperties, ++innerProgress, totalSteps, (int)progress);
            progress += innerIncrement;
            this.ReadEffectiveSecurity(field, databaseField);
            if (originalField != null && originalField.FieldSecurity != field.FieldSecurity)
            {
                this.Context.WriteUpdateAction(Properties.Resources.ModifyProperty, Properties.Resources.PropertySecurity, originalField.FieldSecurity, field.FieldSecurity, UpdateMessageType.Modify);
                // Security 0 (no view right) is logged as the field being removed.
                if (field.FieldSecurity == 0)
                {
                    string message = String.Format(Properties.Resources.FieldRemovedDueToSecurity, field.Name);
                    this.Context.WriteUpdateAction(message, UpdateMessageType.Removed);
                }
            }
            this.CheckForFieldSecurityConflicts(field, originalField);

            // Step 17, Update the properties of this LFSO field.
            this.Context.FireStatusEvent(Properties.Resources.UpdatingFieldProperties, ++innerProgress, totalSteps, (int)progress);
            progress += innerIncrement;
            // Only selection lists read list values; other types keep their existing list values.
            if (field.Type == FieldType.SelectionList)
            {
                this.ReadListValues(field, databaseField);
            }
            this.CheckForListConflicts(field, originalField);
        }

        /// <summary>
        /// Updates the design properties, i.e. the rank of the field.
        /// </summary>
        /// <param name="fieldToUpdate">The field to apply the updates to.</param>
        /// <param name="originalField">The original repository field.</param>
        /// <param name="defaultRanking">The default rank for this field if it was added.</param>
        /// <param name="progress">Progress made in this update pass.</param>
        /// <param name="totalProgress">Progress made in total.</param>
        protected virtual void UpdateDesignProperties(FieldProperties fieldToUpdate, FieldProperties originalField, int defaultRanking, float progress, float totalProgress)
        {
            int innerProgress = 0;
            // The step count is only for the status display; rank is always set to defaultRanking,
            // even for existing fields.
            int totalSteps = originalField != null ? 2 : 1;
            float innerIncrement = (totalProgress - progress) / (totalSteps + 1);
            // Step 3, update field rank
            this.Context.FireStatusEvent(Properties.Resources.UpdatingFieldProperties, ++innerProgress, totalSteps, (int)progress);
            progress += innerIncrement;
            fieldToUpdate.Rank = defaultRanking;
            if (originalField != null && originalField.Rank != fieldToUpdate.Rank)
            {
                this.Context.WriteUpdateAction(Properties.Resources.ModifyProperty, Properties.Resources.PropertyRank, originalField.Rank, fieldToUpdate.Rank, UpdateMessageType.Modify);
            }
        }
        #endregion

        #region Conflict Handlers
        /// <summary>
        /// Checks for list conflicts.
        /// </summary>
        /// <param name="field">The field to check for list conflicts.</param>
        /// <param name="originalField">The original field before migration.</param>
        protected virtual void CheckForListConflicts(FieldProperties field, FieldProperties originalField)
        {

        }

        /// <summary>
        /// Checks the default value for old and bad token formats.
        /// </summary>
        /// <param name="field">The field to check the default value for.</param>
        protected virtual void CheckDefaultValueForOldTokenFormat(FieldProperties field)
        {
            try
            {
                // A value that is not a string becomes null before migration.
                field.DefaultValue = TokenMigrator.MigrateString(field.DefaultValue as string);
            }
            catch (InvalidOperationException)
            {
                // The default value given is not a valid migratable token; e.g. CONNECTED_USER.
            }
        }

        /// <summary>
        /// Checks for regular expression conflicts in the field.
        /// </summary>
        /// <param name="field">The field to check for regular expression conflicts.</param>
        /// <param name="originalField">The original field before migration.</param>
        protected virtual void CheckForRegexConflicts(FieldProperties field, FieldProperties originalField)
        {

        }

        /// <summary>
        /// Checks for size conflicts in the field.
        /// </summary>
        /// <param name="field">The field to check for size conflicts.</param>
        /// <param name="originalField">The original field before migration.</param>
        protected virtual void CheckForSizeConflicts(FieldProperties field, FieldProperties originalField)
        {

        }

        /// <summary>
        /// Reads list values from database field and assigns them to the field.
        /// </summary>
        /// <param name="field">The field to read the list values of.</param>
        /// <param name="databaseField">The database field associated with the field.</param>
        protected virtual void ReadListValues(FieldProperties field, ILFTemplateField databaseField)
        {
            // An empty list leaves the field's existing list values unchanged.
            if (databaseField.Count > 0)
            {
                this.Context.WriteLogMessage(Properties.Resources.UpdatingListValues);
                List<string> values = new List<string>();
                // Repository list items are indexed from 1 to Count inclusive.
                for (int i = 1, count = databaseField.Count; i <= count; i++)
                {
                    this.Context.FireStatusEvent(Properties.Resources.PropertyListFieldUpdate, i, count, -1);
                    values.Add(databaseField[i]);
                }
                field.ListValues = values;
            }
        }

        /// <summary>
        /// Checks for required conflicts in the field.
        /// </summary>
        /// <param name="field">The field to check for required conflicts.</param>
        /// <param name="originalField">The original field before migration.</param>
        protected virtual void CheckForRequiredConflicts(FieldProperties field, FieldProperties originalField)
        {

        }
        
        /// <summary>
        /// Checks for multi-value conflicts in the field.
        /// </summary>
        /// <param name="field">The field to check for multi-value conflicts.</param>
        /// <param name="originalField">The original field before migration.</param>
        protected virtual void CheckForMultiValuedConflicts(FieldProperties field, FieldProperties originalField)
        {

        }

        /// <summary>
        /// Reads the effective security from the field.
        /// </summary>
        /// <param name="field">The field to apply the security to.</param>
        /// <param name="databaseField">The repository field to retrieve security from.</param>
        protected virtual void ReadEffectiveSecurity(FieldProperties field, ILFTemplateField databaseField)
        {
            FieldSecurity security = FieldSecurity.None;
            
            ILFEffectiveRights rights = databaseField.EffectiveRights;
            // Rights are nested: modify counts only with view, and delete only with modify, so a
            // field that can be deleted but not viewed gets None.
            if(rights.get_HasRight(Access_Right.Access_Open_Fields))
            {
                security |= FieldSecurity.View;
                if(rights.get_HasRight(Access_Right.Access_Modify_Fields))
                {
                    security |= FieldSecurity.Modify;
                    if(rights.get_HasRight(Access_Right.Access_Delete_Fields))
                    {
                        security |= FieldSecurity.Delete;
                    }
                }
            }

            field.FieldSecurity = security;
        }
        /// <summary>
        /// Checks for security conflicts in the field.
        /// </summary>
        /// <param name="field">The field to check for security conflicts.</param>
        /// <param name="originalField">The original field before migration.</param>
        protected virtual void CheckForFieldSecurityConflicts(FieldProperties field, FieldProperties originalField)
        {

        }

        /// <summary>
        /// Checks for conflicts relating to a change in the field type.
        /// </summary>
        /// <param name="field">The field to check for type changes.</param>
        /// <param name="originalField">The original field before migration.</param>
        protected virtual void CheckForFieldTypeConflicts(FieldProperties field, FieldProperties originalField)
        {

        }

        #endregion

        #region Internal Static Methods
        /// <summary>
        /// Alphanumeric and any unrecognised type map to ShortAlpha.
        /// </summary>
        private static Obnevio.ComponentModel.FieldType Field_TypeToFieldType(Field_Type fieldType)
        {
            switch (fieldType)
            {
                case Field_Type.Long_Alpha: return Obnevio.ComponentModel.FieldType.LongAlpha;
                case Field_Type.Short_Alpha: return Obnevio.ComponentModel.FieldType.ShortAlpha;
                case Field_Type.Numeric: return Obnevio.ComponentModel.FieldType.Numeric;
                case Field_Type.Picklist: return Obnevio.ComponentModel.FieldType.SelectionList;
                case Field_Type.Date: return Obnevio.ComponentModel.FieldType.Date;
                case Field_Type.DateTime: return Obnevio.ComponentModel.FieldType.DateTime;
                case Field_Type.Time: return Obnevio.ComponentModel.FieldType.Time;
                case Field_Type.Double_Alpha: return Obnevio.ComponentModel.FieldType.DoubleAlpha;
                case Field_Type.Long_Integer: return Obnevio.ComponentModel.FieldType.Integer;
                case Field_Type.AlphaNumeric:
                default: return Obnevio.ComponentModel.FieldType.ShortAlpha;
            }
        }
        #endregion

        #region Constant Values
        protected const string FieldDesignDifferentNames = "update_differentNames";
        protected const string FieldDesignOriginalValue = "update_originalFieldValue";
        protected const string FieldDesignOriginalField = "update_originalField";
        protected const string FieldDesignUpdatedFieldValue = "update_newFieldValue";
        protected const string FieldDesignOriginalVerficiationMap = "update_originalVerificationMap";
        protected const string FieldDesignUpdatedVerificationMap = "update_updatedVerificationMap";
        #endregion
    }
}
