/*
 * Translates between the stored document model and the engine's runtime model in both directions,
 * and turns repository configuration into engine run settings. Going in, a Document and its Pages
 * become a RuntimeDocument whose tokens are filtered by the reprocess and field flags, with the
 * class and review state added as underscore-wrapped system tokens. Coming back, those same system
 * tokens are read to restore path, template, volume and review flags, page tokens are copied up to
 * the document, and runtime messages from the document and its pages become DocumentError entries.
 * Configuration conversion builds either one document-class runtime configuration or a session
 * configuration that converts each of its document classes through the same method.
 */
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.Runtime;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Obnevio.QuickFields.ProcessingModule.Extensions
{
    internal static class ExtensionMethods
    {
        public static RuntimeDocument Convert(this Document document, bool ignoreFields = false, bool isReprocess = false)
        {
            RuntimeDocument runtimeDocument = new RuntimeDocument();
            runtimeDocument.Name = document.Name;
            runtimeDocument.ID = document.ID;
            runtimeDocument.ElectronicDocumentFile = document.ElectronicDocumentFile;

            foreach (var token in document.Tokens)
            {
                // When isReprocess is true it takes precedence and ignoreFields has no effect;
                // only tokens shaped like _Name_ are kept, and _Field.X_ tokens match that shape
                // too, so they survive a reprocess.
                if (isReprocess)
                {
                    //Reprocessing only needs the system tokens.
                    if (IsSystemToken(token.Key))
                    {
                        runtimeDocument.SetToken(token.Key, token.Value);
                    }
                }
                //Add all tokens that do not represent an engine field when ignoreFields is true.
                else if (!ignoreFields || !IsFieldToken(token.Key))
                {
                    runtimeDocument.SetToken(token.Key, token.Value);
                }
            }
            
            // These are written after the copy loop, and the review states are stored as bools
            // from HasFlag, which the reverse Convert reads back with GetSystemToken and casts to
            // bool to rebuild Status.
            runtimeDocument.SetToken("_DocumentClass_", document.DocumentClass);
            runtimeDocument.SetToken("_NeedsReview_", document.Status.HasFlag(DocumentReviewState.NeedsReview));
            runtimeDocument.SetToken("_NeedsAdditionalReview_", document.Status.HasFlag(DocumentReviewState.NeedsAdditionalReview));

            // Pages receive the document class and the reprocess flag but not ignoreFields, so
            // field-shaped page tokens are kept unless reprocessing.
            foreach (var page in document.Pages.Select(p => p.Convert(document.DocumentClass, isReprocess)))
            {
                runtimeDocument.AddPage(page);
            }
            return runtimeDocument;
        }

        /// <summary>
        /// Converts a <see cref="Page"/> to a <see cref="RuntimePage"/>.
        /// </summary>
        public static RuntimePage Convert(this Page page, string documentClass = null, bool isReprocess = false)
        {
            var runtimePage = new RuntimePage();
            runtimePage.ID = page.ID;
            runtimePage.ImageFile = page.ImageFile;
            runtimePage.AnnotationFile = page.AnnotationFile;
            runtimePage.LocationFile = page.LocationFile;
            runtimePage.TextFile = page.TextFile;
            runtimePage.PageNumber = page.PageNumber;
            foreach (var token in page.Tokens)
            {
                // Same rule as for document tokens: when not reprocessing every page token is
                // copied, otherwise only _Name_ tokens.
                if (!isReprocess || IsSystemToken(token.Key))
                {
                    // A null or empty class uses the overload without a class argument; otherwise
                    // the class passed in from the document conversion goes with each token.
                    if (string.IsNullOrEmpty(documentClass))
                    {
                        runtimePage.SetToken(token.Key, token.Value);
                    }
                    else
                    {
                        runtimePage.SetToken(token.Key, token.Value, documentClass: documentClass);
                    }
                }
            }
            return runtimePage;
        }

        /// <summary>
        /// Converts a <see cref="RuntimeDocument"/> to a <see cref="Document"/> containing pages and properties.
        /// </summary>
        public static Document Convert(this RuntimeDocument runtimeDocument, string batchID, bool useFirstToken, DocumentClassConfiguration docClassConfiguration)
        {
            // The batchID and runtime ID seed the document; if either ends up empty it can still
            // be filled from the _BatchId_ or _UpdateId_ token at the end.
            var document = Document.CreateDocument(batchID, runtimeDocument.ID);
            // For example "  Invoice 12 " becomes "Invoice 12"; null, empty or all-space names
            // take Resources.DefaultDocumentName.
            document.Name = string.IsNullOrWhiteSpace(runtimeDocument.Name) ? Resources.DefaultDocumentName : runtimeDocument.Name.Trim();
            // A null docClassConfiguration leaves DocumentClassConfiguration null and, below,
            // makes VersionComment empty instead of failing.
            document.DocumentClassConfiguration = docClassConfiguration?.Configuration;
            document.ElectronicDocumentFile = runtimeDocument.ElectronicDocumentFile;
            // The as-string cast turns a missing token (null from GetSystemToken) or a non-string
            // value into null, which then becomes an empty string.
            document.Path = runtimeDocument.GetSystemToken("_Folder_") as string ?? string.Empty;
            document.Template = runtimeDocument.GetSystemToken("_Template_") as string ?? string.Empty;
            document.Volume = runtimeDocument.GetSystemToken("_Volume_") as string ?? string.Empty;
            document.VersionComment = docClassConfiguration != null ? docClassConfiguration.SendingDocumentOptions.VersionComment : string.Empty;
            // The null check only covers an absent token; a present value that is not a bool makes
            // the cast throw InvalidCastException. Review flags are only added here with |=, never
            // cleared.
            if (runtimeDocument.GetSystemToken("_NeedsReview_") != null && (bool)runtimeDocument.GetSystemToken("_NeedsReview_"))
            {
                document.Status |= DocumentReviewState.NeedsReview;
            }
            if (runtimeDocument.GetSystemToken("_NeedsAdditionalReview_") != null && (bool)runtimeDocument.GetSystemToken("_NeedsAdditionalReview_"))
            {
                document.Status |= DocumentReviewState.NeedsAdditionalReview;
            }
            // Get document tokens restricted to document classs
            var tokens = runtimeDocument.GetTokens(runtimeDocument.DocumentClass);
            // Add document tokens
            document.AddTokens(tokens);
            // Create pages
            var pages = runtimeDocument.Pages.Select(p => p.Convert(batchID, runtimeDocument.DocumentClass));
            // Add pages to document
            foreach (var p in pages)
            {
                document.Pages.Add(p);
                // Every page token is copied up to the document, so a token found on several pages
                // is added once per page, each time with !useFirstToken as the third argument.
                foreach (var token in p.Tokens)
                {
                    if (IsEngineFieldToken(token.Key))
                    {
                        // Engine page fields named like "Field.Amount" are also stored under
                        // "_Field.Amount_", the shape IsFieldToken recognises, and this copy
                        // always passes false as the third argument.
                        var tokenName = ConvertToFieldTokenName(token.Key);
                        document.AddToken(tokenName, token.Value, false);
                    }

                    document.AddToken(token.Key, token.Value, !useFirstToken);
                }
            }

            // Messages from the document come first, then each page's in page order, all filtered
            // by the runtime document's class.
            foreach (DocumentError error in ReadMessages(runtimeDocument))
            {
                document.Errors.Add(error);
            }
            // Set batchID/ID
            if (string.IsNullOrEmpty(document.BatchID) && document.Tokens.ContainsKey("_BatchId_"))
            {
                document.BatchID = document.Tokens["_BatchId_"] as string;
            }
            if (string.IsNullOrEmpty(document.ID) && document.Tokens.ContainsKey("_UpdateId_"))
            {
                document.ID = document.Tokens["_UpdateId_"] as string;
            }
            return document;
        }

        /// <summary>
        /// Converts a <see cref="RuntimePage"/> to a <see cref="Page"/> with tokens.
        /// </summary>
        private static Page Convert(this RuntimePage runtimePage, string batchID, string documentClass)
        {
            var page = new Page();
            page.ID = runtimePage.ID;
            page.BatchID = batchID;
            page.AnnotationFile = runtimePage.AnnotationFile;
            page.ImageFile = runtimePage.ImageFile;
            page.TextFile = runtimePage.TextFile;
            page.LocationFile = runtimePage.LocationFile;
            page.PageNumber = runtimePage.PageNumber;

            // Add document class tokens back to pages
            page.AddTokens(runtimePage.GetTokens(documentClass));

            return page;
        }

        /// <summary>
        /// Takes pretty much all the information from the configuration, which comes from the repository through the server, and outputs a configuration data that can be used by the engine.
        /// </summary>
        public static RuntimeConfiguration Convert(this ConfigurationData config, string outputDirectory, bool hasSession = false, IEnumerable<SessionVariable> sessionVariables = null, bool isSingleDocumentProcessing = false)
        {
            // Any config that is not a DocumentClassConfiguration is cast to SessionConfiguration
            // in the else branch, so another ConfigurationData type throws InvalidCastException
            // there.
            if (config is DocumentClassConfiguration)
            {
                DocumentClassConfiguration dcConfig = (DocumentClassConfiguration)config;
                var documentClassRuntimeConfiguration = new DocumentClassRuntimeConfiguration()
                {
                    OutputDirectory = outputDirectory,
                    DocumentPageLength = dcConfig.DocumentPageLength,
                    DocumentProcessses = dcConfig.DocumentProcessses,
                    IdentificationProcesses = dcConfig.IdentificationProcesses,
                    Name = dcConfig.Name,
                    PageProcesses = dcConfig.PageProcesses,
                    HasEndPageIdentification = dcConfig.HasEndPageIdentification,
                    CanBeParallelized = dcConfig.DocumentClassCharacteristics.CanBeParallelized,
                    ProcessElectronicDocuments = dcConfig.DocumentClassCharacteristics.ProcessesElectronicDocuments,
                    RunIdentification = hasSession ? false : true,
                    BypassIdentification = dcConfig.BypassIdentification,
                    BypassEndPageIdentification = dcConfig.BypassEndPageIdentification,
                    IsSingleDocumentProcessing = isSingleDocumentProcessing
                };
                foreach (FieldDesign field in dcConfig.DocumentProperties.Fields)
                {
                    documentClassRuntimeConfiguration.Fields.Add(new KeyValuePair<string, List<object>>(field.Field.Name, field.Field.GetValueAsList()));
                }
                foreach (TagDesign tag in dcConfig.DocumentProperties.Tags)
                {
                    documentClassRuntimeConfiguration.Tags.Add(new KeyValuePair<string, string>(tag.Name, tag.Comment));
                }
                if (sessionVariables != null)
                {
                    // Only variables whose DocumentClass equals this class name exactly are added;
                    // a variable tagged "Invoice" reaches only the Invoice class, while untagged
                    // ones go to the session configuration instead.
                    foreach (var variable in sessionVariables.Where(v => v.DocumentClass == dcConfig.Name))
                    {
                        documentClassRuntimeConfiguration.Variables.Add(new KeyValuePair<string, string>(variable.Name, variable.Value));
                    }
                }
                documentClassRuntimeConfiguration.DocumentName = dcConfig.DocumentProperties.DocumentName;
                documentClassRuntimeConfiguration.Folder = dcConfig.DocumentProperties.FolderPath;
                documentClassRuntimeConfiguration.Volume = dcConfig.DocumentProperties.Volume;
                // A missing template yields an empty name rather than a null reference.
                documentClassRuntimeConfiguration.Template = dcConfig.DocumentProperties.Template != null ? dcConfig.DocumentProperties.Template.Name : string.Empty;

                return documentClassRuntimeConfiguration;
            }
            else
            {
                var sessionRuntimeConfiguration = new SessionRuntimeConfiguration();
                SessionConfiguration sessConfig = (SessionConfiguration)config;
                // DocumentName is always copied; the remaining unidentified settings are filled
                // only when IsConfigured, with identification bypassed and empty process lists.
                sessionRuntimeConfiguration.UnidentifiedSettings.DocumentName = sessConfig.UnidentifedDocumentSettings.DocumentName;
                if (sessConfig.UnidentifedDocumentSettings.IsConfigured)
                {
                    sessionRuntimeConfiguration.UnidentifiedSettings.Name = string.Empty;
                    sessionRuntimeConfiguration.UnidentifiedSettings.OutputDirectory = outputDirectory;
                    sessionRuntimeConfiguration.UnidentifiedSettings.BypassIdentification = true;
                    sessionRuntimeConfiguration.UnidentifiedSettings.IdentificationProcesses = string.Empty;
                    sessionRuntimeConfiguration.UnidentifiedSettings.PageProcesses = string.Empty;
                    sessionRuntimeConfiguration.UnidentifiedSettings.Template = sessConfig.UnidentifedDocumentSettings.Template;
                    sessionRuntimeConfiguration.UnidentifiedSettings.Volume = sessConfig.UnidentifedDocumentSettings.Volume;
                    sessionRuntimeConfiguration.UnidentifiedSettings.Folder = sessConfig.UnidentifedDocumentSettings.FolderPath;
                }
                sessionRuntimeConfiguration.Name = sessConfig.Name;
                sessionRuntimeConfiguration.OutputDirectory = outputDirectory;
                sessionRuntimeConfiguration.PreProcesses = sessConfig.PreProcesses;
                sessionRuntimeConfiguration.ProcessElectronicDocuments = sessConfig.PreProcessingCharacteristics.ProcessesElectronicDocuments;
                // Only variables without a document class are session-wide; class-specific ones
                // are handed to each class conversion below.
                foreach (SessionVariable variable in sessConfig.SessionVariables.Where(v => string.IsNullOrEmpty(v.DocumentClass)))
                {
                    sessionRuntimeConfiguration.Variables.Add(new KeyValuePair<string, string>(variable.Name, variable.Value));
                }
                sessionRuntimeConfiguration.DocumentClasses.AddRange(sessConfig.DocumentClasses.Select(dc =>
                {
                    // Each class is converted with hasSession true and the full variable list,
                    // which the class branch filters by name; the cast expects each element to
                    // produce a DocumentClassRuntimeConfiguration.
                    return (DocumentClassRuntimeConfiguration)dc.Convert(outputDirectory, hasSession: true, sessionVariables: sessConfig.SessionVariables);
                }));
                return sessionRuntimeConfiguration;
            }
        }

        /// <summary>
        /// Converts a collection of <see cref="RuntimeVariables"/> to <see cref="SessionVariable"/>.
        /// </summary>
        public static IEnumerable<SessionVariable> Convert(this RuntimeVariables runtimeVariables)
        {
            // The Select is lazy, so runtimeVariables.Variables is read when the result is
            // enumerated, not when this returns.
            return runtimeVariables.Variables.Select(r => new SessionVariable(r.Name, r.Value, r.DocumentClass));
        }

        /// <summary>
        /// Returns null when the token is absent so callers can test or coalesce instead of calling
        /// GetToken for a missing name.
        /// </summary>
        private static object GetSystemToken(this RuntimeItem item, string tokenName)
        {
            if (item.ContainsToken(tokenName))
            {
                return item.GetToken(tokenName);
            }
            return null;
        }

        private static IEnumerable<DocumentError> ReadMessages(RuntimeDocument document)
        {
            var messages = new List<DocumentError>();
            messages.AddRange(LoadMessages(document, document.DocumentClass));
            foreach (var page in document.Pages)
            {
                messages.AddRange(LoadMessages(page, document.DocumentClass));
            }
            return messages;
        }

        /// <summary>
        /// Converts a list of <see cref="RuntimeMessage"/> to a list of <see cref="DocumentError"/>.
        /// </summary>
        private static IEnumerable<DocumentError> LoadMessages(RuntimeItem item, string documentClass)
        {
            var errors = new List<DocumentError>();
            // Document-level messages keep page number 0; only RuntimePage items supply a real
            // page number.
            int pageNumber = 0;
            if (item is RuntimePage)
            {
                pageNumber = ((RuntimePage)item).PageNumber;
            }
            foreach (var message in item.Messages)
            {
                // Messages without a class always pass; others must match documentClass exactly
                // with an ordinal, case-sensitive comparison, and documentClass must then be
                // non-null because Equals is called on it.
                if (string.IsNullOrEmpty(message.DocumentClass) || documentClass.Equals(message.DocumentClass))
                {
                    // Message types other than Error and Warning produce an entry with both flags
                    // false; every entry gets error code -1.
                    errors.Add(new DocumentError(message.Message, message.Type == RuntimeMessageType.Error, message.Type == RuntimeMessageType.Warning, message.Source, errorCode: -1, pageNumber: pageNumber));
                }
            }
            return errors;
        }

        /// <summary>
        /// Checks if the token name is a token representing a field.
        /// </summary>
        private static bool IsEngineFieldToken(string tokenName)
        {
            // Page field tokens carry the bare "Field." prefix with no underscores; null or empty
            // names return false.
            return !string.IsNullOrEmpty(tokenName) && tokenName.StartsWith("Field.");
        }

        /// <summary>
        /// Wraps the token name in a token prefix and suffix
        /// </summary>
        private static string ConvertToFieldTokenName(string tokenName)
        {
            // With SR.SystemTokenFormat "_{0}_", "Field.Amount" becomes "_Field.Amount_".
            return string.Format(SR.SystemTokenFormat, tokenName);
        }

        private static bool IsFieldToken(string tokenName)
        {
            // Needs both the "_Field." prefix and a trailing underscore, so "_Field.Amount_"
            // matches but "Field.Amount" does not; a null name throws.
            return tokenName.StartsWith("_Field.") && tokenName.EndsWith("_");
        }

        private static bool IsSystemToken(string tokenName)
        {
            // Any name wrapped in underscores counts, including a lone "_" since it both starts
            // and ends with one; a null name throws NullReferenceException.
            return tokenName.StartsWith("_") && tokenName.EndsWith("_");
        }
    }
}
