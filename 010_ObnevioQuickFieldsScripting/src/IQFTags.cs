/*
 * Declares script operations to list, assign, comment on, unassign and clear a document's tags,
 * and to list every tag the repository defines.
 */
namespace Obnevio.QuickFields.Scripting
{
    public interface IQFTags
    {
        string[] AssignedTags { get; }
        string[] RepositoryTags { get; }
        bool IsTagAssigned(string tagName);
        void AssignTag(string tagName, string comment);
        string GetTagComment(string tagName);
        void SetTagComment(string tagName, string comment);
        void SetTagState(string tagName, bool isTagSet);
        void UnassignTag(string tagName);
        void ClearAllTags();
    }
}
