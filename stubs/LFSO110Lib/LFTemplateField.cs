// Stands in for the repository's COM interop library LFSO110Lib: LFTemplateField, a field of the on-disk store
// (the store keeps no field rights, so a signed-in user has all of them).
using Obnevio.QuickFields.Connection;
using Obnevio.RepositoryAccess.Store;

namespace LFSO110Lib
{
    public class LFTemplateField : ILFTemplateField
    {
        private readonly FieldRecord record;

        public LFTemplateField(FieldRecord record)
        {
            this.record = record;
        }

        public int ID
        {
            get { return record.Id; }
        }

        public string Name
        {
            get { return record.Name; }
        }

        public Field_Type Type
        {
            get
            {
                switch (record.Type)
                {
                    case FieldType.String:
                        return record.Length > 0 && record.Length <= 255 ? Field_Type.Short_Alpha : Field_Type.Long_Alpha;
                    case FieldType.List:
                        return Field_Type.Picklist;
                    case FieldType.Number:
                        return Field_Type.Numeric;
                    case FieldType.ShortInteger:
                    case FieldType.LongInteger:
                        return Field_Type.Long_Integer;
                    case FieldType.Date:
                        return Field_Type.Date;
                    case FieldType.DateTime:
                        return Field_Type.DateTime;
                    case FieldType.Time:
                        return Field_Type.Time;
                    default:
                        return Field_Type.Long_Alpha;
                }
            }
        }

        public int Size
        {
            get { return record.Length; }
        }

        public string Regex
        {
            get { return record.Constraint; }
        }

        public string RegexError
        {
            get { return record.ConstraintError; }
        }

        public bool Required
        {
            get { return record.IsRequired; }
        }

        public bool MultiValued
        {
            get { return record.IsMultiValue; }
        }

        public object Default
        {
            get { return record.DefaultValue; }
        }

        public ILFEffectiveRights EffectiveRights
        {
            // Every field reports open, modify and delete rights here whoever is signed in,
            // whereas the library reports only the rights the signed-in user actually holds on
            // that field.
            get { return new LFEffectiveRights(Access_Right.Access_Open_Fields | Access_Right.Access_Modify_Fields | Access_Right.Access_Delete_Fields); }
        }

        public int Count
        {
            get { return record.Items.Count; }
        }

        public string this[int index]
        {
            get { return record.Items[index - 1]; }
        }
    }
}
