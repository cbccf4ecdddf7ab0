namespace Obnevio.QuickFields.Events
{
    /// <summary>
    /// Which layout setting a layout event is about.
    /// </summary>
    public enum LayoutChangeType
    {
        Compact,

        /// <summary>The panes' sizes and visibility (Data: the layout in use).</summary>
        Panes
    }
}
