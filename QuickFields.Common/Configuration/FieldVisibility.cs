namespace Obnevio.QuickFields.Configuration
{
    /// <summary>
    /// How a designed field is shown in the metadata pane.
    /// </summary>
    public enum FieldVisibility
    {
        Visible,
        ReadOnly,
        Hidden
    }
}
