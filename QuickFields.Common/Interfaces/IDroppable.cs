using System.Windows;

namespace Obnevio.QuickFields.Interfaces
{
    /// <summary>
    /// A target that dragged items can be dropped on, at an index of its items.
    /// </summary>
    public interface IDroppable
    {
        bool CanDrop(IDataObject data, int dropIndex);

        void Drop(IDataObject data, int dropIndex);
    }
}
