namespace Obnevio.QuickFields.Events
{
    /// <summary>
    /// Which layout setting a layout event is about.
    /// </summary>
    public enum LayoutChangeType
    {
        Compact
    }
}
