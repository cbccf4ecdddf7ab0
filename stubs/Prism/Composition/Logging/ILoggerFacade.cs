// Stand-in for Prism 5: Microsoft.Practices.Prism.Logging.ILoggerFacade, the logger the bootstrapper creates first.
namespace Microsoft.Practices.Prism.Logging
{
    public interface ILoggerFacade
    {
        void Log(string message, Category category, Priority priority);
    }
}
