using Obnevio.QuickFields.RepositoryAccess.ExceptionHandling;
using System;
using System.Threading.Tasks;
using Obnevio.QuickFields.Connection;
using Obnevio.RepositoryAccess;
using System.Collections.Concurrent;
using System.IO;
using Obnevio.QuickFields.Connection.Utilities;
using Obnevio.Collections;
using System.Collections.Generic;
using System.Linq;
using Obnevio.RepositoryAccess.Common;

namespace Obnevio.QuickFields.RepositoryAccess.Storage
{
    /// <summary>
    /// Processes document data and sends it to a repository
    /// </summary>
    public class DocumentStorer
    {
        /// <summary>
        /// 32k
        /// </summary>
        private const int BUFFERSIZE = 32 * 1024;

        private readonly CreateDocumentOptions options;
        private readonly BriviZo connection;
        private readonly Obnevio.QuickFields.Connection.Logger logger = new Obnevio.QuickFields.Connection.Logger();

        ///<summary>
        /// Simple dictionary to cache the folders we create along the way - we'll
        ///    use this to speed up folder create/get operations if multiple documents
        ///    are to be created in the same folder.
        ///</summary>
        private ConcurrentDictionary<string, FolderInfo> cachedFolders = new ConcurrentDictionary<string, FolderInfo>();

        /// <summary>
        /// Document storer constructor
        /// </summary>
        /// <param name="options">Options for document creation</param>
        /// <param name="lfConnection">Connection to Obnevio repository</param>
        public DocumentStorer(CreateDocumentOptions options, BriviZo lfConnection)
        {
            this.options = options;
            this.connection = lfConnection;
        }

        /// <summary>
        /// Stores a document to the repository
        /// </summary>
        /// <param name="document">Document data retreiver</param>
        /// <returns>Task</returns>
        public async Task Store(IDocumentDataRetriever document)
        {
            // The repository calls are synchronous, so they run on a pool thread to keep the
            // caller from blocking.
            await Task.Run(() => CreateLFDocument(document, this.options, this.connection));
        }

        /// <summary>
        /// Create LF Document
        /// </summary>
        /// <param name="document">QF document data</param>
        /// <param name="options">Document create options</param>
        /// <param name="lfConn">LF connection</param>
        private void CreateLFDocument(IDocumentDataRetriever document, CreateDocumentOptions options, BriviZo lfConn)
        {
            string name = document.DocumentName;
            string folderPath = document.FolderPath;
            string volume = document.Volume;

            // Tokens are only replaced when there is at least one field value. Otherwise the name
            // and path keep their tokens as written.
            if (TokenResolver.ContainsTokens(name) || TokenResolver.ContainsTokens(folderPath))
            {
                if (document.FieldValues.Any())
                {
                    IDictionary<string, object> tokenReplacements = new Dictionary<string, object>();
                    foreach (var field in document.FieldValues)
                    {
                        // Empty field values resolve to an empty string, so a token for an empty
                        // field disappears from the name or path.
                        var tokenValue = FieldValueUtility.IsEmpty(field.Value) ? string.Empty : field.Value;
                        tokenReplacements.Add("Field." + field.Key, tokenValue);
                    }
                    using (var tokenResolver = new TokenResolver(tokenReplacements))
                    {
                        name = tokenResolver.ResolveTokens(name);
                        folderPath = tokenResolver.ResolveTokens(folderPath);
                    }
                }
            }

            // Trimming happens after token resolution, so a name made only of tokens for empty
            // fields ends up empty and is rejected below.
            name = name.Trim();

            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException(Resources.EmptyDocumentName);
            }

            bool checkOut = false;
            // The folder stays in the cache for later documents in the same path, so it is not
            // disposed here.
            FolderInfo lfFolderInfo = GetOrCreateLFFolder(folderPath, (Session)lfConn, options.ValidateFolder);
            {
                DocumentInfo oldDocInfo = null;


                // The old document is also looked up when only a link source is configured.
                // GetOrCreateLFDocument needs it to link the old document to the new one.
                if (options.ReplaceExisting || !string.IsNullOrEmpty(options.DocumentLinkSource))
                {
                    oldDocInfo = GetLFDocument(lfFolderInfo, name, lfConn);
                }

                if (oldDocInfo != null && options.ReplaceExisting)
                {
                    if (!oldDocInfo.IsUnderVersionControl && options.Version)
                    {
                        oldDocInfo.PutUnderVersionControl();
                    }
                    // Versioned documents are checked out here and checked in after the save.
                    // Unversioned ones are write-locked on the electronic file, the whole entry
                    // and the annotations instead.
                    if (oldDocInfo.IsUnderVersionControl)
                    {
                        oldDocInfo.CheckOut();
                        checkOut = true;
                    }
                    else
                    {
                        oldDocInfo.LockWithCheck(LockType.Write, lockExtents: LockExtent.Edoc|LockExtent.Whole|LockExtent.Annotations);
                    }
                    MergeDocumentTemplateFields(document, oldDocInfo, options, lfConn);
                    MergeDocumentPages(document, oldDocInfo, options, lfConn);
                }

                // When an existing document was found and ReplaceExisting is set, this returns
                // that same document. Its fields and pages were already merged above, which is why
                // the "if (oldDocInfo == null)" check below skips adding them.
                using (DocumentInfo newDocInfo = GetOrCreateLFDocument(lfFolderInfo, name, volume, oldDocInfo, (Session)lfConn))
                {
                    try
                    {
                        if (document.IsElectronicDocument)
                        {
                            AddDocumentElectronicFile(document, newDocInfo, lfConn);
                        }

                        AddDocumentTags(document, newDocInfo, (Session)lfConn);
                        AddGeoData(document, newDocInfo, lfConn);

                        // Fields and pages are only written to a newly created document. A
                        // replaced document already got them from the merge calls.
                        if (oldDocInfo == null)
                        {
                            AddDocumentFields(document, newDocInfo, (Session)lfConn);
                            AddDocumentPages(document, newDocInfo, lfConn);
                        }

                        // Indexing happens after every page and text part is written, and before
                        // the save.
                        newDocInfo.Index();

                        if (!string.IsNullOrEmpty(document.Comment))
                        {
                            newDocInfo.Comment = document.Comment;
                        }

                        newDocInfo.Save();

                        // CheckIn is only called when the document was checked out above.
                        // Versioning a new document only applies when no old document was found.
                        if (checkOut)
                        {
                            newDocInfo.CheckIn();
                        }
                        else if (options.VersionNewDocument && oldDocInfo == null)
                        {
                            newDocInfo.PutUnderVersionControl();
                        }
                    }
                    catch
                    {
                        // On any failure, a newly created document is deleted when it has a
                        // repository id; a replaced existing document is kept. Errors from the
                        // cleanup are swallowed so the original exception is the one that is rethrown.
                        if (newDocInfo != null && newDocInfo != oldDocInfo && newDocInfo.Id > 0)
                        {
                            try
                            {
                                newDocInfo.Delete();
                                newDocInfo.Save();
                            }
                            catch { }
                        }
                        throw;
                    }
                }


            }
        }

