namespace Obnevio.QuickFields.Enums
{
    /// <summary>
    /// How urgent a notification shown to the user is.
    /// </summary>
    public enum NotificationSeverity
    {
        Information,
        Warning,
        Error,
        Severe
    }
}
