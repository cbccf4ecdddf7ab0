// Stands in for the batch-processing designer: ItemProcessor, which adds items to and deletes them from the
// session tree (here only the tree of the session's objects; there is no window).
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.QuickFields.Runtime;

namespace Obnevio.BatchProcessor
{
    public class ItemProcessor
    {
        public void AddItem(object parent, object item, AddItemOptions options)
        {
        }

        public void DeleteItem(object item)
        {
            if (item is Folder folder && folder.Parent is Repository repository)
            {
                repository.Remove(folder);
            }
        }
    }
}
