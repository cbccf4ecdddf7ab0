// Stands in for the maker's designer library: Obnevio.Project.BaseProject, its settings (one section per name)
// and the program's name.
using System.Windows.Forms;

namespace Obnevio.Project
{
    public static partial class BaseProject
    {
        /// <summary>
        /// The host's settings, one section per name.
        /// </summary>
        public static SettingsCollection Settings { get; } = new SettingsCollection();

        /// <summary>
        /// The host program's name.
        /// </summary>
        public static string Name { get; set; } = Application.ProductName;
    }
}
