// Stands in for the repository SDK's listing settings (Obnevio.RepositoryAccess.EntryListingSettings).
using System.Collections.Generic;

namespace Obnevio.RepositoryAccess
{
    public class EntryListingSettings
    {
        internal List<SystemColumn> Columns { get; } = new List<SystemColumn>();

        public bool IncludeShortcuts { get; set; } = true;

        public EntryTypeFilter EntryFilter { get; set; }

        public void AddColumn(SystemColumn column)
        {
            if (!Columns.Contains(column))
            {
                Columns.Add(column);
            }
        }
    }
}
