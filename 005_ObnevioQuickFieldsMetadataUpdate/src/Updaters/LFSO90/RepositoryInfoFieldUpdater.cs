/*
 * Reconciles one field definition with its database template field. It logs the update and, when
 * the constructor got no template field, fetches one through RetrieveCachedTemplateField. It then
 * runs the base-property update with progress arguments 25 and 85, and the design-property update
 * with 85 and 90. A missing OriginalItem means the field is reported as newly added. Afterwards
 * OriginalItem is kept as the clone captured beforehand when this is a migration or the name
 * changed (case-insensitive), and cleared otherwise.
 */
using Obnevio.BatchProcessor.ComponentModel;
using LFSO110Lib;

namespace Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90
{
    public class RepositoryInfoFieldUpdater : FieldUpdateBase
    {
        public RepositoryInfoFieldUpdater(RepositoryInfo repositoryInfo, ILFTemplateField databaseField, int fieldRank) : base()
        {
            this.repositoryInfo = repositoryInfo;
            this.databaseField = databaseField;
            this.fieldRank = fieldRank;
        }

        protected override void OnRunUpdate()
        {
            FieldProperties fieldDefinition = Context.ItemToUpdate as FieldProperties;
            Context.WriteUpdateAction(Resources.FieldUpdate, fieldDefinition.Name, UpdateMessageType.Update);
            if (databaseField == null)
            {
                // A null template field from the constructor is resolved here, and the result is
                // stored in the field, so later runs of this instance reuse it.
                databaseField = this.RetrieveCachedTemplateField(fieldDefinition);
            }
            // Captured before the two updates, because the keep-or-clear decision below compares
            // the name after the updates against this earlier item's name.
            FieldProperties origFieldClone = fieldDefinition.OriginalItem as FieldProperties;
            if (origFieldClone == null)
            {
                Context.WriteUpdateAction(Resources.FieldAddedToTemplate, UpdateMessageType.Added);
            }
            this.UpdateBaseProperties(fieldDefinition, fieldDefinition.OriginalItem as FieldProperties, databaseField, 25, 85);
            this.UpdateDesignProperties(fieldDefinition, fieldDefinition.OriginalItem as FieldProperties, fieldRank, 85, 90);
            // if the field name was not changed and this is not a migration, remove the orginal item used for comparison
            if (this.Context.IsMigrationUpdate ||
                (origFieldClone != null && !string.Equals(fieldDefinition.Name, origFieldClone.Name, System.StringComparison.InvariantCultureIgnoreCase)) // for migration, the OriginalItem is always replaced when name does not match
                )
            {
                if (origFieldClone != null)
                {
                    fieldDefinition.OriginalItem = origFieldClone;
                }
                else
                {
                    fieldDefinition.OriginalItem = null;
                }
            }
            else if (origFieldClone != null)
            {
                fieldDefinition.OriginalItem = null;
            }
        }

        private RepositoryInfo repositoryInfo;
        private ILFTemplateField databaseField;
        /// <summary>
        /// The initializer is always replaced by the constructor argument.
        /// </summary>
        private int fieldRank = int.MaxValue;
    }
}