        /// <summary>
        /// Gets a document from the repository
        /// </summary>
        /// <param name="parentFolder">Parent folder of document to search for</param>
        /// <param name="name">Name of the document to search for</param>
        /// <param name="lfConn">LF Connection</param>
        /// <returns>Document if it exists, otherwise null</returns>
        private DocumentInfo GetLFDocument(FolderInfo parentFolder, string name, BriviZo lfConn)
        {
            DocumentInfo docInfo = null;
            try
            {
                docInfo = Document.GetDocumentInfo(parentFolder, name.Trim(), lfConn.ISession);
            }
            catch (ObjectNotFoundException) { }
            return docInfo;
        }

        /// <summary>
        /// Merge a QF document template with an old Obnevio document
        /// </summary>
        /// <param name="document">QF document</param>
        /// <param name="oldDocInfo">LF document to merge the QF document with</param>
        /// <param name="options">Document create options</param>
        /// <param name="lfConn">LF connection</param>
        private void MergeDocumentTemplateFields(IDocumentDataRetriever document, DocumentInfo oldDocInfo, CreateDocumentOptions options, BriviZo lfConn)
        {
            try
            {
                //Template check
                bool setTemplate = false; //Flag for whether the template should be set to the QF document template
                FieldValueCollection currentTemplateFields = oldDocInfo.GetFieldValues();
                FieldValueCollection independentFields = new FieldValueCollection();
                List<string> documentTemplateFields = new List<string>();
                // Despite its name, this list holds the incoming field names that are not part of
                // the incoming template. Without a template, all incoming fields count.
                if (IsEmptyTemplate(document.Template))
                {
                    documentTemplateFields = document.FieldValues.Select(f => f.Key).ToList();
                }
                else
                {
                    var templateInfo = Template.GetInfo(document.Template, lfConn.ISession);
                    documentTemplateFields = document.FieldValues.Select(f => f.Key).Where(fName => !templateInfo.ContainsField(fName)).ToList();
                }


                //Check to see if template is set to anything other than the default or non-existent template, or if the existing document's template is anything other than the default or non-existent.
                if (!IsEmptyTemplate(document.Template) && !document.Template.Equals(oldDocInfo.TemplateName, StringComparison.OrdinalIgnoreCase))
                {
                    setTemplate = true;
                }

                if (setTemplate)
                {
                    // The template is replaced unless PreserveTemplate is set and the old document
                    // already has a template.
                    if (!options.PreserveTemplate || string.IsNullOrEmpty(oldDocInfo.TemplateName))
                    {
                        // Old values are kept only for fields that are neither independent
                        // incoming fields nor supplied by the incoming document. Those are
                        // re-applied after the template swap.
                        if (options.AddIndependentFields && !string.IsNullOrEmpty(oldDocInfo.TemplateName))
                        {
                            //Replace template and preserve fields (independent fields only)
                            //Preserve independent fields
                            foreach (var docField in currentTemplateFields)
                            {
                                string fieldName = docField.Key;
                                bool isIndependent = false;
                                foreach (var templateFieldName in documentTemplateFields)
                                {
                                    if (templateFieldName.Equals(fieldName, StringComparison.OrdinalIgnoreCase))
                                    {
                                        isIndependent = true;
                                        break;
                                    }
                                }

                                if (!isIndependent && !document.FieldValues.Any(f => f.Key.Equals(fieldName, StringComparison.OrdinalIgnoreCase))) //this field was not cleared or modified in the new template.
                                {
                                    independentFields[fieldName] = docField.Value;
                                }
                            }
                        }

                        //Replace template
                        oldDocInfo.SetTemplate(document.Template);
                        // The template change is saved before the values are reread, so the
                        // collection reflects the new template's fields.
                        oldDocInfo.Save();

                        //Replace fields with currently merged fields
                        currentTemplateFields = oldDocInfo.GetFieldValues();

                        //Overwrite old values if allowed
                        FieldValueCollection overwriteFieldValues = new FieldValueCollection();
                        foreach (KeyValuePair<string, object> docField in document.FieldValues)
                        {
                            overwriteFieldValues[docField.Key] = docField.Value;
                        }
                        // A null old template turns off template-based overwrite in SetFields, so
                        // only per-field exceptions and the general options apply.
                        SetFields(document, null, null, overwriteFieldValues, currentTemplateFields, options, lfConn);

                        oldDocInfo.SetFieldValues(currentTemplateFields);
                        oldDocInfo.Save();

                    }
                    else
                    {

                        //Preserve old field values for old fields (if overwrite doesn't dictate otherwise)
                        if (options.AddIndependentFields)
                        {
                            List<string> currentTemplateFieldNames = new List<string>();
                            foreach (var docField in currentTemplateFields)
                            {
                                currentTemplateFieldNames.Add(docField.Key);
                            }
                            //Add independent fields 
                            foreach (var docField in document.FieldValues)
                            {
                                if (!currentTemplateFieldNames.Contains(docField.Key))
                                {
                                    independentFields[docField.Key] = docField.Value;
                                }
                            }
                        }

                    }

                    // Independent incoming fields are added on top of the template fields after
                    // either branch has run.
                    if (options.AddIndependentFields)
                    {
                        foreach (KeyValuePair<string, object> docField in document.FieldValues)
                        {
                            if (documentTemplateFields.Contains(docField.Key))
                            {
                                independentFields[docField.Key] = docField.Value;
                            }
                        }
                        SetFields(document, null, null, independentFields, currentTemplateFields, options, lfConn);

                        oldDocInfo.SetFieldValues(currentTemplateFields);
                        oldDocInfo.Save();
                    }
                }
                else
                {
                    //If template not changed, we just replace any non-empty fields
                    //Overwrite old values if allowed
                    foreach (KeyValuePair<string, object> docField in document.FieldValues)
                    {
                        independentFields[docField.Key] = docField.Value;
                    }

                    // Passing the current template lets "overwrite if empty" treat fields that
                    // belong to that template as present.
                    SetFields(document, oldDocInfo.TemplateName, null, independentFields, currentTemplateFields, options, lfConn);
                    oldDocInfo.SetFieldValues(currentTemplateFields);
                    oldDocInfo.Save();
                }
            }
            catch (Exception ex)
            {
                // Any failure during the merge goes through the shared storage handler, which
                // decides whether it propagates.
                ex.HandleStorageException();
            }
        }

