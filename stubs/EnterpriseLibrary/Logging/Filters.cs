// Stand-in for Microsoft.Practices.EnterpriseLibrary.Logging.Filters: the category filter of a LogWriter.
namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    public enum CategoryFilterMode
    {
        AllowAllExceptDenied,
        DenyAllExceptAllowed
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Filters
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Enterprise Library's ILogFilter also has a Name property; this stub has only Filter.
    /// </summary>
    public interface ILogFilter
    {
        bool Filter(LogEntry entry);
    }

    public class CategoryFilter : ILogFilter
    {
        public CategoryFilter(ICollection<string> categoryFilters, CategoryFilterMode categoryFilterMode)
        {
            CategoryFilters = categoryFilters;
            CategoryFilterMode = categoryFilterMode;
        }

        public ICollection<string> CategoryFilters { get; }

        public CategoryFilterMode CategoryFilterMode { get; }

        public bool Filter(LogEntry entry)
        {
            bool listed = entry.Categories.Any(CategoryFilters.Contains);
            return CategoryFilterMode == CategoryFilterMode.DenyAllExceptAllowed ? listed : !listed;
        }
    }
}
