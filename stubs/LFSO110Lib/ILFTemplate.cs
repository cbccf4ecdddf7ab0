// Stands in for the repository's COM interop library LFSO110Lib: ILFTemplate, a template and its fields (1-based).
namespace LFSO110Lib
{
    public interface ILFTemplate
    {
        int ID { get; }

        string Name { get; }

        int Count { get; }

        object this[int index] { get; }

        int GetTemplateFieldGroup(int index);

        object get_TemplateFieldGroupName(int groupId);

        bool GetFieldRequiredForTemplate(int index);
    }
}
