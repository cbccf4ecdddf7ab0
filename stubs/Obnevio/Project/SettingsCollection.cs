// Stands in for the maker's designer library: the host's settings, one Settings section per name.
using System.Collections.Generic;

namespace Obnevio.Project
{
    public class SettingsCollection
    {
        private readonly Dictionary<string, Settings> sections = new Dictionary<string, Settings>();

        public Settings this[string name]
        {
            get
            {
                Settings section;
                if (!sections.TryGetValue(name, out section))
                {
                    section = new Settings(name);
                    sections[name] = section;
                }
                return section;
            }
        }
    }
}
