using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;

namespace Obnevio.QuickFields.Services
{
    /// <summary>
    /// Holds the default layout and the one layout object in use: loading a layout copies it into
    /// that object, so whoever holds <see cref="CurrentLayout"/> sees the change.
    /// </summary>
    public class LayoutService : ILayoutService
    {
        private readonly LayoutInformation currentLayout = new LayoutInformation();

        public LayoutInformation DefaultLayout { get; set; }

        public LayoutInformation CurrentLayout
        {
            get { return currentLayout; }
        }

        public void LoadLayout(LayoutInformation layout)
        {
            if (layout != null && layout != currentLayout)
            {
                layout.CopyTo(currentLayout);
            }
        }
    }
}