        /// <summary>
        /// Sets given fields to the given value based on the specified create document options
        /// </summary>
        private void SetFields(IDocumentDataRetriever document, string oldTemplate, string newTemplate,
            FieldValueCollection newFieldValues, FieldValueCollection currentFieldValues, CreateDocumentOptions options, BriviZo lfConn)
        {
            //Create dictionaries for new field values, and logic holder
            bool useTemplateOverwrite = false;


            //Choose whether to use template based overwrite rules
            useTemplateOverwrite = oldTemplate != null &&
                (options.SingleValueFieldOverwriteOption == FieldOverwriteOption.KeepOldValueIfNotEmpty
                || options.MultiValueFieldOverwriteOption == FieldOverwriteOption.KeepOldValueIfNotEmpty);

            HashSet<string> templateExceptions = new HashSet<string>();

            //Insert Exception rules
            foreach (var exFieldOption in options.SingleValueFieldOverwriteExceptions)
            {
                // These names are compared against a lower-cased field name below, so matching
                // depends on how the names are stored in the options.
                if (exFieldOption.FieldOverwriteOption == FieldOverwriteOption.KeepOldValueIfNotEmpty)
                {
                    templateExceptions.Add(exFieldOption.Name);
                }
            }

            //Overwrite rules for multivalue fields only
            foreach (var exFieldOption in options.MultiValueFieldOverwriteExceptions)
            {
                if (exFieldOption.FieldOverwriteOption == FieldOverwriteOption.KeepOldValueIfNotEmpty)
                {
                    templateExceptions.Add(exFieldOption.Name);
                }
            }

            var priorityCollection = new Dictionary<string, KeyValuePair<object, FieldType>>();

            //Get template in case we need to test if a field exists
            TemplateInfo oldTemplateInfo = null;
            try
            {
                // A missing or null template leaves this null, and the template-membership checks
                // then treat fields as absent.
                oldTemplateInfo = Template.GetInfo(oldTemplate, lfConn.ISession);
            }
            catch { }

            //Test field setting
            foreach (var field in newFieldValues)
            {
                string fieldName = field.Key;
                object value = field.Value;
                FieldInfo fieldInfo = Field.GetInfo(fieldName, lfConn.ISession);
                bool fieldHasValue = false;
                bool isMultiValueException = false;
                FieldRights fieldRights = FieldRights.Read;
                FieldOverwriteOption fieldOption = FieldOverwriteOption.KeepOldValueIfNotEmpty;

                //check if field has a value locally (from template)
                fieldHasValue = false;
                try
                {
                    // Reading a field that is not in the collection throws. This catch treats that
                    // as having no current value.
                    fieldHasValue = !FieldValueUtility.IsEmpty(currentFieldValues[fieldName]);
                }
                catch { } //transforms cast exceptions for un-populated currentFields

                //test if the template has it if this field is a corresponding template field
                if (!fieldHasValue)
                {
                    // A field without a current value can still count as occupied when the old
                    // template defines it and template-based overwrite applies.
                    if (useTemplateOverwrite || templateExceptions.Contains(fieldName.ToLowerInvariant()))
                    {
                        fieldHasValue = oldTemplateInfo != null && oldTemplateInfo.ContainsField(fieldName);
                    }
                }

                //check if we have write access if the field is not empty
                if (fieldHasValue)
                {
                    // Occupied fields need both read and write rights for the NeverOverwrite path.
                    // Empty fields only need read rights, which is the FieldRights.Read default set above.
                    fieldRights = FieldRights.Read | FieldRights.Write;

                    if (fieldInfo.IsMultiValue)
                    {
                        fieldOption = options.MultiValueFieldOverwriteOption;
                        isMultiValueException = true;
                    }
                    else
                    {
                        fieldOption = options.SingleValueFieldOverwriteOption;
                    }

                    // For multi-value fields, a multi-value exception is tried first, then a
                    // single-value exception for the same name. The lookups ignore case.
                    if (fieldInfo.IsMultiValue)
                    {
                        var optionSetting = options.MultiValueFieldOverwriteExceptions.FirstOrDefault((CreateDocumentOptions.FieldOverwriteException e) => e.Name.Equals(fieldName, StringComparison.OrdinalIgnoreCase));
                        if (optionSetting != null)
                        {
                            fieldOption = optionSetting.FieldOverwriteOption;
                        }
                        else
                        {
                            optionSetting = options.SingleValueFieldOverwriteExceptions.FirstOrDefault((CreateDocumentOptions.FieldOverwriteException e) => e.Name.Equals(fieldName, StringComparison.OrdinalIgnoreCase));
                            if (optionSetting != null)
                            {
                                fieldOption = optionSetting.FieldOverwriteOption;
                            }
                        }
                    }
                    else
                    {
                        var optionSetting = options.SingleValueFieldOverwriteExceptions.FirstOrDefault((CreateDocumentOptions.FieldOverwriteException e) => e.Name.Equals(fieldName, StringComparison.OrdinalIgnoreCase));
                        if (optionSetting != null)
                        {
                            fieldOption = optionSetting.FieldOverwriteOption;
                        }
                    }
                }

                if (fieldHasValue)
                {
                    switch (fieldOption)
                    {
                        case FieldOverwriteOption.Overwrite:
                        case FieldOverwriteOption.OverwriteOnlyNewValueNotEmpty:
                            {
                                if (FieldValueUtility.IsEmpty(value))
                                {
                                    // An empty incoming value only clears the field when the
                                    // global option for that field kind is AlwaysOverwrite. A
                                    // per-field exception alone never clears it.
                                    if ((options.SingleValueFieldOverwriteOption == FieldOverwriteOption.Overwrite && !isMultiValueException)
                                        || (options.MultiValueFieldOverwriteOption == FieldOverwriteOption.Overwrite && isMultiValueException))
                                    {
                                        currentFieldValues[fieldName] = null;
                                    }
                                }
                                else
                                {
                                    SetRAFieldValue(currentFieldValues, fieldName, value, fieldInfo.FieldType);
                                }
                            }
                            break;

                        case FieldOverwriteOption.KeepOldValue:
                            {
                                object fieldValue = currentFieldValues[fieldName];
                                // The value is only written when the current value is empty, the
                                // incoming value is not empty, and the user has read and write
                                // rights.
                                if (!FieldValueUtility.IsEmpty(fieldValue) ||
                                    FieldValueUtility.IsEmpty(value) ||
                                    !fieldInfo.GetEffectiveRights().HasFlag(FieldRights.Read | FieldRights.Write))
                                {
                                    break;
                                }
                                SetRAFieldValue(currentFieldValues, fieldName, value, fieldInfo.FieldType);
                            }
                            break;
                        // NeverOverwrite keeps the current values and appends the incoming ones
                        // after them. Incoming values are gathered here and added after the loop.
                        case FieldOverwriteOption.Append: //Priority is based on order of traversing
                            if (fieldInfo.GetEffectiveRights().HasFlag(fieldRights) && !FieldValueUtility.IsEmpty(newFieldValues[fieldName]))
                            {
                                priorityCollection.Add(fieldName, new KeyValuePair<object, FieldType>(value, fieldInfo.FieldType)); 
                            }

                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    if (fieldInfo.GetEffectiveRights().HasFlag(fieldRights))
                    {
                        SetRAFieldValue(currentFieldValues, fieldName, value, fieldInfo.FieldType);
                    }

                }



            }

            if (priorityCollection.Count > 0) //priority entries
            {
                // Fields that belong to expanded multi-value groups get the incoming values added
                // to their existing lists and are rewritten as a group. Anything left over is
                // appended directly.
                var expandedFields = MVFieldGroupHelper.BuildExpandedFieldNameMap(currentFieldValues);
                foreach (var expandedField in expandedFields)
                {
                    if (priorityCollection.ContainsKey(expandedField.Key))
                    {
                        expandedField.Value.AddRange(ObjectToArray(priorityCollection[expandedField.Key].Key));
                        var fieldType = priorityCollection[expandedField.Key].Value;
                        priorityCollection.Remove(expandedField.Key);
                        SetRAFieldValue(currentFieldValues, expandedField.Key, expandedField.Value, fieldType, oldTemplateInfo);
                    }
                }
                foreach (var rm in priorityCollection)
                {
                    var val = ObjectToArray(rm.Value.Key);
                    currentFieldValues.AppendValues(rm.Key, val);
                }

            }


            return;
        }


        /// <summary>
        /// Adds document pages (not the document itself) to the Obnevio document
        /// </summary>
        /// <param name="document">QF document</param>
        /// <param name="lfDocInfo">Document info</param>
        /// <param name="lfConn">LF connection</param>
        private void AddDocumentPages(IDocumentDataRetriever document, DocumentInfo lfDocInfo, BriviZo lfConn)
        {
            if (document.PageCount > 0)
            {
                for (int i = 1; i <= document.PageCount; i++)
                {
                    AddPage(lfDocInfo, document, i);
                }
            }
        }

        /// <summary>
        /// Merges the pages of a QF document with the pages of an LF document
        /// </summary>
        /// <param name="document">QF document</param>
        /// <param name="lfDocInfo">LF document to merge the QF document with</param>
        /// <param name="options">Create document options</param>
        /// <param name="lfConn">LF connection</param>
        private void MergeDocumentPages(IDocumentDataRetriever document, DocumentInfo lfDocInfo, CreateDocumentOptions options, BriviZo lfConn)
        {
            if ((document.PageCount > 0) && options.StorePages)
            {
                // When page storing is on but neither image nor text is stored, nothing is merged
                // at all, not even annotations.
                if (!options.StorePageImage && !options.StorePageText)// if both are not to be stored then return
                {
                    return;
                }

                int pageInsertLocation = 0;    // default start at beginning
                int? numLfDocPages = null;

                if ((options.PageMergeAction == PageMergeAction.Replace) ||
            (options.PageMergeAction == PageMergeAction.Append))
                {
                    numLfDocPages = lfDocInfo.PageCount; // grab total # of pages
                    if (options.PageMergeAction == PageMergeAction.Append)
                    {
                        // Appending starts after the old document's last page. With 7 pages, the
                        // first new page is inserted at position 8.
                        pageInsertLocation = (int)numLfDocPages;  // default start position is end of document
                    }
                }

                bool canUsePageRange = (String.IsNullOrEmpty(options.PageRange) == false);
                PageRange pageRange = new PageRange();
                if (canUsePageRange)
                {
                    pageRange.Range = options.PageRange;
                }

                int qfPageLocation = pageInsertLocation;
                PageMergeAction pageMergeAction = options.PageMergeAction;

                // loop thru the qf pages in order
                for (int pageCount = pageInsertLocation; pageCount < (pageInsertLocation + document.PageCount); ++pageCount)
                {
                    // This is the 1-based page number inside the incoming document, and it is what
                    // the range and the document accessors expect. For example, with an append at
                    // 7 old pages, loop value 7 maps to incoming page 1.
                    int relativePageCount = (pageCount - pageInsertLocation) + 1;

                    // if pagerange is conditionalized, then only store pages that are within range
                    if (canUsePageRange && !pageRange.IsInRange(relativePageCount))
                    {
                        continue;
                    }

                    // if has image and is to store image and has text and is to store text
                    // or between image and text any one of them exists and is supposed to be stored
                    var hasImage = document.HasImage(relativePageCount);
                    var hasText = document.HasText(relativePageCount);
                    // A page is skipped when none of its content would be stored. For example, a
                    // text-only page is skipped when only images are stored.
                    if ((!hasImage && !options.StorePageText) ||  // no image, not storing text
                        (!hasText && !options.StorePageImage) ||  // no text, not storing image
                        (!hasImage && !hasText))                  // neither image nor text
                    {
                        continue;
                    }


                    // would inserting a page past bounds be ok?
                    if ((pageMergeAction == PageMergeAction.Replace) && (numLfDocPages != null))
                    {
                        // Pages are overwritten in place up to the old document's last page; past
                        // it the remaining incoming pages are appended. For example, with 3 old
                        // pages and 5 incoming pages, pages 4 and 5 are appended.
                        if ((qfPageLocation + 1) > numLfDocPages)
                        {
                            pageMergeAction = PageMergeAction.Append;
                        }
                    }
                    try
                    { // unless overwriting existing pages, switch to document append
                        if ((pageMergeAction != PageMergeAction.Replace) || ((numLfDocPages != null) && ((qfPageLocation + 1) > numLfDocPages)))
                        {
                            // Once any page switches to append, every later page in this loop is
                            // inserted. The options, and so later documents, keep their action.
                            pageMergeAction = PageMergeAction.Append;
                        }

                        PageInfo newPageInfo;

                        if (pageMergeAction == PageMergeAction.Replace)
                        {
                            newPageInfo = lfDocInfo.GetPageInfo(qfPageLocation + 1);
                            // Overwriting clears the old image, text, word locations and
                            // annotations first, so nothing from the old page mixes with the new
                            // content.
                            newPageInfo.ClearPagePart(PagePart.Image);
                            newPageInfo.ClearPagePart(PagePart.Text);
                            newPageInfo.ClearPagePart(PagePart.Locations);
                            foreach (var anno in newPageInfo.GetAnnotations())
                            {
                                newPageInfo.DeleteAnnotation(anno.ItemId);
                            }
                            newPageInfo.Save();
                        }
                        else
                        {
                            newPageInfo = lfDocInfo.InsertPage(qfPageLocation + 1);
                            newPageInfo.Save();
                        }

                        // Store the page image.
                        if (options.StorePageImage && document.HasImage(relativePageCount))
                        {
                            using (Stream fs = document.GetImageStream(relativePageCount))
                            {
                                WritePagePart(newPageInfo, PagePart.Image, fs);
                            }
                        }
                        // Store the page text.
                        if (options.StorePageText && document.HasText(relativePageCount))
                        {
                            using (Stream fs = document.GetTextStream(relativePageCount))
                            {
                                WritePagePart(newPageInfo, PagePart.Text, fs);
                            }
                            try
                            {
                                using (Stream fs = document.GetLocationsStream(relativePageCount))
                                {
                                    WritePagePart(newPageInfo, PagePart.Locations, fs);
                                }
                            }
                            catch (ArgumentException)
                            {
                                //stream does not exist, do not persist.
                            }
                        }

                        // Store the annotations.
                        var hasAnnotations = false;
                        if (options.StorePageAnnotations && document.HasAnnotations(relativePageCount, out hasAnnotations))
                        {
                            if (!hasAnnotations)
                            {
                                AnnotationStorer.StoreAnnotations(newPageInfo, document.GetAnnotations(relativePageCount));
                            }
                            else
                            {
                                AnnotationStorer.StoreAnnotationsFromText(newPageInfo, document.GetAnnotationsXml(relativePageCount));
                            }
                        }
                        // This only advances for pages that were actually written. Pages skipped
                        // by the range or content checks do not use up a target position, so the
                        // stored pages end up packed together.
                        ++qfPageLocation;
                    }
                    catch (Exception ex)
                    {
                        // A failure on one page goes to the shared handler. If that does not
                        // rethrow, the loop continues and the page position does not advance.
                        ex.HandleStorageException();
                    }
                }
            }
        }

        /// <summary>
        /// Add QF document electronic file to LF document
        /// </summary>
        /// <param name="document">QF document</param>
        /// <param name="lfDocInfo">LF document to add file to</param>
        /// <param name="lfConn">LF connection</param>
        private void AddDocumentElectronicFile(IDocumentDataRetriever document, DocumentInfo lfDocInfo, BriviZo lfConn)
        {
            using (Stream fileStream = document.GetElectronicFile())
            {
                lfDocInfo.Extension = document.Extension;
                string mimeType = MimeTypeHelper.GetMimeType(document.Extension);
                // The declared length is the bytes left from the stream's current position, not
                // the full stream length.
                using (Stream writeStream = lfDocInfo.WriteEdoc(mimeType, fileStream.Length - fileStream.Position))
                {
                    byte[] buffer = new byte[BUFFERSIZE];
                    int read = 0;
                    int total = 0;
                    do
                    {
                        read = fileStream.Read(buffer, 0, buffer.Length);
                        if (read > 0)
                        {
                            total += read;
                            writeStream.Write(buffer, 0, read);
                        }
                    } while (read > 0);

                }
            }

            lfDocInfo.Save();
        }

        /// <summary>
        /// Inserts a new page into the LF document using the QF page
        /// </summary>
        /// <param name="lfDocInfo">LF document</param>
        /// <param name="document">QF document</param>
        /// <param name="pageNumber">QF page number</param>
        private void AddPage(DocumentInfo lfDocInfo, IDocumentDataRetriever document, int pageNumber)
        {
            // Each page is appended after the current last page, so pages keep their incoming
            // order.
            PageInfo newPage = lfDocInfo.InsertPage(lfDocInfo.PageCount + 1);
            newPage.Save();
            if (document.HasImage(pageNumber))
            {
                using (Stream fs = document.GetImageStream(pageNumber))
                {
                    WritePagePart(newPage, PagePart.Image, fs);
                }
            }
            if (document.HasText(pageNumber))
            {
                using (Stream fs = document.GetTextStream(pageNumber))
                {
                    WritePagePart(newPage, PagePart.Text, fs);
                }
                try
                {
                    using (Stream fs = document.GetLocationsStream(pageNumber))
                    {
                        WritePagePart(newPage, PagePart.Locations, fs);
                    }
                }
                catch (ArgumentException)
                {
                    //stream does not exist, do not persist.
                }
            }

            var hasAnnotations = false;
            // The out flag picks the form: true means the annotations come as XML text, false
            // means they come as objects.
            if (document.HasAnnotations(pageNumber, out hasAnnotations))
            {
                if (!hasAnnotations)
                {
                    AnnotationStorer.StoreAnnotations(newPage, document.GetAnnotations(pageNumber));
                }
                else
                {
                    AnnotationStorer.StoreAnnotationsFromText(newPage, document.GetAnnotationsXml(pageNumber));
                }
            }
        }

        /// <summary>
        /// Adds document tags to a document
        /// </summary>
        /// <param name="document">QF document</param>
        /// <param name="lfDocInfo">LF document to add tags to</param>
        private void AddDocumentTags(IDocumentDataRetriever document, DocumentInfo lfDocInfo, Session lfConn)
        {
            if (document.Tags.Count() > 0)
            {
                foreach (KeyValuePair<string, string> tag in document.Tags)
                {

                    TagInfo tagInfo = Tag.GetInfo(tag.Key, lfConn);
                    // A null tag value is stored as an empty string.
                    lfDocInfo.AssignTag(tagInfo, tag.Value != null ? tag.Value : String.Empty);

                }
            }
        }

        /// <summary>
        /// Add document GeoData
        /// </summary>
        /// <param name="document">QF document</param>
        /// <param name="lfDocInfo">LF document</param>
        /// <param name="lfConn">LF connection</param>
        private void AddGeoData(IDocumentDataRetriever document, DocumentInfo lfDocInfo, BriviZo lfConn)
        {
            // Geodata is only set when there are bytes, so null or empty geodata leaves the
            // document's geography unchanged.
            if (document.GeoData != null && document.GeoData.Length > 0)
            {
                EntryGeography entryGeography = new EntryGeography();
                entryGeography.GeoObject = document.GeoData;
                entryGeography.Text = document.GeoText;
                lfDocInfo.SetGeographyData(entryGeography);
            }
        }

        /// <summary>
        /// Adds document field values to document
        /// </summary>
        /// <param name="document">QF document</param>
        /// <param name="lfDocInfo">LF document</param>
        /// <param name="lfConn">LF connection</param>
        private void AddDocumentFields(IDocumentDataRetriever document, DocumentInfo lfDocInfo, Session lfConn)
        {
            // A blank or whitespace-only template name leaves the template unset.
            if (!IsEmptyTemplate(document.Template))
            {
                lfDocInfo.SetTemplate(document.Template);
            }
            if (document.FieldValues.Count() > 0)
            {
                FieldValueCollection fvc = lfDocInfo.GetFieldValues();
                foreach (KeyValuePair<string, object> fieldValue in document.FieldValues)
                {
                    // Entries with empty names are skipped rather than looked up.
                    if (!string.IsNullOrEmpty(fieldValue.Key))
                    {
                        var fieldInfo = Field.GetInfo(fieldValue.Key, lfConn);
                        // A required field with an empty value aborts the store. Because the
                        // document was already created, the catch in CreateLFDocument deletes it.
                        if (fieldInfo.IsRequired && FieldValueUtility.IsEmpty(fieldValue.Value))
                        {
                            throw new Exception(string.Format(Resources.RequiredFieldError, fieldValue.Key));
                        }

                        TemplateInfo newTemplate = null;
                        if (!string.IsNullOrEmpty(lfDocInfo.TemplateName))
                        {
                            newTemplate = Template.GetInfo(lfDocInfo.TemplateName, true, lfConn);
                        }

                        SetRAFieldValue(fvc, fieldValue.Key, fieldValue.Value, fieldInfo.FieldType, newTemplate);
                    }
                }
                lfDocInfo.SetFieldValues(fvc);
            }
        }

        /// <summary>
        /// Set a value as a field in a FieldValueCollection
        /// </summary>
        /// <param name="fieldData">Field collection</param>
        /// <param name="fieldName">Name of field</param>
        /// <param name="fieldValue">Value to send to the field</param>
        /// <param name="fieldType">Field Type</param>
        /// <param name="template">Template to test if the field exists in</param>
        private void SetRAFieldValue(FieldValueCollection fieldData, string fieldName, object fieldValue, FieldType fieldType, TemplateInfo template = null)
        {
            // Null is passed through unconverted, so it clears the field instead of being parsed.
            var val = fieldValue == null ? fieldValue : TryParseValues(fieldValue, fieldType);
            object[] valObj = ObjectToArray(val);
            // Fields inside a multi-value group are written through the group helper. Only when it
            // does not handle the name is the value set or added directly.
            bool isExpandedMV = MVFieldGroupHelper.SetExpandedFieldValues(fieldName, valObj, fieldData, template);
            if (!isExpandedMV)
            {
                if (fieldData.ContainsField(fieldName))
                {
                    fieldData[fieldName] = val;
                }
                else
                {
                    fieldData.Add(fieldName, val);
                }
            }
        }

        /// <summary>
        /// Add data to a field, preserving old data
        /// </summary>
        /// <param name="fieldData">Field values</param>
        /// <param name="fieldName">Name of field</param>
        /// <param name="fieldValue">Value to append</param>
        /// <param name="fieldType">Type of field</param>
        private void AppendRAFieldValue(FieldValueCollection fieldData, string fieldName, object fieldValue, FieldType fieldType)
        {
            // An existing scalar value is turned into an array with the new values after it.
            if (fieldData.ContainsField(fieldName))
            {
                List<object> collVal = new List<object>();
                if (FieldValueUtility.IsCollectionValue(fieldData[fieldName]))
                {
                    collVal.AddRange((object[])fieldData[fieldName]);
                }
                else
                {
                    collVal.Add(fieldData[fieldName]);
                }
                collVal.AddRange(TryParseValues(fieldValue, fieldType));
                fieldData[fieldName] = collVal.ToArray();
            }
            else
            {
                fieldData.Add(fieldName, TryParseValues(fieldValue, fieldType));
            }
        }

        /// <summary>
        /// Convert object value into valid RA type
        /// </summary>
        /// <param name="value">Value to convert</param>
        /// <param name="type">Target type</param>
        /// <returns>Converted values</returns>
        private object[] TryParseValues(object value, FieldType type)
        {
            List<object> convertedValues = new List<object>();
            if (FieldValueUtility.IsCollectionValue(value))
            {
                convertedValues.AddRange(((System.Collections.IEnumerable)value).Cast<object>().Select(v => ConvertToRAType(v, type)));
            }
            else
            {
                convertedValues.Add(ConvertToRAType(value, type));
            }

            // Special condition, if all fields are datetime then convert strings to datetime object
            if (type == FieldType.Date || type == FieldType.DateTime || type == FieldType.Time)
            {
                List<object> dateTimeVals = new List<object>();
                int dateTimeCounter = 0;
                foreach (object val in convertedValues)
                {
                    DateTime d = DateTime.Now;
                    if (val is DateTime || ((val is String) && DateTime.TryParse((string)val, out d)))
                    {
                        if (val is DateTime)
                        {
                            d = (DateTime)val;
                            // UTC values are shifted to local time before storing. Other kinds are
                            // kept as they are.
                            if (d.Kind == DateTimeKind.Utc)
                            {
                                d = d.ToLocalTime();
                            }
                        }
                        // Time fields keep only hours, minutes and seconds, so the date part and
                        // any fraction of a second are dropped.
                        if (type == FieldType.Time)
                        {
                            TimeOfDay t = new TimeOfDay(d.Hour, d.Minute, d.Second);
                            dateTimeVals.Add(t);
                        }
                        else
                        {
                            dateTimeVals.Add(d);
                        }
                        ++dateTimeCounter;
                    }
                }
                if (dateTimeCounter < convertedValues.Count)
                {
                    return convertedValues.ToArray();
                }
                else
                {
                    return dateTimeVals.ToArray();
                }
            }

            return convertedValues.ToArray();
        }

        private object[] ObjectToArray(object value)
        {
            object[] valObj = null;
            // Arrays are passed through as they are, and anything else, including null, is wrapped
            // into a one-element array.
            if (value is object[])
            {
                valObj = (object[])value;
            }
            else
            {
                valObj = new object[] { value };
            }
            return valObj;
        }

        /// <summary>
        /// Converts an object into a RA dynamic values type
        /// </summary>
        /// <param name="val">Value to convert</param>
        /// <param name="fieldType">Type of field</param>
        /// <returns>Converted value</returns>
        private object ConvertToRAType(object val, FieldType fieldType)
        {
            if (fieldType == FieldType.Date || fieldType == FieldType.DateTime || fieldType == FieldType.Time)
            {
                DateTime d = DateTime.Now;
                if (val is DateTime || ((val is String) && DateTime.TryParse((string)val, out d)))
                {
                    if (val is DateTime)
                    {
                        d = (DateTime)val;
                        if (d.Kind == DateTimeKind.Utc)
                        {
                            d = d.ToLocalTime();
                        }
                    }
                    if (fieldType == FieldType.Time)
                    {
                        TimeOfDay t = new TimeOfDay(d.Hour, d.Minute, d.Second);

                        return t;
                    }
                    else
                    {
                        return d;
                    }
                }
            }
            else if (fieldType == FieldType.Number)
            {
                decimal dec;
                // Number strings that do not parse as decimal are passed on as the original
                // string.
                if (val is String && Decimal.TryParse((string)val, out dec))
                {
                    return dec;
                }
            }
            return val;
        }

        /// <summary>
        /// Writes data to a field in a page in a obnevio repository
        /// </summary>
        /// <param name="pageInfo">Page info object for the document we're writing data to</param>
        /// <param name="pagePart">Page part to write to e.g. image, text </param>
        /// <param name="stream">Write stream</param>
        private void WritePagePart(PageInfo pageInfo, PagePart pagePart, Stream stream)
        {
            // Image and locations parts are copied as raw bytes with a declared length. Text goes
            // through a text writer after decoding by the StreamReader.
            if (pagePart != PagePart.Text)
            {
                using (Stream ms = pageInfo.WritePagePart(pagePart, (int)stream.Length))
                {
                    byte[] buffer = new byte[BUFFERSIZE];
                    int read = 0;
                    do
                    {
                        read = stream.Read(buffer, 0, BUFFERSIZE);
                        if (read > 0)
                        {
                            ms.Write(buffer, 0, read);
                        }
                    } while (read > 0);
                    ms.Flush();
                }
            }
            else
            {
                using (var textWriter = pageInfo.WriteTextPagePart())
                {
                    char[] buffer = new char[BUFFERSIZE];
                    int read = 0;
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        do
                        {
                            read = reader.Read(buffer, 0, BUFFERSIZE);
                            if (read > 0)
                            {
                                textWriter.Write(buffer, 0, read);
                            }
                        } while (read > 0);
                        textWriter.Flush();
                    }
                }
            }
        }

