/*
 * Reads template and field metadata through the session of a BriviZo connection and reshapes it
 * into plain lists, dictionaries and tuples for the fields service. Every public method starts
 * from lfConn.ISession and shares no state with the others, so calls may come in any order.
 * GetAllFieldsAsyncHelper and GetFieldDefinitionsAsyncHelper both turn each field into a tuple
 * through ToDefinition, which uses ToFormatType to map the field's display format. Results are
 * built with ToList, so the repository is queried before each method returns rather than when the
 * caller enumerates.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Obnevio.QuickFields.Connection;
using Obnevio.RepositoryAccess;

namespace Obnevio.QuickFields.RepositoryAccess
{
    /// <summary>
    /// Reads templates, field definitions, list choices and dynamic-field choices from the repository for the
    /// client's fields service.
    /// </summary>
    public static class FieldsServiceHelper
    {
        /// <summary>
        /// A template's name, its fields in order and its required fields.
        /// </summary>
        public class TemplateInfo
        {
            public string TemplateName { get; set; }

            public List<string> TemplateFields { get; set; }

            public List<string> RequiredFields { get; set; }
        }

        /// <summary>
        /// Both lists keep the template's field order; requiredFields is the subset whose
        /// IsRequired is set.
        /// </summary>
        public static IEnumerable<string> GetTemplateFieldAsyncHelper(string template, BriviZo lfConn, out List<string> requiredFields)
        {
            var templateInfo = Template.GetInfo(template, true, lfConn.ISession);
            requiredFields = templateInfo.Fields.Where(f => f.IsRequired).Select(f => f.Name).ToList();
            return templateInfo.Fields.Select(f => f.Name).ToList();
        }

        /// <summary>
        /// Field name to (group id, group name) for every field of the template (id 0: not in a group).
        /// </summary>
        public static IDictionary<string, KeyValuePair<int, string>> GetTemplateFieldGroupInfo(BriviZo lfConn, string template)
        {
            var templateInfo = Template.GetInfo(template, true, lfConn.ISession);
            var groups = new Dictionary<string, KeyValuePair<int, string>>();
            foreach (var field in templateInfo.Fields)
            {
                // A group id of 0 or less means the field belongs to no group. The name is looked
                // up only for positive ids and is otherwise an empty string, so (0, "") marks an
                // ungrouped field.
                int groupId = templateInfo.GetFieldGroupId(field.Name);
                groups[field.Name] = new KeyValuePair<int, string>(groupId, groupId > 0 ? templateInfo.GetFieldGroupName(groupId) : string.Empty);
            }
            return groups;
        }

        public static IEnumerable<Tuple<string, HelperFieldDefinition, Tuple<FieldServiceEnum, string>>> GetAllFieldsAsyncHelper(BriviZo lfConn)
        {
            // ToList runs the enumeration now, while the connection's session is in use, instead
            // of deferring it to the caller.
            return Field.EnumAll(lfConn.ISession).Select(ToDefinition).ToList();
        }

        /// <summary>
        /// The definitions of the named fields; names that are no field are left out.
        /// </summary>
        public static IEnumerable<Tuple<string, HelperFieldDefinition, Tuple<FieldServiceEnum, string>>> GetFieldDefinitionsAsyncHelper(BriviZo lfConn, IEnumerable<string> fields)
        {
            var result = new List<Tuple<string, HelperFieldDefinition, Tuple<FieldServiceEnum, string>>>();
            // Names are deduplicated without regard to case, so "Amount" and "amount" fetch one
            // field, under the spelling that comes first.
            foreach (string name in fields.Distinct(StringComparer.OrdinalIgnoreCase))
            {
                try
                {
                    result.Add(ToDefinition(Field.GetInfo(name, lfConn.ISession)));
                }
                catch (ObjectNotFoundException)
                {
                }
            }
            return result;
        }

        public static IEnumerable<TemplateInfo> GetAllTemplatesAsyncHelper(BriviZo lfConn)
        {
            return Obnevio.RepositoryAccess.Template.EnumAll(lfConn.ISession).Select(t => new TemplateInfo
            {
                TemplateName = t.Name,
                TemplateFields = t.Fields.Select(f => f.Name).ToList(),
                RequiredFields = t.Fields.Where(f => f.IsRequired).Select(f => f.Name).ToList(),
            }).ToList();
        }

        public static IEnumerable<string> GetListFieldListValues(BriviZo lfConn, string listField)
        {
            return Field.GetInfo(listField, lfConn.ISession).GetItemList();
        }

        /// <summary>
        /// Adds, for each dynamic field of the template, the fields its choices depend on.
        /// </summary>
        public static void GetFieldDependenciesAsyncHelper(Dictionary<string, IList<string>> fieldDependencies, string template, BriviZo lfConn)
        {
            foreach (var field in Template.GetInfo(template, true, lfConn.ISession).Fields)
            {
                // Fields whose choices depend on no other field get no entry. A field already in
                // the dictionary is overwritten, and entries for other fields are kept.
                List<string> dependencies = field.GetDependencies();
                if (dependencies.Count > 0)
                {
                    fieldDependencies[field.Name] = dependencies;
                }
            }
        }

        /// <summary>
        /// Adds to result the choices of a dynamic field for the current values of the fields it depends on.
        /// </summary>
        public static void GetDynamicListValues(List<string> result, string template, string field, IReadOnlyList<string> dependencies, List<Tuple<string, object>> dependencyValues, BriviZo lfConn)
        {
            var templateInfo = Template.GetInfo(template, true, lfConn.ISession);
            // If the field is not on the template, result is left unchanged.
            if (!templateInfo.ContainsField(field))
            {
                return;
            }
            var parentValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Only values for the listed dependencies are passed on, and that name match is
            // case-sensitive. If a name occurs twice, the later value wins, because the dictionary
            // keys ignore case.
            foreach (var value in dependencyValues.Where(v => dependencies.Contains(v.Item1)))
            {
                // Values are turned into text in the current culture, and null becomes an empty
                // string. For example, the decimal 1.5 becomes "1,5" under a German culture.
                parentValues[value.Item1] = Convert.ToString(value.Item2, CultureInfo.CurrentCulture);
            }
            foreach (string choice in Field.GetInfo(field, lfConn.ISession).GetDynamicValues(parentValues))
            {
                // Choices already in result are skipped, so calls for several fields can fill one
                // list without duplicates; each check scans the whole list.
                if (!result.Contains(choice))
                {
                    result.Add(choice);
                }
            }
        }

        /// <summary>
        /// Returns the field name, its definition, and a pair of the mapped format and the format
        /// pattern. A missing pattern becomes an empty string.
        /// </summary>
        private static Tuple<string, HelperFieldDefinition, Tuple<FieldServiceEnum, string>> ToDefinition(FieldInfo field)
        {
            var definition = new HelperFieldDefinition
            {
                Name = field.Name,
                DefaultValue = field.DefaultValue,
                IsMultiValued = field.IsMultiValue,
                Regex = field.Constraint ?? string.Empty,
                RegexError = field.ConstraintError ?? string.Empty,
                IsRequired = field.IsRequired,
                IsReadOnly = !field.GetEffectiveRights().HasFlag(FieldRights.Write),
                Size = field.Length,
                ListValues = field.GetItemList(),
                Type = field.FieldType,
            };
            return Tuple.Create(field.Name, definition, Tuple.Create(ToFormatType(field.Format), field.FormatPattern ?? string.Empty));
        }

        private static FieldServiceEnum ToFormatType(FieldFormat format)
        {
            // Any format without its own case, the default included, maps to
            // FieldServiceEnum.other.
            switch (format)
            {
                case FieldFormat.LongDate:
                    return FieldServiceEnum.FieldFormat_LongDate;
                case FieldFormat.LongDateTime:
                    return FieldServiceEnum.FieldFormat_LongDateTime;
                case FieldFormat.ShortTime:
                    return FieldServiceEnum.FieldFormat_ShortTime;
                case FieldFormat.Currency:
                    return FieldServiceEnum.FieldFormat_Currency;
                case FieldFormat.Percent:
                    return FieldServiceEnum.FieldFormat_Percentage;
                case FieldFormat.Scientific:
                    return FieldServiceEnum.FieldFormat_Scientific;
                case FieldFormat.Custom:
                    return FieldServiceEnum.FieldFormat_Custom;
                default:
                    return FieldServiceEnum.other;
            }
        }
    }
}
