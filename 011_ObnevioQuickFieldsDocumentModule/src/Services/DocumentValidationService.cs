/*
 * Keeps each document's list of validation errors in step with its name, path and field values.
 * Validate starts from a copy of the document's errors and replaces the name, path and per-field
 * entries, matching them by their Source value or prefix. It writes the copy back and publishes
 * DocumentUpdatedEvent only when the set of errors actually changed. The service also listens to
 * that same event and revalidates name and path when fields, page navigation or the name change.
 * Updates flagged DocumentValidation are ignored, so its own publication does not trigger it
 * again. Whether documents without a class get name and path checks depends on a flag refreshed
 * from the processing configuration event.
 */
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Connection.Utilities;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.ViewModels;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.QuickFields.DocumentModule.Services
{
    public class DocumentValidationService : IDocumentValidationService
    {
        private readonly DocumentUpdatedEvent updatedEvent;

        private readonly IEventAggregator eventAggregator;

        private readonly IConfigurationService configurationService;

        private readonly IFieldValidationService fieldValidationService;

        private readonly IApplicationManagementService appService;

        /// <summary>
        /// False until a ProcessingConfigurationsUpdatedEvent is handled. While false, a document
        /// with an empty DocumentClass gets no name or path errors, and any such errors it already
        /// had are dropped.
        /// </summary>
        private bool allowEditingUnidentifiedDocuments;

        public DocumentValidationService(IEventAggregator eventAggregator, IConfigurationService configurationService, IFieldValidationService fieldValidationService, IApplicationManagementService appService)
        {
            this.eventAggregator = eventAggregator;
            this.configurationService = configurationService;
            this.fieldValidationService = fieldValidationService;
            this.appService = appService;
            // The Prism aggregator returns one event instance per type, so updatedEvent below is
            // the same event this handler listens to, and Validate's own publications reach
            // ValidateOnUpdate.
            this.eventAggregator.GetEvent<DocumentUpdatedEvent>().Subscribe((d) => ValidateOnUpdate(d));
            this.eventAggregator.GetEvent<ProcessingConfigurationsUpdatedEvent>().Subscribe(HandleProcessingConfigurationsUpdatedEvent);

            this.updatedEvent = this.eventAggregator.GetEvent<DocumentUpdatedEvent>();
        }

        /// <summary>
        /// Copying the current errors keeps entries from other sources. Name and path errors are
        /// always recomputed, but field errors only for the definitions passed in. With null or
        /// empty fieldDefinitions, existing field errors stay unchanged, which is how
        /// ValidateOnUpdate calls this method.
        /// </summary>
        public void Validate(Document document, IEnumerable<FieldDefinition> fieldDefinitions, List<string> templateRequiredFields)
        {
            List<DocumentError> validationErrors = new List<DocumentError>(document.ValidationErrors);

            PerformValidatationOfDocumentName(validationErrors, document);
            PerformValidationOfDocumentPath(validationErrors, document);

            if (fieldDefinitions != null && fieldDefinitions.Any())
            {
                // Clears stale errors for every field passed, including indexed ones such as
                // Document.Field.Tags[2], before new ones are added. Because the match is by
                // prefix, a definition named Amount also clears errors whose source starts with
                // Document.Field.AmountDue.
                validationErrors.RemoveAll(x => x.Source != null && fieldDefinitions.Any(d => x.Source.StartsWith($"Document.Field.{d.Name}")));

                foreach (FieldDefinition definition in fieldDefinitions)
                {
                    List<DocumentError> fieldValidationErrors = new List<DocumentError>();

                    // List.Contains is case-sensitive and only the definition name is lowercased,
                    // so templateRequiredFields must hold lowercase names to match.
                    bool isRequiredByTemplate = (templateRequiredFields != null && templateRequiredFields.Contains(definition.Name.ToLowerInvariant()));
                    PerformValidationOfFieldValue(fieldValidationErrors, definition, document.GetFieldValue(definition.Name), isRequiredByTemplate);

                    foreach (DocumentError innerErr in fieldValidationErrors)
                    {
                        string errorMessage;

                        if (definition.IsMultiValued)
                        {
                            // A multi-valued error source may end in the 1-based position that
                            // PerformValidationOfFieldValue adds, e.g. Document.Field.Tags[2].
                            // When the extracted text parses, 2 goes into the message; otherwise
                            // the field-level format is used.
                            if (int.TryParse(RegExUtility.Extract(innerErr.Source, @"\[(\d+)\]", false), out int idx))
                            {
                                errorMessage = string.Format(Resources.DocumentError_FieldValueFormat, definition.Name, idx, innerErr.ErrorContent);
                            }
                            else
                            {
                                errorMessage = string.Format(Resources.DocumentError_FieldFormat, definition.Name, innerErr.ErrorContent);
                            }
                        }
                        else
                        {
                            errorMessage = string.Format(Resources.DocumentError_FieldFormat, definition.Name, innerErr.ErrorContent);
                        }

                        // IsError is set to the inverse of IsWarning, so each field entry is
                        // either an error or a warning. Source and ErrorCode are kept so later
                        // runs can remove these entries by prefix and compare them.
                        validationErrors.Add(new DocumentError(errorMessage, !innerErr.IsWarning, innerErr.IsWarning, innerErr.Source, innerErr.ErrorCode));
                    }
                }
            }

            // Comparison goes through IsErrorEquivalent, so an unchanged result neither replaces
            // the collection nor raises an event. The DocumentValidation flag on the published
            // update makes ValidateOnUpdate skip it.
            if (!validationErrors.HasSameContents(document.ValidationErrors, false, IsErrorEquivalent))
            {
                document.ValidationErrors.ReplaceItems(validationErrors);
                updatedEvent.Publish(new DocumentUpdatedEventArgs(document, DocumentChanges.DocumentValidation, this, true));
            }
        }

        /// <summary>
        /// Returns null rather than an empty sequence when the name is valid. Code 900 means blank,
        /// 903 a backslash outside tokens and 904 too long. Token parse problems are added by
        /// ValidateTokens.
        /// </summary>
        public IEnumerable<IValidationError> ValidateDocumentName(string documentName)
        {
            var validationErrors = new List<DocumentError>();

            if (string.IsNullOrWhiteSpace(documentName))
            {
                validationErrors.Add(new DocumentError(Resources.NameValidation_Blank, false, "NameValidation", 900));
            }
            else
            {
                var tokenResults = ValidateTokens(documentName, "NameValidation", out bool hasTokens, out string textWithoutTokens);

                validationErrors.AddRange(tokenResults);

                if (textWithoutTokens.Contains(@"\"))
                {
                    validationErrors.Add(new DocumentError(Resources.NameValidation_ContainsBackslash, false, "NameValidation", 903));
                }

                // Only applied when the name holds no tokens. In that case textWithoutTokens
                // equals the whole name, so a 300-character name reports 45 characters over.
                if (!hasTokens && documentName.Length > 255)
                {
                    validationErrors.Add(new DocumentError(string.Format(Resources.NameValidation_TooLong, textWithoutTokens.Length - 255), false, "NameValidation", 904));
                }
            }

            return validationErrors.Count() > 0 ? validationErrors : null;
        }

        /// <summary>
        /// Splits the path with UIUtil.GetPathParts and checks each trimmed part, so a
        /// whitespace-only part is reported as blank (901). Returns null when nothing is wrong.
        /// </summary>
        public IEnumerable<IValidationError> ValidateDocumentPath(string documentPath)
        {
            var errors = new List<IValidationError>();

            if (string.IsNullOrWhiteSpace(documentPath))
            {
                errors.Add(new DocumentError(Resources.PathValidation_Blank, false, "PathValidation", 900));
            }
            else
            {
                var pathParts = Utilities.UIUtil.GetPathParts(documentPath);

                foreach (string pathPart in pathParts)
                {
                    var pathPartErrors = ValidateDocumentPathPart(pathPart.Trim());
                    if (pathPartErrors != null)
                    {
                        errors.AddRange(pathPartErrors);
                    }
                }
            }

            return errors.Count > 0 ? errors : null;
        }

        /// <summary>
        /// An empty segment yields only code 901 and stops. Otherwise the segment collects token
        /// errors, 902 for a backslash outside tokens and 903 for a segment such as "." or "..". A
        /// segment made only of tokens leaves textWithoutTokens empty and skips the period check.
        /// </summary>
        public IEnumerable<IValidationError> ValidateDocumentPathPart(string documentPathPart)
        {

            var validationErrors = new List<IValidationError>();

            if (string.IsNullOrEmpty(documentPathPart))
            {
                return new DocumentError[] { new DocumentError(Resources.PathValidation_PartBlank, false, "PathValidation", 901) };
            }

            var tokenResults = ValidateTokens(documentPathPart, "PathValidation", out bool hasTokens, out string textWithoutTokens);

            validationErrors.AddRange(tokenResults);

            if (textWithoutTokens.Contains(@"\"))
            {
                validationErrors.Add(new DocumentError(Resources.PathValidation_PartContainsBackslash, false, "PathValidation", 902));
            }

            if (textWithoutTokens.Length > 0)
            {
                if (textWithoutTokens.All(c => c == '.'))
                {
                    validationErrors.Add(new DocumentError(Resources.PathValidation_PartContainsOnlyPeriods, false, "PathValidation", 903));
                }
            }

            return validationErrors.Count > 0 ? validationErrors : null;
        }

        /// <summary>
        /// Unlike the name and path methods, this returns an empty list, not null, when the value
        /// is valid.
        /// </summary>
        public IEnumerable<IValidationError> ValidateField(FieldDefinition definition, object fieldValues, bool isRequiredByTemplate = false, bool isDynamicField = false, IEnumerable<string> dynamicListValues = null)
        {
            List<DocumentError> validationErrors = new List<DocumentError>();

            PerformValidationOfFieldValue(validationErrors, definition, fieldValues, isRequiredByTemplate, isDynamicField, dynamicListValues);

            return validationErrors;
        }

        /// <summary>
        /// Earlier name errors are dropped first. A name that became valid, or a document with no
        /// class while unidentified editing is off, then leaves no stale entry.
        /// </summary>
        private void PerformValidatationOfDocumentName(List<DocumentError> validationErrors, Document document)
        {
            validationErrors.RemoveAll(x => x.Source == "NameValidation");

            if (allowEditingUnidentifiedDocuments || !string.IsNullOrEmpty(document.DocumentClass))
            {
                var docNameValidationErrors = ValidateDocumentName(document.Name);
                if (docNameValidationErrors != null)
                {
                    // The cast relies on ValidateDocumentName building DocumentError instances.
                    validationErrors.AddRange(docNameValidationErrors.Cast<DocumentError>());
                }
            }
        }

        /// <summary>
        /// Same pattern as the name check, applied to the PathValidation source.
        /// </summary>
        private void PerformValidationOfDocumentPath(List<DocumentError> validationErrors, Document document)
        {
            validationErrors.RemoveAll(x => x.Source == "PathValidation");

            if (allowEditingUnidentifiedDocuments || !string.IsNullOrEmpty(document.DocumentClass))
            {
                var docPathValidationErrors = ValidateDocumentPath(document.Path);
                if (docPathValidationErrors != null)
                {
                    validationErrors.AddRange(docPathValidationErrors.Cast<DocumentError>());
                }
            }
        }

        /// <summary>
        /// Required checks add code 950 under the source Document.Field.{Name} and do not apply to
        /// Boolean fields. The checks from fieldValidationService run whether or not the field is
        /// required.
        /// </summary>
        private void PerformValidationOfFieldValue(List<DocumentError> validationErrors, FieldDefinition definition, object fieldValues, bool isRequiredByTemplate = false, bool isDynamicField = false, IEnumerable<string> dynamicListValues = null)
        {
            string errorSource = $"Document.Field.{definition.Name}";
            validationErrors.RemoveAll(x => x.Source.StartsWith(errorSource));

            if ((definition.IsRequired || isRequiredByTemplate) && definition.Type != FieldType.Boolean)
            {
                if (!definition.IsMultiValued)
                {
                    bool fieldValueIsEmpty = FieldValueUtility.IsEmpty(fieldValues);
                    if (fieldValueIsEmpty)
                    {
                        string errorMessage = Resources.FieldValidation_BlankRequiredField;
                        validationErrors.Add(new DocumentError(errorMessage, true, false, errorSource, 950));
                    }
                }
                else
                {
                    // A single value that is not a collection is wrapped as one item. Being the
                    // last item, it is never checked for blankness.
                    ICollection values = fieldValues is ICollection ? fieldValues as ICollection : new object[] { fieldValues };
                    int count = 0;
                    int total = values.Count;

                    foreach (var value in values)
                    {
                        count++;

                        //Don't validate if the current value is the preexisting blank value that we display for multi-value fields
                        // ie. the last value in the field value list can be an empty string
                        if (count < total && FieldValueUtility.IsEmpty(value))
                        {

                            // count is 1-based. For values "a", "", "" only the second value gets
                            // an error, with source Document.Field.Name[2]; the third is the
                            // trailing blank.
                            string formattedErrorSource = $"Document.Field.{definition.Name}[{count}]";
                            string errorMessage = Resources.FieldValidation_BlankRequiredField;

                            validationErrors.Add(new DocumentError(errorMessage, true, false, formattedErrorSource, 950));

                        }
                    }
                }

            }

            var result = fieldValidationService.ValidateFieldValue(definition, isDynamicField, dynamicListValues, fieldValues);
            // The cast relies on the field validation service returning DocumentError instances.
            validationErrors.AddRange(result.ValidationErrors.Cast<DocumentError>());
        }

        /// <summary>
        /// Updates that already carry DocumentValidation, including those Validate publishes, are
        /// ignored so validation does not loop. Passing null definitions refreshes only the name
        /// and path errors.
        /// </summary>
        private void ValidateOnUpdate(DocumentUpdatedEventArgs args)
        {
            var validationDidNotChange = !args.Changes.HasFlag(DocumentChanges.DocumentValidation);
            if (validationDidNotChange)
            {
                if (args.Changes.HasFlag(DocumentChanges.DocumentFields) || args.Changes.HasFlag(DocumentChanges.DocumentPageNavigation) || args.Changes.HasFlag(DocumentChanges.DocumentName))
                {
                    Validate(args.Document, null, null);
                }
            }
        }

        /// <summary>
        /// Walks the text one character at a time. Where a parser match starts, its errors and
        /// warnings are collected and index jumps to EndIndex; the loop increment then resumes at
        /// EndIndex + 1, so EndIndex is treated as the token's last character. Characters outside
        /// every match form textWithoutTokens. For a 14-character text with a token spanning 4 to
        /// 10, characters 0–3 and 11–13 remain.
        /// </summary>
        private IEnumerable<DocumentError> ValidateTokens(string text, string source, out bool hasTokens, out string textWithoutTokens)
        {
            List<DocumentError> validationErrors = new List<DocumentError>();

            var tokenParserMatches = TokenParser.RetrieveTokens(text, true);

            // Counted before the loop below removes consumed matches.
            hasTokens = tokenParserMatches.Count > 0;
            System.Text.StringBuilder accumulator = new System.Text.StringBuilder();

            for (int index = 0; index < text.Length; index++)
            {
                bool advance = false;

                for (int j = 0; j < tokenParserMatches.Count; j++)
                {
                    var parserMatch = tokenParserMatches[j];
                    if (parserMatch.StartIndex == index)
                    {
                        if (parserMatch.HasError || parserMatch.HasWarning)
                        {
                            var parserExceptions = TokenParserMatch.CreateParseErrors(parserMatch);

                            foreach (var exception in parserExceptions)
                            {
                                // This removes the trailing " [..]" suffix from the parser
                                // message, when it has one.
                                int suffixIndex = exception.Message.LastIndexOf(" [");
                                string message = suffixIndex >= 0 ? exception.Message.Substring(0, suffixIndex) : exception.Message;

                                //Update documentError source to follow the validationErrors conventions
                                if (source == "NameValidation")
                                {
                                    message = string.Format(Resources.DocumentNameErrorPrefix, message);
                                }
                                else if (source == "PathValidation")
                                {
                                    message = string.Format(Resources.DocumentPathErrorPrefix, message);
                                }
                                // Relies on CreateParseErrors storing IsWarning and ErrorCode in
                                // each exception's Data. The source stays NameValidation or
                                // PathValidation so the next name or path check can remove these
                                // entries.
                                validationErrors.Add(new DocumentError(message, (bool)exception.Data["IsWarning"], source, (int)exception.Data["ErrorCode"]));
                            }
                        }

                        // Advance past the token node found
                        index = parserMatch.EndIndex;
                        // Removing the consumed match shortens the inner scan for later
                        // characters.
                        tokenParserMatches.RemoveAt(j);
                        advance = true;
                        break;
                    }
                }

                if (!advance)
                {
                    // Accumulate only the text that is not part of a token node
                    accumulator.Append(text[index]);
                }
            }

            textWithoutTokens = accumulator.ToString();

            return validationErrors;
        }

        /// <summary>
        /// Two errors match when both are null or when Source, ErrorCode, IsWarning and
        /// ErrorContent all agree. A changed message alone therefore counts as a change and leads
        /// Validate to republish.
        /// </summary>
        private bool IsErrorEquivalent(IValidationError error1, IValidationError error2)
        {
            if (error1 == error2)
            {
                return true;
            }
            else if (error1 == null || error2 == null)
            {
                return false;
            }
            else
            {
                return error1.Source == error2.Source
                    && error1.ErrorCode == error2.ErrorCode
                    && error1.IsWarning == error2.IsWarning
                    && error1.ErrorContent == error2.ErrorContent;
            }
        }

        /// <summary>
        /// The event payload is ignored. The flag becomes true only when exactly one processing
        /// configuration is current and it is a SessionConfiguration with configured unidentified
        /// document settings; otherwise it is false. Stored errors are not revalidated here, so the
        /// new value applies from the next validation.
        /// </summary>
        private void HandleProcessingConfigurationsUpdatedEvent(object data)
        {
            bool allowEditingUnidentifedDocuments = false;
            var currentConfig = appService.GetCurrentProcessingConfiguration();
            if (currentConfig.Count() == 1)
            {
                var singleConfig = currentConfig.First() as SessionConfiguration;
                if (singleConfig != null &&
                    singleConfig.UnidentifedDocumentSettings != null &&
                    singleConfig.UnidentifedDocumentSettings.IsConfigured)
                {
                    allowEditingUnidentifedDocuments = true;
                }
            }
            this.allowEditingUnidentifiedDocuments = allowEditingUnidentifedDocuments;
        }
    }
}
