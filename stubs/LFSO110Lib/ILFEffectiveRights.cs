// Stands in for the repository's COM interop library LFSO110Lib: ILFEffectiveRights, a user's rights on an object.
namespace LFSO110Lib
{
    public interface ILFEffectiveRights
    {
        bool get_HasRight(Access_Right right);
    }
}
