// Stands in for the maker's general library: Obnevio.ComponentModel.SessionDisplayMode, how the designer
// shows the open session.
namespace Obnevio.ComponentModel
{
    public enum SessionDisplayMode
    {
        None,
        Administration,
        AdminToolMetadataUpdaterMode
    }
}
