// Stands in for the maker's general library: Obnevio.ComponentModel.FieldType, the value types of a
// repository field.

namespace Obnevio.ComponentModel
{
    public enum FieldType
    {
        String,
        ShortAlpha,
        LongAlpha,
        DoubleAlpha,
        Numeric,
        Integer,
        LongInteger,
        Date,
        DateTime,
        Time,
        SelectionList,
        Boolean,
        BinaryLargeObject,
        YesNo,
        None
    }
}
