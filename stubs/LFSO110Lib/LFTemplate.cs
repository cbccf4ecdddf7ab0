// Stands in for the repository's COM interop library LFSO110Lib: LFTemplate, a template of the on-disk store; its
// fields in template order, their multi-value groups, and "required" from each field.
using System.Collections.Generic;
using System.Linq;
using Obnevio.RepositoryAccess.Store;

namespace LFSO110Lib
{
    public class LFTemplate : ILFTemplate
    {
        private readonly TemplateRecord record;
        private readonly List<FieldRecord> fields;

        public LFTemplate(LFDatabase database, TemplateRecord record)
        {
            this.record = record;
            RepositoryStore store = database.Store;
            fields = record.Fields.Select(store.FindField).Where(f => f != null).ToList();
        }

        public int ID
        {
            get { return record.Id; }
        }

        public string Name
        {
            get { return record.Name; }
        }

        public int Count
        {
            get { return fields.Count; }
        }

        public object this[int index]
        {
            get { return new LFTemplateField(fields[index - 1]); }
        }

        public int GetTemplateFieldGroup(int index)
        {
            int group;
            return record.Groups.TryGetValue(fields[index - 1].Name, out group) ? group : 0;
        }

        public object get_TemplateFieldGroupName(int groupId)
        {
            return "Group " + groupId;
        }

        public bool GetFieldRequiredForTemplate(int index)
        {
            return fields[index - 1].IsRequired;
        }
    }
}
