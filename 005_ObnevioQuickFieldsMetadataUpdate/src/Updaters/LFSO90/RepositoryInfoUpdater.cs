using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.BatchProcessor.UI;
using Obnevio.QuickFields.ComponentModel;

namespace Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90
{
    /// <summary>
    /// Updater class for RepositoryInfo
    /// 
    /// This updater manages C-SD for LFSO repositories
    /// </summary>
    public class RepositoryInfoUpdater : LFSO90UpdateBase
    {
        private QF8DocumentClass documentClass;

        public RepositoryInfoUpdater(QF8DocumentClass documentClass)
        {
            this.documentClass = documentClass;
        }

        /// <summary>
        /// Pass 1 refreshes templates, tags and stamps, then requeues this updater for the next
        /// pass. Pass 2 handles the independent fields, which read values written in pass 1. Other
        /// passes do nothing.
        /// </summary>
        protected override void OnRunUpdate()
        {
            RepositoryInfo repositoryInfo = Context.ItemToUpdate as RepositoryInfo;
            if (repositoryInfo != null && Context.CurrentUpdatePass == UpdatePass.Pass1)
            {
                // The short-term cache is cleared before any child updaters are queued, so they
                // don't read stale repository data.
                repositoryInfo.ClearShortTermCache();
                // updates the template long term templates
                UpdateTemplates(repositoryInfo);
                UpdateTags(repositoryInfo);
                // update the stamps
                UpdateStamps(repositoryInfo);
                Context.QueueUpdate(repositoryInfo, this, NextPass());
            }
            else if (repositoryInfo != null && Context.CurrentUpdatePass == UpdatePass.Pass2)
            {
                // the additional updaters PL, Repository location & Repository Location Array use
                // values that are stamped during the first pass
                UpdateAdditionalFields(repositoryInfo);
            }
        }

        /// <summary>
        /// Update the templates
        /// </summary>
        /// <param name="repositoryInfo"></param>
        protected virtual void UpdateTemplates(RepositoryInfo repositoryInfo)
        {
            // Each long-term template gets its own updater, queued on the current pass.
            foreach (TemplateProperties properties in repositoryInfo.LongTermTemplates)
            {
                RepositoryTemplateUpdater templateUpdater = new RepositoryTemplateUpdater(repositoryInfo);
                Context.QueueUpdate(properties, templateUpdater, Context.CurrentUpdatePass);
            }
        }

        /// <summary>
        /// Update the additional repository field updaters
        /// 
        /// Performs any updates on independet fields
        /// </summary>
        /// <param name="repositoryInfo"></param>
        protected virtual void UpdateAdditionalFields(RepositoryInfo repositoryInfo)
        {
            RepositoryInfoIndependentFieldUpdater updater = new RepositoryInfoIndependentFieldUpdater();
            Context.QueueUpdate(repositoryInfo, updater, Context.CurrentUpdatePass);
        }

        /// <summary>
        /// Update the tags
        /// </summary>
        /// <param name="repositoryInfo"></param>
        protected virtual void UpdateTags(RepositoryInfo repositoryInfo)
        {
            RepositoryInfoTagUpdater tagsUpdater = new RepositoryInfoTagUpdater(repositoryInfo);
            Context.QueueUpdate(repositoryInfo, tagsUpdater, Context.CurrentUpdatePass);
        }


        /// <summary>
        /// Updates the stamps
        /// </summary>
        /// <param name="repositoryInfo"></param>
        protected virtual void UpdateStamps(RepositoryInfo repositoryInfo)
        {            
            // Each long-term stamp gets its own updater instance, queued on the current pass.
            foreach (StampProperties properties in repositoryInfo.AllLongTermStamps)
            {
                PublicStampUpdater stampUpdater = new PublicStampUpdater();
                Context.QueueUpdate(properties, stampUpdater, Context.CurrentUpdatePass);
            }
        }
    }
}
