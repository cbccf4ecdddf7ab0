/*
 * Matches a stored repository template to a template in the database and brings the stored
 * template's properties and fields up to date. In a migration run the template is looked up by
 * name only, otherwise by id and then by name. If it cannot be found and the user supplies none,
 * its fields are archived and the template is deleted. Field-level changes are queued as separate
 * updates on the current pass.
 */
using Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.ComponentModel;
using LFSO110Lib;
using System.Collections.Generic;

namespace Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90
{
    public class RepositoryTemplateUpdater : TemplateUpdateBase
    {
        RepositoryInfo repositoryInfo;
        public RepositoryTemplateUpdater(RepositoryInfo repositoryInfo)
        {
            this.repositoryInfo = repositoryInfo;
        }

        protected override void OnRunUpdate()
        {
            TemplateProperties repoTemplate = Context.ItemToUpdate as TemplateProperties;
            ILFTemplate dbTemplate = null;

            // This snapshot of the long-term fields is taken before any change and is passed to
            // UpdateTemplateFields.
            List<FieldProperties> deletedFields = new List<FieldProperties>(repositoryInfo.LongTermFields);

            bool isEmptyTemplate = repoTemplate.IsEmptyTemplate;

            if (isEmptyTemplate)
            {
                return;
            }

            if (Context.IsMigrationUpdate)
            {
                dbTemplate = GetTemplateByName(repoTemplate, 5);
            }
            else
            {
                dbTemplate = GetTemplateById(repoTemplate, 5);
                if (dbTemplate == null)
                {
                    dbTemplate = GetTemplateByName(repoTemplate, 10);
                }
            }

            if (dbTemplate == null)
            {
                RaiseTemplateNotFoundConflict(repoTemplate, ref dbTemplate);
            }
            if (dbTemplate == null)
            {
                repositoryInfo.ArchiveAdditionalFields(repoTemplate.Fields);
                repositoryInfo.DeleteTemplate(repoTemplate);
                return;
            }

            UpdateTemplateProperties(repoTemplate, dbTemplate, 15, 10);

            // The current fields are copied before the template's field lists are cleared, so
            // UpdateTemplateFields can rebuild both lists from this copy.
            List<FieldProperties> fieldsAfterUpdate = new List<FieldProperties>(repoTemplate.Fields);

            repoTemplate.Fields.Clear();
            repoTemplate.TemplateRequiredFields.Clear();
            UpdateTemplateFields(repoTemplate, dbTemplate, fieldsAfterUpdate, deletedFields, 25, 75);
            // archiving must happen after template fields have been explicitly added back
            repositoryInfo.ArchiveAdditionalFields(fieldsAfterUpdate);
        }

        /// <summary>
        /// Queues the field update on the current pass rather than applying it here, so field
        /// changes are made as separate updates after this template update.
        /// </summary>
        protected override void UpdateTemplateFieldProperties(FieldProperties newField, ILFTemplateField databaseField, int ranking)
        {
            RepositoryInfoFieldUpdater fieldUpdater = new RepositoryInfoFieldUpdater(repositoryInfo, databaseField, ranking);
            Context.QueueUpdate(newField, fieldUpdater, Context.CurrentUpdatePass);
        }
    }
}
