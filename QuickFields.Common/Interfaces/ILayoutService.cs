using Obnevio.QuickFields.Models;

namespace Obnevio.QuickFields.Interfaces
{
    /// <summary>
    /// The pane layout of the main window: the defaults the shell builds and the layout in use,
    /// which the views bind to.
    /// </summary>
    public interface ILayoutService
    {
        LayoutInformation DefaultLayout { get; set; }

        LayoutInformation CurrentLayout { get; }

        /// <summary>Makes the given layout current (copied into <see cref="CurrentLayout"/>).</summary>
        void LoadLayout(LayoutInformation layout);
    }
}
