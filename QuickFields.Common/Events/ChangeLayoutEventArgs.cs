namespace Obnevio.QuickFields.Events
{
    /// <summary>
    /// Asks the views to change a layout setting.
    /// </summary>
    public class ChangeLayoutEventArgs : LayoutEventArgs
    {
        public ChangeLayoutEventArgs(string layoutName, LayoutChangeType changeType, object data)
            : base(layoutName, changeType, data)
        {
        }
    }
}
