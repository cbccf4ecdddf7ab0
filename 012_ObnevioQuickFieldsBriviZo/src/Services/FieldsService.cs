using Obnevio.QuickFields.BriviZo.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.RepositoryAccess;

namespace Obnevio.QuickFields.BriviZo.Services
{
  /// <summary>
  /// Contains operations for working with Obnevio fields and templates.
  /// </summary>
  public class FieldsService : IFieldsService
  {
    /// <summary>
    /// Holds null when the manager passed in is not a BriviZoManager, because the constructor
    /// casts with "as"; every session is opened through this field.
    /// </summary>
    private readonly BriviZoManager lfConnManager;

    /// <summary>
    /// Dictionary mapping connection Ids and template names to template fields
    /// </summary>
    private Dictionary<string, Dictionary<string, List<string>>> templateDefinitions;

    /// <summary>
    /// Dictionary mapping connection Ids and template names to template-required fields
    /// </summary>
    private Dictionary<string, Dictionary<string, List<string>>> templateRequiredFields;

    /// <summary>
    /// Dictionary mapping connection Ids and field names to field definitions
    /// </summary>
    private Dictionary<string, Dictionary<string, FieldDefinition>> fieldDefinitions;

    /// <summary>
    /// Tracks the connections for which we have loaded all template definitions.
    /// </summary>
    private HashSet<string> hasAllTemplatesConnections;

    /// <summary>
    /// Tracks the connections for which we have loaded all field definitions.
    /// </summary>
    private HashSet<string> hasAllFieldsConnections;

    /// <summary>
    /// Initializes a new instance of the <see cref="FieldsService"/> class.
    /// </summary>
    /// <param name="lfConnManager">The <see cref="BriviZoManager"/> to use as the source for connecting to Obnevio.</param>
    public FieldsService(IBriviZoManager lfConnManager)
    {
      this.lfConnManager = lfConnManager as BriviZoManager;
      this.templateDefinitions = new Dictionary<string, Dictionary<string, List<string>>>();
      this.templateRequiredFields = new Dictionary<string, Dictionary<string, List<string>>>();
      this.fieldDefinitions = new Dictionary<string, Dictionary<string, FieldDefinition>>();
      this.hasAllTemplatesConnections = new HashSet<string>();
      this.hasAllFieldsConnections = new HashSet<string>();
    }

    /// <summary>
    /// Clears all cached definitions for templates and fields.
    /// </summary>
    public void ClearDefinitions()
    {
      this.templateDefinitions.Clear();
      this.templateRequiredFields.Clear();
      this.fieldDefinitions.Clear();
      this.hasAllTemplatesConnections.Clear();
      this.hasAllFieldsConnections.Clear();
    }

    /// <summary>
    /// Gets or sets the current field.
    /// </summary>
    public string CurrentField { get; set; }

    #region IFieldService Members

    /// <summary>
    /// Gets information about the fields in a template.
    /// </summary>
    /// <param name="connectionID">The name of the connection.</param>
    /// <param name="template">The name of the template for which to get fields.</param>
    /// <returns>A <see cref="Task{TResult}"/> that represents the fields the specified template contains.</returns>
    public async Task<IEnumerable<string>> GetTemplateFieldsAsync(string connectionID, string template)
    {
      if (string.IsNullOrEmpty(template))
      {
        throw new ArgumentNullException();
      }
      if (!templateDefinitions.ContainsKey(connectionID))
      {
        templateDefinitions[connectionID] = new Dictionary<string, List<string>>();
      }
      if (!this.templateRequiredFields.ContainsKey(connectionID))
      {
        this.templateRequiredFields[connectionID] = new Dictionary<string, List<string>>();
      }
      if (templateDefinitions[connectionID].ContainsKey(template))
      {
        return templateDefinitions[connectionID][template];
      }
      // figure out the template definition on demand instead
      List<string> fields = new List<string>();
      // Stays null when no session is opened, and an empty list is cached in its place below.
      List<string> templateRequiredFields = null; // this is assigned in GetTemplateFieldAsyncHelper

      // The session is disposed only after the awaited work has finished, so the helper never uses
      // a disposed connection.
      using (var lfConn = this.CreateLFSession(connectionID))
      {
        if (lfConn != null)
        {
          await Task.Run(() =>
          {
            if (template != null)
            {
              IEnumerable<string> tempFields = FieldsServiceHelper.GetTemplateFieldAsyncHelper(template, lfConn, out templateRequiredFields);
              foreach (string f in tempFields)
              {
                fields.Add(f);
              }
            }
          });
        }
      }
      // The result is cached even when it is empty because no session was opened. Later calls
      // return that empty list until ClearDefinitions runs.
      templateDefinitions[connectionID][template] = fields;
      this.templateRequiredFields[connectionID][template] = templateRequiredFields ?? new List<string>();
      return fields;
    }

