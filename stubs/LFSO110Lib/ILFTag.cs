// Stands in for the repository's COM interop library LFSO110Lib: ILFTag.
namespace LFSO110Lib
{
    public interface ILFTag
    {
        int ID { get; }

        string Name { get; }

        string Description { get; }

        bool IsSecure { get; }
    }
}
