// Stands in for the maker's general library: a page that chooses which of its controls gets the
// focus when it is shown.
namespace Obnevio.ComponentModel
{
    public interface ICustomSelectionFocus
    {
        /// <param name="fromBack">True when the focus came by back-traversal.</param>
        void SetSelectionFocus(bool fromBack);
    }
}
