using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Obnevio.QuickFields.Controls
{
    /// <summary>
    /// The wrapping items panel of the thumbnail lists. This build lays out every item (a plain
    /// wrap panel, no container recycling); items that would be recycled name the properties bound
    /// on their containers through <see cref="IBoundProperties"/>.
    /// </summary>
    public class VirtualizingWrapPanel : WrapPanel
    {
        /// <summary>
        /// A container whose bound properties must be re-read when the container is reused.
        /// </summary>
        public interface IBoundProperties
        {
            IEnumerable<DependencyProperty> GetBoundProperties();
        }
    }
}
