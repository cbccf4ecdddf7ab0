/*
 * Field types whose integer values are character codes, for example String = 'S' = 83, so a
 * one-character type code converts to the enum with a cast. The display names come from resource
 * keys through SRDisplayNameAttribute.
 */
namespace Obnevio.QuickFields.Connection
{
    /// <summary>
    /// Enumerates the types of document fields that can be associated with documents.
    /// </summary>
    public enum FieldType
    {
        [SRDisplayNameAttribute("FieldType_DateTime")]
        DateTime = 'A',
        [SRDisplayNameAttribute("FieldType_Binary")]
        Blob = 'B',
        [SRDisplayNameAttribute("FieldType_Date")]
        Date = 'D',
        [SRDisplayNameAttribute("FieldType_Short")]
        ShortInteger = 'H',
        [SRDisplayNameAttribute("FieldType_Long")]
        LongInteger = 'I',
        [SRDisplayNameAttribute("FieldType_List")]
        List = 'L',
        [SRDisplayNameAttribute("FieldType_Numeric")]
        Number = 'N',
        [SRDisplayNameAttribute("FieldType_String")]
        String = 'S',
        [SRDisplayNameAttribute("FieldType_Time")]
        Time = 'T',
    };
}
