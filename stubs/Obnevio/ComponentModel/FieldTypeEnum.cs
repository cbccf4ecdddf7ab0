// Stands in for the maker's general library: Obnevio.ComponentModel.FieldTypeEnum, the display text of a field type.
namespace Obnevio.ComponentModel
{
    public class FieldTypeEnum
    {
        public string GetDisplayValue(FieldType type)
        {
            return AttributeHelper.GetEnumDisplayName(type);
        }
    }
}