    /// <summary>
    /// Field groups are not cached, so each call opens its own session. Returns an empty dictionary
    /// when no session is opened.
    /// </summary>
    public async Task<IDictionary<string, KeyValuePair<int, string>>> GetTemplateFieldGroups(string connectionID, string template)
    {
      if (string.IsNullOrEmpty(template))
      {
        throw new ArgumentNullException("template");
      }

      IDictionary<string, KeyValuePair<int, string>> fieldGroups = new Dictionary<string,KeyValuePair<int,string>>();

      using (var lfConn = this.CreateLFSession(connectionID))
      {
        if (lfConn != null)
        {
          await Task.Run(() =>
          {
            fieldGroups = FieldsServiceHelper.GetTemplateFieldGroupInfo(lfConn, template);
          });
        }
      }
      return fieldGroups;
    }

    /// <summary>
    /// Gets the required fields of the specified template.
    /// </summary>
    /// <param name="connectionID">The name of the connection.</param>
    /// <param name="template">The template to search</param>
    /// <returns>A <see cref="Task{TResult}"/> that represents the required fields of the template.</returns>
    public async Task<IEnumerable<string>> GetTemplateRequiredFieldsAsync(string connectionID, string template)
    {
      if (string.IsNullOrEmpty(template))
      {
        throw new ArgumentNullException();
      }
      // Template is already loaded
      if (this.templateRequiredFields.ContainsKey(connectionID) && this.templateRequiredFields[connectionID].ContainsKey(template))
      {
        return this.templateRequiredFields[connectionID][template];
      }

      // Get the shared fields because we didn't get it before
      await GetTemplateFieldsAsync(connectionID, template);
      if (this.templateRequiredFields.ContainsKey(connectionID) && this.templateRequiredFields[connectionID].ContainsKey(template))
      {
        return this.templateRequiredFields[connectionID][template];
      }

      // If no required fields
      return new List<string>();
    }

    /// <summary>
    /// Gets information about all the fields in the repository.
    /// </summary>
    /// <returns>A <see cref="Task{TResult}"/> that represents the field data.</returns>
    public async Task<IEnumerable<FieldDefinition>> GetAllFieldsAsync(string connectionID)
    {
      if (!this.fieldDefinitions.ContainsKey(connectionID))
      {
        this.fieldDefinitions[connectionID] = new Dictionary<string, FieldDefinition>();
      }
      // The flag is set only after the whole list has been read inside the task. If no session is
      // opened or the helper throws, it stays unset and the next call tries again.
      if (!this.hasAllFieldsConnections.Contains(connectionID))
      {
        using (var lfConn = this.CreateLFSession(connectionID))
        {
          if (lfConn != null)
          {
            await Task.Run(() =>
            {
              foreach (Tuple<string, HelperFieldDefinition, Tuple<FieldServiceEnum, string>> fieldInfo in FieldsServiceHelper.GetAllFieldsAsyncHelper(lfConn))
              {
                // The format must be set on the helper definition before conversion, because
                // ConvertFieldDefinition copies Format across.
                fieldInfo.Item2.Format = this.GetFormatInfoNew(fieldInfo.Item3);
                FieldDefinition newFieldDefinition = new FieldDefinition();
                this.ConvertFieldDefinition(fieldInfo.Item2, newFieldDefinition);
                this.fieldDefinitions[connectionID][fieldInfo.Item1] = newFieldDefinition;
              }
              this.hasAllFieldsConnections.Add(connectionID);
            });
          }
        }
      }

      // Returns new FieldDefinition objects built from the cached ones rather than the cached
      // instances.
      List<FieldDefinition> fieldDefCache = new List<FieldDefinition>();
      foreach (FieldDefinition d in fieldDefinitions[connectionID].Values)
      {
        fieldDefCache.Add(new FieldDefinition(d));
      }
      return fieldDefCache;
    }

