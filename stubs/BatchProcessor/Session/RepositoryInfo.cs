// Stands in for the batch-processing designer's object model: RepositoryInfo, a document class's archive of the
// repository's templates, additional fields, tags and stamps. An update rewrites the archive; the class's own
// template and fields are then restored from it (RestoreFromArchive), matched by what they were when the
// update started (ClearShortTermCache).
using System;
using System.Collections.Generic;

namespace Obnevio.BatchProcessor.ComponentModel
{
    [Serializable]
    public partial class RepositoryInfo
    {
        private readonly Dictionary<TemplateProperties, ObnevioItemProperties> templatesBeforeUpdate = new Dictionary<TemplateProperties, ObnevioItemProperties>();
        private readonly List<TemplateProperties> deletedTemplates = new List<TemplateProperties>();
        private readonly List<FieldProperties> deletedFields = new List<FieldProperties>();

        public List<TemplateProperties> LongTermTemplates { get; } = new List<TemplateProperties>();

        /// <summary>
        /// Fields kept apart from any template (additional fields).
        /// </summary>
        public List<FieldProperties> LongTermFields { get; } = new List<FieldProperties>();

        public List<StampProperties> AllLongTermStamps { get; } = new List<StampProperties>();

        public List<TagProperties> Tags { get; } = new List<TagProperties>();

        /// <summary>
        /// Starts an update: remembers what each archived template is now and forgets earlier deletions.
        /// </summary>
        public void ClearShortTermCache()
        {
            templatesBeforeUpdate.Clear();
            deletedTemplates.Clear();
            deletedFields.Clear();
            foreach (TemplateProperties template in LongTermTemplates)
            {
                templatesBeforeUpdate[template] = new ObnevioItemProperties(template);
            }
        }

        public void ArchiveAdditionalFields(IEnumerable<FieldProperties> fields)
        {
            foreach (FieldProperties field in fields)
            {
                if (FindField(LongTermFields, field) == null)
                {
                    LongTermFields.Add(field);
                }
            }
        }

        public void DeleteTemplate(TemplateProperties template)
        {
            LongTermTemplates.Remove(template);
            deletedTemplates.Add(template);
        }

        public List<FieldProperties> RetrieveDeletedFields()
        {
            return new List<FieldProperties>(deletedFields);
        }

        public void UpdateArchivedTags(List<TagProperties> updatedTags, List<TagProperties> newTags, List<TagProperties> deletedTags)
        {
            Tags.Clear();
            Tags.AddRange(updatedTags);
        }

        public void UpdateArchivedLongTermFields(List<FieldProperties> fields, List<FieldProperties> deleted)
        {
            LongTermFields.Clear();
            LongTermFields.AddRange(fields);
            deletedFields.AddRange(deleted);
        }

        /// <summary>
        /// Brings a class's template up to the archived one it was; removedFields gets the class's fields that the
        /// archived template no longer has. A template deleted from the archive becomes empty.
        /// </summary>
        public void RestoreFromArchive(TemplateProperties template, out IList<FieldProperties> removedFields)
        {
            removedFields = new List<FieldProperties>();
            TemplateProperties archived = FindTemplate(LongTermTemplates, template);
            if (archived == null && FindTemplate(deletedTemplates, template) == null)
            {
                return;
            }
            foreach (FieldProperties field in template.Fields)
            {
                if (archived == null || FindField(archived.Fields, field) == null)
                {
                    removedFields.Add(field);
                }
            }
            template.Fields.Clear();
            template.TemplateRequiredFields.Clear();
            if (archived == null)
            {
                template.Id = -1;
                template.Name = null;
                return;
            }
            template.Id = archived.Id;
            template.Name = archived.Name;
            template.Repository = archived.Repository;
            template.User = archived.User;
            template.OriginalItem = archived.OriginalItem;
            template.Fields.AddRange(archived.Fields);
            template.TemplateRequiredFields.AddRange(archived.TemplateRequiredFields);
        }

        /// <summary>
        /// Replaces each additional field by its archived version; fields deleted from the repository are taken
        /// out and handed back in deletedFields.
        /// </summary>
        public void RestoreFromArchive(IList<FieldProperties> fields, out IList<FieldProperties> deletedFields)
        {
            deletedFields = new List<FieldProperties>();
            for (int i = fields.Count - 1; i >= 0; i--)
            {
                FieldProperties archived = FindField(LongTermFields, fields[i]);
                if (archived != null)
                {
                    fields[i] = archived;
                }
                else if (FindField(this.deletedFields, fields[i]) != null)
                {
                    deletedFields.Add(fields[i]);
                    fields.RemoveAt(i);
                }
            }
        }

        private TemplateProperties FindTemplate(IEnumerable<TemplateProperties> templates, TemplateProperties template)
        {
            foreach (TemplateProperties candidate in templates)
            {
                ObnevioItemProperties before;
                if (!templatesBeforeUpdate.TryGetValue(candidate, out before))
                {
                    before = candidate;
                }
                if ((template.Id > 0 && before.Id == template.Id) || string.Equals(before.Name, template.Name, StringComparison.OrdinalIgnoreCase))
                {
                    return candidate;
                }
            }
            return null;
        }

        /// <summary>
        /// The field of the list that is the given field: same id, same name, or renamed from its name.
        /// </summary>
        private static FieldProperties FindField(IEnumerable<FieldProperties> fields, FieldProperties field)
        {
            foreach (FieldProperties candidate in fields)
            {
                if ((field.Id > 0 && candidate.Id == field.Id)
                    || string.Equals(candidate.Name, field.Name, StringComparison.OrdinalIgnoreCase)
                    || (candidate.OriginalItem != null && string.Equals(candidate.OriginalItem.Name, field.Name, StringComparison.OrdinalIgnoreCase)))
                {
                    return candidate;
                }
            }
            return null;
        }
    }
}
