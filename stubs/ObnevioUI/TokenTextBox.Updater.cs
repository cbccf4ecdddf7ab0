// Stands in for the maker's WinForms control kit (Obnevio.UI): the settings of TokenTextBox that the updater's
// options page sets (its token resolver, caption, colours and context menu).
using System.Drawing;

namespace Obnevio.UI
{
    public partial class TokenTextBox
    {
        public string CaptionText { get; set; }

        public bool DisableFeatures { get; set; }

        public string FieldValue { get; set; }

        public bool SupportsTokenEditor { get; set; }

        public TokenResolver TokenResolver { get; set; }

        public bool UseInternalContextMenu { get; set; }

        public Color WarningTokenColor { get; set; }
    }
}
