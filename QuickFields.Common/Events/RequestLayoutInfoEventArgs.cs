namespace Obnevio.QuickFields.Events
{
    /// <summary>
    /// Asks the owner of a layout for a setting: it sets Data and Handled (published synchronously).
    /// </summary>
    public class RequestLayoutInfoEventArgs : LayoutEventArgs
    {
        public RequestLayoutInfoEventArgs(string layoutName, LayoutChangeType changeType, object defaultData)
            : base(layoutName, changeType, defaultData)
        {
        }

        public bool Handled { get; set; }
    }
}
