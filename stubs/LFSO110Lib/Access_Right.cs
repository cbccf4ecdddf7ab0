// Stands in for the repository's COM interop library LFSO110Lib: Access_Right, the field rights asked about.
namespace LFSO110Lib
{
    [System.Flags]
    public enum Access_Right
    {
        Access_Open_Fields = 1,
        Access_Modify_Fields = 2,
        Access_Delete_Fields = 4
    }
}
