// Stand-in for Prism 5: Microsoft.Practices.Prism.Logging.Category, the kind of a log entry.
namespace Microsoft.Practices.Prism.Logging
{
    public enum Category
    {
        Debug,
        Exception,
        Info,
        Warn
    }
}