    /// <summary>
    /// Gets the names of all templates.
    /// </summary>
    /// <returns>A <see cref="Task{TResult}"/> that represents the names of all templates in the repository.</returns>
    public async Task<IEnumerable<string>> GetAllTemplatesAsync(string connectionID)
    {
      if (!this.templateDefinitions.ContainsKey(connectionID))
      {
        this.templateDefinitions[connectionID] = new Dictionary<string, List<string>>();
      }
      if (!this.templateRequiredFields.ContainsKey(connectionID))
      {
        this.templateRequiredFields[connectionID] = new Dictionary<string, List<string>>();
      }
      if (!this.hasAllTemplatesConnections.Contains(connectionID))
      {
        using (var lfConn = this.CreateLFSession(connectionID))
        {
          if (lfConn != null)
          {
            await Task.Run(() =>
            {
              foreach (FieldsServiceHelper.TemplateInfo tInfo in FieldsServiceHelper.GetAllTemplatesAsyncHelper(lfConn))
              {
                this.templateDefinitions[connectionID][tInfo.TemplateName] = tInfo.TemplateFields;
                this.templateRequiredFields[connectionID][tInfo.TemplateName] = tInfo.RequiredFields;
              }
              this.hasAllTemplatesConnections.Add(connectionID);
            });
          }
        }
      }
      // Returns the live Keys collection of the cache dictionary, so templates cached later also
      // appear in it, and ClearDefinitions empties it.
      return this.templateDefinitions[connectionID].Keys;
    }

    /// <summary>
    /// Gets the field definitions for the specified fields.
    /// </summary>
    /// <param name="fields">The full field names of the fields to get.</param>
    /// <returns>A <see cref="Task{TResult}"/> that represents the specified field definitions.</returns>
    public async Task<IEnumerable<FieldDefinition>> GetFieldDefinitionsAsync(string connectionID, IEnumerable<string> fields)
    {
      if (fields == null)
      {
        throw new ArgumentNullException();
      }
      if (!this.fieldDefinitions.ContainsKey(connectionID))
      {
        this.fieldDefinitions[connectionID] = new Dictionary<string, FieldDefinition>();
      }

      // Optimization to avoid re-getting all fields every time
      bool match = false;
      List<FieldDefinition> fieldDefinitions = new List<FieldDefinition>();
      // A single uncached name is enough to discard the partial result and fetch every requested
      // field. Example: with A cached and B not, a request for A and B makes one repository call
      // for both.
      foreach (string field in fields)
      {
        if (!this.fieldDefinitions[connectionID].ContainsKey(field))
        {
          match = true;
          break;
        }
        else
        {
          fieldDefinitions.Add(new FieldDefinition(this.fieldDefinitions[connectionID][field]));
        }
      }
      if (match)
      {
        fieldDefinitions.Clear();
        // The set limits the result to the requested names. Duplicate names in the input therefore
        // give one entry here, but repeated entries on the fully cached path.
        HashSet<string> fieldSet = new HashSet<string>(fields);
        using (var lfConn = this.CreateLFSession(connectionID))
        {
          if (lfConn != null)
          {
            await Task.Run(() =>
            {
              foreach (Tuple<string, HelperFieldDefinition, Tuple<FieldServiceEnum, string>> fieldInfo in FieldsServiceHelper.GetFieldDefinitionsAsyncHelper(lfConn, fields))
              {
                fieldInfo.Item2.Format = this.GetFormatInfoNew(fieldInfo.Item3);
                FieldDefinition newFieldDefinition = new FieldDefinition();
                this.ConvertFieldDefinition(fieldInfo.Item2, newFieldDefinition);
                // Every returned definition goes into the cache, including ones that were not
                // requested.
                this.fieldDefinitions[connectionID][fieldInfo.Item1] = newFieldDefinition;
                if (fieldSet.Contains(fieldInfo.Item1))
                {
                  fieldDefinitions.Add(newFieldDefinition);
                }
              }
            });
          }
        }
      }
      return fieldDefinitions;
    }

