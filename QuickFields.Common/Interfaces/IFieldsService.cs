/*
 * Reads a connection's templates and field definitions, keyed by connection ID, with cached
 * results that ClearDefinitions drops. The template methods narrow this to one template's fields,
 * required fields, multi-value groups and dependencies, and the list methods give the allowed
 * values of list and dynamic fields.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Obnevio.QuickFields.Models;

namespace Obnevio.QuickFields.Interfaces
{
    /// <summary>
    /// Templates and field definitions of a repository connection, cached (012 FieldsService).
    /// </summary>
    public interface IFieldsService
    {
        string CurrentField { get; set; }

        void ClearDefinitions();

        Task<IEnumerable<string>> GetTemplateFieldsAsync(string connectionID, string template);

        /// <summary>Field name to (group id, group name) for the template's multi-value groups.</summary>
        Task<IDictionary<string, KeyValuePair<int, string>>> GetTemplateFieldGroups(string connectionID, string template);

        Task<IEnumerable<string>> GetTemplateRequiredFieldsAsync(string connectionID, string template);

        Task<IEnumerable<FieldDefinition>> GetAllFieldsAsync(string connectionID);

        Task<IEnumerable<string>> GetAllTemplatesAsync(string connectionID);

        /// <summary>
        /// Returns definitions for the named fields only, where GetAllFieldsAsync returns every
        /// field.
        /// </summary>
        Task<IEnumerable<FieldDefinition>> GetFieldDefinitionsAsync(string connectionID, IEnumerable<string> fields);

        Task<IEnumerable<string>> GetListFieldListValuesAsync(string connectionID, string listField);

        Task<IDictionary<string, IList<string>>> GetFieldDependenciesAsync(string connectionID, string template);

        /// <summary>
        /// Gives a dynamic field's choices from the named dependency fields and the document's
        /// current values, so they can change as those values change.
        /// </summary>
        Task<IEnumerable<string>> GetDynamicListValues(string connectionID, string template, string field, IReadOnlyList<string> dependencies, FieldCollection currentFieldValues);
    }
}
