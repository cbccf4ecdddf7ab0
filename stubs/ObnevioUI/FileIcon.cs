// Stands in for the maker's shell icon helper (Obnevio.UI.FileIcon): the icon the system shows for a file.
using System.Drawing;
using System.IO;

namespace Obnevio.UI
{
    public static class FileIcon
    {
        /// <summary>
        /// The icon associated with the file (large or small size), or a copy of the default icon
        /// when the file has none or cannot be read. The caller disposes the icon.
        /// </summary>
        public static Icon ExtractIcon(string path, bool largeIcon, Icon defaultIcon)
        {
            Icon icon = null;
            if (File.Exists(path))
            {
                icon = Icon.ExtractAssociatedIcon(path);
            }
            Icon source = icon ?? defaultIcon;
            if (source == null)
            {
                return null;
            }
            int size = largeIcon ? 32 : 16;
            Icon sized = new Icon(source, size, size);
            icon?.Dispose();
            return sized;
        }
    }
}
