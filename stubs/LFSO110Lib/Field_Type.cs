// Stands in for the repository's COM interop library LFSO110Lib: Field_Type. The VALUETYPE_ names of the newer
// library are the same values as the older names.
namespace LFSO110Lib
{
    public enum Field_Type
    {
        VALUETYPE_NONE = 0,
        Long_Alpha = 1,
        Short_Alpha = 2,
        AlphaNumeric = 3,
        Numeric = 4,
        Picklist = 5,
        Date = 6,
        DateTime = 7,
        Time = 8,
        Double_Alpha = 9,
        Long_Integer = 10,
        VALUETYPE_BOOLEAN = 11,
        VALUETYPE_STRING_LONG = Long_Alpha,
        VALUETYPE_STRING_SHORT = Short_Alpha,
        VALUETYPE_NUMBER = Numeric,
        VALUETYPE_DATE = Date,
        VALUETYPE_DATETIME = DateTime,
        VALUETYPE_TIME = Time,
        VALUETYPE_LONGINTEGER = Long_Integer
    }
}