    public async Task<IEnumerable<string>> GetListFieldListValuesAsync(string connectionID, string listField)
    {
      if (string.IsNullOrEmpty(listField))
      {
        throw new ArgumentNullException();
      }
      if (!this.fieldDefinitions.ContainsKey(connectionID))
      {
        this.fieldDefinitions[connectionID] = new Dictionary<string, FieldDefinition>();
      }
      List<string> listValues = new List<string>();
      // List values come from the cached definition when there is one. Otherwise they are read
      // from the repository without being cached.
      if (!this.fieldDefinitions[connectionID].ContainsKey(listField))
      {
        using (var lfConn = this.CreateLFSession(connectionID))
        {
          if (lfConn != null)
          {
            await Task.Run(() =>
            {
              listValues.AddRange(FieldsServiceHelper.GetListFieldListValues(lfConn, listField));
            });
          }
        }
      }
      else
      {
        listValues.AddRange(this.fieldDefinitions[connectionID][listField].ListValues);
      }
      return listValues;
    }

    public async Task<IDictionary<string, IList<string>>> GetFieldDependenciesAsync(string connectionID, string template)
    {
      if (string.IsNullOrEmpty(template))
      {
        throw new ArgumentNullException();
      }

      Dictionary<string, IList<string>> fieldDependencies = new Dictionary<string, IList<string>>();

      using (var lfConn = this.CreateLFSession(connectionID))
      {
        if (lfConn != null)
        {
          await Task.Run(() =>
          {
            FieldsServiceHelper.GetFieldDependenciesAsyncHelper(fieldDependencies, template, lfConn);
          });
        }
      }

      return fieldDependencies;
    }

    public async Task<IEnumerable<string>> GetDynamicListValues(string connectionID, string template, string field, IReadOnlyList<string> dependencies, FieldCollection currentFieldValues)
    {
      if (string.IsNullOrEmpty(template))
      {
        throw new ArgumentNullException();
      }
      if (string.IsNullOrEmpty(field))
      {
        throw new ArgumentNullException();
      }
      if (dependencies == null)
      {
        throw new ArgumentNullException();
      }
      if (currentFieldValues == null)
      {
        throw new ArgumentNullException();
      }

      List<string> result = new List<string>();
      // The leading empty entry lets the user choose no value. It is present even when no session
      // is opened.
      result.Add(string.Empty); /* always supporting nothing */

      using (var lfConn = this.CreateLFSession(connectionID))
      {
        if (lfConn != null)
        {
          await Task.Run(() =>
          {
            List<Tuple<string, object>> dependencyValues = new List<Tuple<string, object>>();
            // Only current values whose names appear in dependencies are passed on, in the order
            // of currentFieldValues.
            foreach(var v in currentFieldValues)
            {
              if (dependencies.Contains(v.Name))
              {
                dependencyValues.Add(new Tuple<string, object>(v.Name, v.Value));
              }
            }
            FieldsServiceHelper.GetDynamicListValues(result, template, field, dependencies, dependencyValues, lfConn);
          });
        }
      }

      return result;
    }
    #endregion

    #region private methods

    /// <summary>
    /// Creates a <see cref="RepositoryAccess.BriviZo"/>.
    /// </summary>
    /// <returns>A new <see cref="RepositoryAccess.BriviZo"/>.</returns>
    private RepositoryAccess.BriviZo CreateLFSession(string connectionID)
    {
      return this.lfConnManager.GetConnection(connectionID);
    }

