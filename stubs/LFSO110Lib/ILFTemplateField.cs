// Stands in for the repository's COM interop library LFSO110Lib: ILFTemplateField, a field; its list values are
// the 1-based items.
namespace LFSO110Lib
{
    public interface ILFTemplateField
    {
        int ID { get; }

        string Name { get; }

        Field_Type Type { get; }

        int Size { get; }

        string Regex { get; }

        string RegexError { get; }

        bool Required { get; }

        bool MultiValued { get; }

        object Default { get; }

        ILFEffectiveRights EffectiveRights { get; }

        int Count { get; }

        string this[int index] { get; }
    }
}
