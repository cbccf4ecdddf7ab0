// Stands in for the repository's COM interop library LFSO110Lib: LFVolume, a volume of the on-disk store.
namespace LFSO110Lib
{
    public class LFVolume : ILFVolume
    {
        public LFVolume(int id, string name)
        {
            ID = id;
            Name = name;
        }

        public int ID { get; private set; }

        public string Name { get; private set; }
    }
}
