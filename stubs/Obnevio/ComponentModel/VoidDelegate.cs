// Stands in for the maker's general library: Obnevio.ComponentModel.VoidDelegate.
namespace Obnevio.ComponentModel
{
    public delegate void VoidDelegate();
}