    /// <summary>
    /// Creates the format string for the specified field.
    /// </summary>
    /// <param name="fieldInfo">Tuple containing the field type as the first parameter and string containing the format string as the second parameter (e.g. "html", "#.####")</param>
    /// <returns>The formatting string.</returns>
    private string GetFormatInfoNew(Tuple<FieldServiceEnum, string> fieldInfo)
    {
      // CUSTOM returns the repository format string unchanged, and CURRENCY inserts it into the
      // resource pattern. Any type not listed here gets an empty format.
      if (fieldInfo.Item1 == FieldServiceEnum.FieldFormat_Custom)
      {
        return fieldInfo.Item2; /* Items default to this */
      }
      else if (fieldInfo.Item1 == FieldServiceEnum.FieldFormat_LongDate)
      {
        return Resources.FieldFormat_LongDate;
      }
      else if (fieldInfo.Item1 == FieldServiceEnum.FieldFormat_LongDateTime)
      {
        return Resources.FieldFormat_LongDateTime;
      }
      else if (fieldInfo.Item1 == FieldServiceEnum.FieldFormat_ShortTime)
      {
        return Resources.FieldFormat_ShortTime;
      }
      else if (fieldInfo.Item1 == FieldServiceEnum.FieldFormat_Currency)
      {
        return string.Format(Resources.FieldFormat_Currency, fieldInfo.Item2);
      }
      else if (fieldInfo.Item1 == FieldServiceEnum.FieldFormat_Percentage)
      {
        return Resources.FieldFormat_Percentage;
      }
      else if (fieldInfo.Item1 == FieldServiceEnum.FieldFormat_Scientific)
      {
        return Resources.FieldFormat_Scientific;
      }
      else
      {
        return string.Empty;
      }
    }

    /// <summary>
    /// Converts a field definition from a helper FieldDefinition object to a publicly exposed FieldDefinition object.
    /// </summary>
    /// <param name="helperFieldDefinition">The helper FieldDefinition to convert</param>
    /// <param name="fieldDefinition">The public FieldDefinition destination</param>
    private void ConvertFieldDefinition(HelperFieldDefinition helperFieldDefinition, FieldDefinition fieldDefinition)
    {
      fieldDefinition.Name = helperFieldDefinition.Name;
      fieldDefinition.DefaultValue = helperFieldDefinition.DefaultValue;
      fieldDefinition.IsMultiValued = helperFieldDefinition.IsMultiValued;
      fieldDefinition.Regex = helperFieldDefinition.Regex;
      fieldDefinition.RegexError = helperFieldDefinition.RegexError;
      fieldDefinition.IsRequired = helperFieldDefinition.IsRequired;
      fieldDefinition.IsHidden = helperFieldDefinition.IsHidden;
      fieldDefinition.IsReadOnly = helperFieldDefinition.IsReadOnly;
      fieldDefinition.IsDefault = helperFieldDefinition.IsDefault;
      fieldDefinition.Size = helperFieldDefinition.Size;
      fieldDefinition.Format = helperFieldDefinition.Format;
      fieldDefinition.ListValues = helperFieldDefinition.ListValues;
      fieldDefinition.Type = this.ConvertFieldDefinitionType(helperFieldDefinition.Type);
    }

     /// <summary>
    /// Converts a field type from the HelperFieldDefinition format to the public FieldDefinition format
    /// </summary>
    /// <param name="old">An instance of <see cref="Connection.FieldType"/> to be converted.</param>
    /// <returns>An instance of <see cref="Configuration.FieldType"/> representing 'old'</returns>
    private Configuration.FieldType ConvertFieldDefinitionType(Connection.FieldType old)
    {
      // An unlisted type throws NotSupportedException. Inside GetAllFieldsAsync this ends the loop
      // before the connection is marked as fully loaded.
      switch (old)
      {
        case Connection.FieldType.String:
          return Configuration.FieldType.String;
        case Connection.FieldType.Number:
          return Configuration.FieldType.Number;
        case Connection.FieldType.ShortInteger:
          return Configuration.FieldType.Short;
        case Connection.FieldType.LongInteger:
          return Configuration.FieldType.Long;
        case Connection.FieldType.Blob:
          return Configuration.FieldType.Blob;
        case Connection.FieldType.Date:
          return Configuration.FieldType.Date;
        case Connection.FieldType.DateTime:
          return Configuration.FieldType.DateTime;
        case Connection.FieldType.List:
          return Configuration.FieldType.List;
        case Connection.FieldType.Time:
          return Configuration.FieldType.Time;
        default:
          throw new NotSupportedException(string.Format("The field type {0} is not recognized.", old.ToString()));
      }
    }
    #endregion
  }
}
