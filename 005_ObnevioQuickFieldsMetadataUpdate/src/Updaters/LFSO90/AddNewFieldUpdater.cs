using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.QuickFields.ComponentModel;
using LFSO110Lib;

namespace Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90
{
    /// <summary>
    ///  Describes a field update.
    /// </summary>
    public class AddNewFieldUpdater : FieldUpdateBase
    {
        /// <summary>
        /// Initializes a new instance of the AddNewFieldUpdater class.
        /// </summary>
        /// <param name="field">The field to add.</param>
        /// <param name="fieldValue">The field value to apply.</param>
        public AddNewFieldUpdater(ILFTemplateField field, object[] fieldValue)
        {
            this.templateField = field;
            this.fieldValue = fieldValue;
        }


        #region FieldUpdateBase Implementation
        /// <summary>
        /// Performs the update of the field.
        /// </summary>
        protected override void OnRunUpdate()
        {
            // Rank is one past the current field count, so the new field sorts after the existing
            // ones.
            QuickFields.ComponentModel.QFFields parent = (this.Context.ItemToUpdate as QuickFields.ComponentModel.QFFields);
            int lastRank = parent.Fields.Count;
            // First add the field
            this.Context.WriteUpdateAction(Properties.Resources.AddingNewIndieField, this.templateField.Name, UpdateMessageType.Added);
            FieldProperties addedField = new FieldProperties();
            addedField.Name = this.templateField.Name;
            addedField.Id = this.templateField.ID;
            addedField.User = this.Connection.UserName;
            addedField.Repository = this.Connection.DatabaseName;

            // Update field properties
            this.UpdateBaseProperties(addedField, null, this.templateField, 0, 90);
            // After base properties, because those are unlikely to fail upon an exception.
            this.UpdateDesignProperties(addedField, null, lastRank + 1, 90, 100);

            // After all other updates, the field is added to the list, and its value is updated.
            parent.AdditionalFields.Add(addedField);
            // Added to the list only after all properties are set, so a failure partway through
            // leaves no half-built field in the list.
            parent.SetFieldValue(addedField.Name, this.fieldValue);
        }


        #endregion


        private object[] fieldValue;
        private ILFTemplateField templateField;
    }



}
