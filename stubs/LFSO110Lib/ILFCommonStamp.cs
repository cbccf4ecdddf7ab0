// Stands in for the repository's COM interop library LFSO110Lib: ILFCommonStamp, a public stamp.
namespace LFSO110Lib
{
    public interface ILFCommonStamp
    {
        string Name { get; set; }
    }
}
