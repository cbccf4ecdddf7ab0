/*
 * Reconciles the stored template for unidentified documents with the repository, and does nothing
 * for an empty template. A migration looks the template up by name only; otherwise it tries id
 * first and falls back to name. When both lookups fail, it raises a not-found conflict, which may
 * supply a template through its ref argument. Properties are updated only if a template is
 * available after that.
 */
using Obnevio.BatchProcessor.ComponentModel;
using LFSO110Lib;

namespace Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90
{
    public class UnidentifiedDocumentTemplateUpdater : TemplateUpdateBase
    {
        #region TemplateUpdateBase Members

        protected override void OnRunUpdate()
        {
            TemplateProperties templateProperties = Context.ItemToUpdate as TemplateProperties;

            ILFTemplate databaseTemplate = null;

            if (!templateProperties.IsEmptyTemplate)
            {
                if (Context.IsMigrationUpdate) // try to match the unidentified document template name
                {
                    databaseTemplate = GetTemplateByName(templateProperties, 5);
                }
                else
                {
                    databaseTemplate = GetTemplateById(templateProperties, 5);

                    if (databaseTemplate == null)
                    {
                        databaseTemplate = GetTemplateByName(templateProperties, 10);
                    }
                }

                if (databaseTemplate == null)
                {
                    RaiseTemplateNotFoundConflict(templateProperties, ref databaseTemplate);
                }
                if (databaseTemplate != null)
                {
                    UpdateTemplateProperties(templateProperties, databaseTemplate, 15, 10);
                }
            }
        }


        #endregion
    }
}
