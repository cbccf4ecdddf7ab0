/*
 * Base for updaters that rebuild template metadata from the repository. Template lookups by ID or
 * name go through a cache in the update context, keyed by the repository/user prefix. The finder
 * methods wrap those lookups with a status event and turn one LFSO error code into a null result.
 * UpdateTemplateProperties copies ID, name, user and repository onto the stored template and
 * reports each change. UpdateTemplateFields rebuilds the template's field list in repository
 * order, links each new field to its stored counterpart and calls an overridable per-field hook.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using LFCS = Obnevio.BatchProcessor.ComponentModel;
using LFBP = Obnevio.BatchProcessor;
using LFSO = LFSO110Lib;
using Obnevio.QuickFields.MetadataUpdater.Conflicts;
using Obnevio.QuickFields.ComponentModel;
using Obnevio.ComponentModel;
using Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.ComponentModel;

namespace Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90
{
    /// <summary>
    /// Represents a class that can perform template updates.
    /// </summary>
    public abstract class TemplateUpdateBase : LFSO90UpdateBase
    {
        #region Retrieving template with cache

        /// <summary>
        /// Cached lookup by ID: IDs of zero or below return null without touching the repository.
        /// The key joins the repository/user prefix with the ID, e.g. prefix + "_Template_42", so
        /// entries for another repository or user never collide. The first call fetches and stores
        /// the template, and later calls read the stored object.
        /// </summary>
        protected virtual LFSO.ILFTemplate GetCachedDatabaseTemplate(int id)
        {
            if (id <= 0)
            {
                return null;
            }
            string key = DatabaseCacheKeyPrefix + "_Template_" + id.ToString();
            if (!Context.ContainsKey(key))
            {
                LFSO.ILFTemplate template = Database.GetTemplateByID(id);
                this.Context[key] = template;
            }
            return this.Context[key] as LFSO.ILFTemplate;
        }

        /// <summary>
        /// Same caching by name, under a separate "_TemplateName_" key so a name and a numeric ID
        /// never share an entry; the name is used as given, so names differing only in case get
        /// separate entries.
        /// </summary>
        protected virtual LFSO.ILFTemplate GetCachedDatabaseTemplate(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            string key = DatabaseCacheKeyPrefix + "_TemplateName_" + name;
            if (!Context.ContainsKey(key))
            {
                LFSO.ILFTemplate template = Database.GetTemplateByName(name);
                this.Context[key] = template;
            }
            return this.Context[key] as LFSO.ILFTemplate;
        }

        #endregion

        #region Find Template

        /// <summary>
        /// An empty template yields null without any lookup or status event.
        /// </summary>
        protected virtual LFSO.ILFTemplate GetTemplateById(LFCS.TemplateProperties template, int progress)
        {
            if (!template.IsEmptyTemplate)
            {
                return GetTemplateById(template.Id, progress);
            }
            return null;
        }

        protected virtual LFSO.ILFTemplate GetTemplateById(int templateId, int progress)
        {
            // Only -1 is filtered here; other IDs of zero or below still fire the status event and
            // then get null from the cache method.
            if (templateId != -1)
            {
                Context.FireStatusEvent(Resources.RetrieveTemplateById, templateId, progress);

                try
                {
                    return GetCachedDatabaseTemplate(templateId);
                }
                catch (COMException ex)
                {
                    if (LFSOException.IsLFSOException(ex))
                    {
                        LFSOException lfsoException = new LFSOException(ex);
                        // LFSO error 9015 is swallowed and the method falls through to return
                        // null; every other LFSO error and any non-LFSO COM error is rethrown with
                        // its original stack.
                        if (lfsoException.ErrorCode != 9015)
                        {
                            throw;
                        }
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            return null;
        }

        protected virtual LFSO.ILFTemplate GetTemplateByName(LFCS.TemplateProperties template, int progress)
        {
            if (!template.IsEmptyTemplate)
            {
                return GetTemplateByName(template.Name, progress);
            }
            return null;
        }

        /// <summary>
        /// Name counterpart of the ID finder: null or empty names return null at once, and the same
        /// error code is swallowed.
        /// </summary>
        protected virtual LFSO.ILFTemplate GetTemplateByName(string templateName, int progress)
        {
            if (!string.IsNullOrEmpty(templateName))
            {
                Context.FireStatusEvent(Resources.RetrieveTemplateByName, templateName, progress);

                try
                {
                    return GetCachedDatabaseTemplate(templateName);
                }
                catch (COMException ex)
                {
                    if (LFSOException.IsLFSOException(ex))
                    {
                        LFSOException lfsoException = new LFSOException(ex);
                        if (lfsoException.ErrorCode != 9015)
                        {
                            throw;
                        }
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            return null;
        } 
        #endregion

        #region Raise conflict
        /// <summary>
        /// Raises the template not found conflict.
        /// </summary>
        /// <param name="templateToUpdate">The template to update.</param>
        /// <param name="databaseTemplate">The database template.</param>
        /// <returns>The result of the conflict resolution.</returns>
        protected virtual ConflictResult RaiseTemplateNotFoundConflict(LFCS.TemplateProperties templateToUpdate, ref LFSO.ILFTemplate databaseTemplate)
        {
            // The conflict is logged before it is raised.
            Context.WriteUpdateAction(Resources.TemplateNotFoundConflict, templateToUpdate.Name, UpdateMessageType.Conflict);

            ConflictResolveRequest request = new ConflictResolveRequest(typeof(TemplateNotFoundConflict), ConflictButtons.Resolve, Context);
            request.ConflictMessage = string.Format(Resources.TemplateNotFoundConflict, templateToUpdate.Name);
            // databaseTemplate is passed by reference, so the resolver can hand back a replacement
            // template; the only button offered is Resolve, with no Skip.
            return Context.RaiseConflict(request, ref databaseTemplate);

        }
        #endregion 
     

        #region UpdateBaseProperties
        /// <summary>
        /// Returns true if any of the four properties differed. The progress share is split into
        /// five steps for four checks: a start of 0 and a total of 50 give status values 0, 10, 20
        /// and 30.
        /// </summary>
        protected virtual bool UpdateTemplateProperties(LFCS.TemplateProperties templateToUpdate, LFSO.ILFTemplate databaseTemplate, float startProgress, float totalProgress)
        {
            int progressCount = 0;
            int maxCount = 4;
            float progress = startProgress;
            float stepProgress = totalProgress / (maxCount + 1);
            bool retVal = false;

            if (Context.IsMigrationUpdate)
            {
                // The snapshot is taken before any property is overwritten, so it keeps the
                // pre-update values.
                templateToUpdate.OriginalItem = new LFCS.ObnevioItemProperties(templateToUpdate);
            }

            Context.WriteUpdateAction(Resources.TemplateUpdate, databaseTemplate.Name, UpdateMessageType.Update);
            // Set the top level property values
            Context.FireStatusEvent(Resources.UpdatingTemplateProperties, ++progressCount, maxCount, (int)progress); progress += stepProgress;
            if (templateToUpdate.Id != databaseTemplate.ID)
            {
                Context.WriteUpdateAction(Resources.ModifyProperty, Resources.PropertyId, templateToUpdate.Id, databaseTemplate.ID, UpdateMessageType.Modify);
                templateToUpdate.Id = databaseTemplate.ID;
                retVal = true;
            }

            Context.FireStatusEvent(Resources.UpdatingTemplateProperties, ++progressCount, maxCount, (int)progress); progress += stepProgress;
            if (templateToUpdate.Name != databaseTemplate.Name)
            {
                Context.WriteUpdateAction(Resources.ModifyProperty, Resources.PropertyName, templateToUpdate.Name, databaseTemplate.Name, UpdateMessageType.Modify);
                templateToUpdate.Name = databaseTemplate.Name;
                retVal = true;
            }

            Context.FireStatusEvent(Resources.UpdatingTemplateProperties, ++progressCount, maxCount, (int)progress); progress += stepProgress;
            // User and repository come from the current connection and database, so a template
            // stored for another user or repository is reassigned to the current one.
            string user = Connection.UserName;
            if (templateToUpdate.User != user)
            {
                Context.WriteUpdateAction(Resources.ModifyProperty, Resources.PropertyUser, templateToUpdate.User, user, UpdateMessageType.Modify);
                templateToUpdate.User = user;
                retVal = true;
            }

            Context.FireStatusEvent(Resources.UpdatingTemplateProperties, ++progressCount, maxCount, (int)progress); progress += stepProgress;
            string repository = Database.Name;
            if (templateToUpdate.Repository != repository)
            {
                Context.WriteUpdateAction(Resources.ModifyProperty, Resources.PropertyRepository, templateToUpdate.Repository, repository, UpdateMessageType.Modify);
                templateToUpdate.Repository = repository;
                retVal = true;
            }

            return retVal;
        } 
        #endregion

        #region Update Fields

        /// <summary>
        /// Updates the template fields.
        /// </summary>
        /// <param name="template">The AF template.</param>
        /// <param name="databaseTemplate">The database template.</param>
        /// <param name="fieldsToUpdate">The fields to update.</param>
        /// <param name="independentFields">The independent fields.</param>
        /// <param name="startProgress">The start progress.</param>
        /// <param name="totalProgress">The total progress.</param>
        protected virtual void UpdateTemplateFields(LFCS.TemplateProperties template, LFSO.ILFTemplate databaseTemplate, List<LFCS.FieldProperties> fieldsToUpdate, List<LFCS.FieldProperties> independentFields, float startProgress, float totalProgress)
        {
            float progress = startProgress;
            int progressCount = 0;
            int maxCount = databaseTemplate.Count;
            // With 9 template fields and a total of 50, each field advances the bar by 5.
            float stepProgress = totalProgress / (maxCount + 1);

            // Repository template fields are indexed from 1; each produces a fresh FieldProperties
            // with rank i - 1, so ranks start at 0 in repository order.
            for (int i = 1; i <= databaseTemplate.Count; i++)
            {
                Context.FireStatusEvent(Resources.ProcessingTemplateFields, ++progressCount, maxCount, (int)progress); progress += stepProgress;
                LFSO.ILFTemplateField databaseField = (LFSO.ILFTemplateField)databaseTemplate[i];

                LFCS.FieldProperties field = new LFCS.FieldProperties();

                field.Id = databaseField.ID;
                field.Name = databaseField.Name;

                field.Repository = this.Database.Name;
                field.User = this.Connection.UserName;

                field.Rank = i - 1;
                try
                {
                    // The group name is only looked up for positive group IDs. Any exception from
                    // either call is ignored, leaving the group values as far as they were set,
                    // and the loop continues.
                    field.GroupId = databaseTemplate.GetTemplateFieldGroup(i);
                    if (field.GroupId > 0)
                    {
                        field.GroupName = (databaseTemplate.get_TemplateFieldGroupName(field.GroupId) as string);
                    }
                }
                catch { }

                // The stored counterpart is searched in fieldsToUpdate first and removed there, so
                // it cannot be linked to a second repository field. Independent fields are
                // searched next and left in place. Migration updates match by name, others by ID.
                field.OriginalItem = FindField(field, fieldsToUpdate, Context.IsMigrationUpdate, true) as LFCS.FieldProperties;
                if (field.OriginalItem == null)
                {
                    field.OriginalItem = FindField(field, independentFields, Context.IsMigrationUpdate, false) as LFCS.FieldProperties;
                }

                // The hook receives the 1-based index i as the default rank.
                UpdateTemplateFieldProperties(field, databaseField, i);

                template.Fields.Add(field);
                if (databaseTemplate.GetFieldRequiredForTemplate(i))
                {
                    // Required field names are recorded in lower case.
                    template.TemplateRequiredFields.Add(field.Name.ToLowerInvariant());
                }
            }
        }

        /// <summary>
        /// Returns the first entry matching newField, by case-insensitive name when findByName is
        /// true or by ID otherwise, and optionally removes it from the list; returns null if none
        /// matches.
        /// </summary>
        protected virtual LFCS.FieldProperties FindField(LFCS.FieldProperties newField, List<LFCS.FieldProperties> fieldList, bool findByName, bool removeIfFound)
        {
            LFCS.FieldProperties retVal = null;

            for (int i = 0; i < fieldList.Count; i++)
            {
                LFCS.FieldProperties field = fieldList[i];
                if (findByName && string.Equals(field.Name, newField.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    retVal = field;
                }
                else if (!findByName && field.Id == newField.Id)
                {
                    retVal = field;
                }

                if (retVal != null)
                {
                    if (removeIfFound)
                    {
                        fieldList.RemoveAt(i);
                    }
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Updates the field properties.
        /// </summary>
        /// <param name="newField">The new field.</param>
        /// <param name="databaseField">The database field.</param>
        /// <param name="defaultFieldRank">The default field rank.</param> 
        protected virtual void UpdateTemplateFieldProperties(LFCS.FieldProperties newField, LFSO.ILFTemplateField databaseField, int defaultFieldRank)
        {
        }

        
        #endregion
    }
}
