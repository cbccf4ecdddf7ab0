// Stands in for the repository's COM interop library LFSO110Lib: ILFVolume.
namespace LFSO110Lib
{
    public interface ILFVolume
    {
        int ID { get; }

        string Name { get; }
    }
}
