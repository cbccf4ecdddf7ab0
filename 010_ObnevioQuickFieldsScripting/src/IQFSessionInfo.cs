/*
 * Declares a read-only session name and ID for scripts.
 */
namespace Obnevio.QuickFields.Scripting
{
    public interface IQFSessionInfo
    {
        string Name { get; }
        string Id { get; }
    }
}
