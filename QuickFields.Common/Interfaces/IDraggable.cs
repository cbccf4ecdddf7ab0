using System.Windows;

namespace Obnevio.QuickFields.Interfaces
{
    /// <summary>
    /// An item that can be dragged; the drag data holds it under typeof(IDraggable).
    /// </summary>
    public interface IDraggable
    {
        void OnDragStarted(IDataObject data);

        void OnDragCompleted(IDataObject data);

        void OnDragCancelled(IDataObject data);
    }
}
