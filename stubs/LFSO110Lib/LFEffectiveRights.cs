// Stands in for the repository's COM interop library LFSO110Lib: LFEffectiveRights, the rights a user has.
namespace LFSO110Lib
{
    public class LFEffectiveRights : ILFEffectiveRights
    {
        private readonly Access_Right rights;

        public LFEffectiveRights(Access_Right rights)
        {
            this.rights = rights;
        }

        public bool get_HasRight(Access_Right right)
        {
            return (rights & right) == right;
        }
    }
}
