// Stand-in for Prism 5: Microsoft.Practices.Prism.Logging.Priority, the priority of a log entry.
namespace Microsoft.Practices.Prism.Logging
{
    public enum Priority
    {
        None = 0,
        High = 1,
        Medium,
        Low
    }
}
