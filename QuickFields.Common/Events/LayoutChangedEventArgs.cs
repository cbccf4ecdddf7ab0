namespace Obnevio.QuickFields.Events
{
    /// <summary>
    /// A view changed a layout setting.
    /// </summary>
    public class LayoutChangedEventArgs : LayoutEventArgs
    {
        public LayoutChangedEventArgs(string layoutName, LayoutChangeType changeType, object data)
            : base(layoutName, changeType, data)
        {
        }
    }
}