        /// <summary>
        /// Creates a document link if the a valid label is given
        /// </summary>
        /// <param name="sourceDoc">document to create the link from</param>
        /// <param name="targetDoc">document to create the link to</param>
        /// <param name="label">link label</param>
        /// <param name="lfConn">lf connection information</param>
        private static void CreateDocumentLink(DocumentInfo sourceDoc, DocumentInfo targetDoc, string label, Session lfConn)
        {
            var allEntryLinkType = EntryLinkType.EnumAll(lfConn);
            while (allEntryLinkType.Read())
            {
                var linkType = allEntryLinkType.Item;
                // Every link type whose source label matches, ignoring case, creates its own link.
                // No match means no link.
                if (linkType.SourceLabel.Equals(label, StringComparison.OrdinalIgnoreCase))
                {
                    sourceDoc.CreateLinkTo(targetDoc, linkType.Id, string.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or create a Obnevio folder
        /// </summary>
        /// <param name="path">Path of folder to create</param>
        /// <param name="lfConn">LF connection object</param>
        /// <param name="validate">Validatge that the folder exists</param>
        /// <returns>LF Folder object</returns>
        private FolderInfo GetOrCreateLFFolder(string path, Session lfConn, bool validate = false)
        {
            FolderInfo folderInfo;
            // The cache key is the upper-cased path, so paths that differ only in case share one
            // entry. The concurrent dictionary lets several Store calls running on pool threads
            // use it at the same time.
            if (!this.cachedFolders.TryGetValue(path.ToUpper(), out folderInfo))
            {
                try
                {
                    folderInfo = Folder.GetFolderInfo(path.Trim(), lfConn);
                }
                catch (ObjectNotFoundException)
                {
                    // With validation on, a missing folder is an error. Without it, the whole path
                    // is created.
                    if (validate)
                    {
                        throw new Exception(string.Format(Resources.FolderValidationError, path, 0));
                    }
                    folderInfo = null;
                }
                if (folderInfo == null)
                {
                    folderInfo = Folder.GetFolderInfo(LFUtil.CreateFolders(path, string.Empty, EntryNameOption.Default, lfConn),
                        lfConn);
                }
                // Only a resolved folder is cached, so a failed lookup is retried next time.
                if (folderInfo != null)
                {
                    this.cachedFolders.TryAdd(path.ToUpper(), folderInfo);
                }
            }
            return folderInfo;
        }

        /// <summary>
        /// Gets or creates a Obnevio document
        /// </summary>
        /// <param name="lfFolderInfo">Folder to create document in</param>
        /// <param name="documentName">Name of document</param>
        /// <param name="volume">Volume for document to be stored in</param>
        /// <param name="oldDocInfo">Old document</param>
        /// <param name="lfConn">LF Connection</param>
        /// <returns>The document</returns>
        private DocumentInfo GetOrCreateLFDocument(FolderInfo lfFolderInfo, string documentName, string volume, DocumentInfo oldDocInfo,
            Session lfConn)
        {
            DocumentInfo docInfo = null;

            EntryNameOption entryCreateOption = EntryNameOption.Default;
            // Replacing an existing document returns it without creating anything, so no link is
            // made in that case.
            if (options.ReplaceExisting && oldDocInfo != null)
            {
                return oldDocInfo;
            }

            // ReplaceExisting overwrites an entry with the same name, and AutoRename makes the
            // name unique instead. ReplaceExisting wins when both are set.
            if (options.ReplaceExisting)
            {
                entryCreateOption |= EntryNameOption.OverwriteExisting;
            }
            else if (options.AutoRename)
            {
                entryCreateOption |= EntryNameOption.MakeNameUnique;
            }

            try
            {
                docInfo = new DocumentInfo(lfConn);
                docInfo.Create(lfFolderInfo, documentName, volume, entryCreateOption);
            }
            catch (DuplicateObjectException)
            {
                // Under ReplaceExisting, a name collision reopens the existing entry. Otherwise
                // the duplicate error propagates.
                if (options.ReplaceExisting)
                {
                    docInfo = Document.GetDocumentInfo(lfFolderInfo, documentName, lfConn);
                }
                else
                {
                    throw;
                }
            }

            // A link is only made when a new document was created next to an existing one with the
            // same name. The old document is the link source.
            if (docInfo != null && !options.ReplaceExisting && oldDocInfo != null)
            {
                CreateDocumentLink(oldDocInfo, docInfo, options.DocumentLinkSource, lfConn);
            }

            return docInfo;

        }

        private bool IsEmptyTemplate(string template)
        {
            // Whitespace-only names count as no template.
            return String.IsNullOrWhiteSpace(template);
        }
    }
}
