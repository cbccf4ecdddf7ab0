using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Models
{
    /// <summary>
    /// The pane layout: grid column widths and row heights ("*" or a width in pixels) and pane
    /// visibility, by the names the views give their rows and columns. Kept in a workspace or in the
    /// user's layout file.
    /// </summary>
    [DataContract(Namespace = "")]
    public class LayoutInformation
    {
        public LayoutInformation()
        {
            ColumnWidths = new Dictionary<string, string>();
            RowHeights = new Dictionary<string, string>();
            PaneVisibility = new Dictionary<string, bool>();
        }

        /// <summary>True when the layout belongs to a workspace, not to the user's layout file.</summary>
        [DataMember]
        public bool IsLayoutForWorkspace { get; set; }

        [DataMember]
        public bool UseCompactLayout { get; set; }

        [DataMember]
        public Dictionary<string, string> ColumnWidths { get; set; }

        [DataMember]
        public Dictionary<string, string> RowHeights { get; set; }

        [DataMember]
        public Dictionary<string, bool> PaneVisibility { get; set; }

        public LayoutInformation Clone()
        {
            var copy = new LayoutInformation();
            CopyTo(copy);
            return copy;
        }

        /// <summary>Replaces the target's values with this layout's.</summary>
        public void CopyTo(LayoutInformation target)
        {
            target.IsLayoutForWorkspace = IsLayoutForWorkspace;
            target.UseCompactLayout = UseCompactLayout;
            target.ColumnWidths = new Dictionary<string, string>(ColumnWidths);
            target.RowHeights = new Dictionary<string, string>(RowHeights);
            target.PaneVisibility = new Dictionary<string, bool>(PaneVisibility);
        }
    }
}
