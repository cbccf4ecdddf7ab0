// Stands in for the repository SDK's template definition (Obnevio.RepositoryAccess.TemplateInfo).
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.RepositoryAccess.Store;

namespace Obnevio.RepositoryAccess
{
    public class TemplateInfo
    {
        private readonly TemplateRecord record;

        internal TemplateInfo(RepositoryStore store, TemplateRecord record)
        {
            this.record = record;
            Fields = record.Fields.Select(n => store.FindField(n)).Where(f => f != null).Select(f => new FieldInfo(f)).ToList();
        }

        public int Id => record.Id;
        public string Name => record.Name;
        public string Description => record.Description;

        /// <summary>The template's fields in their order.</summary>
        public List<FieldInfo> Fields { get; private set; }

        public bool ContainsField(string fieldName)
        {
            return record.Fields.Any(f => string.Equals(f, fieldName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The multi-value group of a template field (0: none); throws for a field not in the template.</summary>
        public int GetFieldGroupId(string fieldName)
        {
            if (!ContainsField(fieldName))
            {
                throw new ObjectNotFoundException("The field '" + fieldName + "' is not in template '" + Name + "'.");
            }
            int group;
            return record.Groups.TryGetValue(fieldName, out group) ? group : 0;
        }

        /// <summary>The name of a multi-value group (empty when it has none).</summary>
        public string GetFieldGroupName(int groupId)
        {
            string name;
            return record.GroupNames.TryGetValue(groupId, out name) ? name : string.Empty;
        }
    }
}
