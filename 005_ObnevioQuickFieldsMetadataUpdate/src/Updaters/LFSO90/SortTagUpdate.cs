/*
 * Tag updater for sort tags whose update step does nothing, so running it leaves the item
 * unchanged.
 */
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.BatchProcessor.ComponentModel.Design;
using Obnevio.BatchProcessor.UI;
using Obnevio.QuickFields.ComponentModel;

namespace Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90
{
    public class SortTagUpdate : TagUpdateBase
    {
        protected override void OnRunUpdate()
        {
        }
    }
}
