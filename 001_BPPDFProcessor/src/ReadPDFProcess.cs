/*
 * Reads form field values from a document's PDF and publishes them as process tokens, including
 * multi-value tokens for field groups that are defined by a regular expression over field
 * captions. LoadProperties fills the process name, the post-process type and the options from
 * markup. OnProcess then runs once per document: it either reads the PDF through Process or, for
 * any other file, creates tokens straight from the configured fields. Process clones the selected
 * master fields, resolves tokens in them and in the group patterns, matches them against the PDF's
 * fields, and collects group results through ExtractGroupFields. It then creates the tokens and
 * can flatten or lock the PDF in place. The CreateToken overrides record every token in
 * cachedTokens and, while addTokenMessages is set, echo it to the document's statusMessages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using Interop.BPINTERFACES10Lib;
using System.Runtime.InteropServices;
using Obnevio.BatchProcessor.ComponentModel;
using iTextSharp.text.pdf;
using Obnevio.QuickFields.Processes.PDF;

namespace BPPDFProcessor
{
    /// <summary>
    /// The main class that implents the process that read PDF fields content to Obnevio metadata.
    /// </summary>
    [Guid("A56E11C8-9B5E-4169-8EA9-46EA2E7C3D32")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("QFReadPDFFields10.BPProcessEx.1")]
    [ComVisible(true)]
    public partial class ReadPDFProcess : BPProcess, IBPProcessEx
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        public ReadPDFProcess()
        {
            // Default options give later members an options object to read before LoadProperties
            // replaces it.
            this.options = new PDFProperties();
            this.AutoFormatTokenNames = true;
        }

        /// <summary>
        /// Loads the process options from XML.
        /// </summary>
        /// <param name="pXMLMarkup">The XML markup pass from App/WF Studio.</param>
        public override void LoadProperties(IBPXMLMarkup pXMLMarkup)
        {
            // Any failure while reading sets loadError, so OnProcess refuses every later document,
            // and is rethrown as a COMException carrying the same fixed HRESULT that OnProcess
            // uses.
            try
            {
                BpXmlReader xReader = new BpXmlReader(pXMLMarkup);
                // Elements are expected in a fixed order: an optional Process element with a Name
                // attribute, an optional legacy PageRange, an optional PDFPostProcess, then the
                // options. Each optional step advances the reader only when the current element
                // name matches.
                if (pXMLMarkup.GetCurrentElementName() == "Process")
                {
                    this.Name = pXMLMarkup.ReadAttribute("Name");
                    xReader.Read(); //Make the reader move one position to read the next element.
                }

                if (pXMLMarkup.GetCurrentElementName() == "PageRange")
                {
                    xReader.Read(); //Skip the unused node in legacy version
                }

                if (pXMLMarkup.GetCurrentElementName() == "PDFPostProcess")
                {
                    // The stored integer is cast without checking. Process compares it with None
                    // and Flatten, and it treats any other value as a request to lock the fields.
                    this.postProcessType = (PDFPostProcessType)xReader.ReadElementContentAsInt();
                }

                // A fresh PDFProperties ensures that nothing from the constructor or an earlier
                // load survives into the new settings.
                options = new PDFProperties();
                options.ReadXml(xReader);
            }
            catch (Exception ex)
            {
                loadError = true;
                throw new COMException(ex.Message, -2147221503);
            }
        }

        /// <summary>
        /// Processes a context and create the proper competent token to represent PDF fields values that support metadata mapping.
        /// </summary>
        /// <param name="context">The process context object.</param>
        protected override bool OnProcess(IBPContext context)
        {
            // After a failed load the document is reported as not processed, and no tokens are
            // created.
            if (loadError)
            {
                return false;
            }

            try
            {
                IBPTokenManager tokenManager = null;
                // Clearing statusMessages first means that, when there is no document, later token
                // messages cannot go to an earlier document's message list.
                this.statusMessages = null;
                if (context.Document == null)
                {
                    // A context without a document counts as success and gets no tokens.
                    return true;
                }

                // A new list per document, so the CreateToken overrides collect only this
                // document's tokens.
                this.cachedTokens = new List<IBPToken>();
                tokenManager = context.Document.GetTokenManager();
                statusMessages = context.Document.GetStatusMessages();
                String path = context.Document.ElectronicFile;
                // string.EndsWith(string) compares case-sensitively, so a path ending in ".PDF"
                // takes the non-PDF branch.
                if (path.EndsWith(".pdf"))
                {
                    currentPDFPath = path;
                    this.Process(context, tokenManager, statusMessages);
                }
                else
                {
                    currentPDFPath = null;
                    // For a non-PDF file the configured master fields are used directly, without
                    // cloning or reading any data, so the same token names still get created.
                    CreateAllTokens(options.PDFFields, tokenManager);
                }

                // The warning about an empty field list is added after the tokens, so it follows
                // them in the message list.
                if (options.PDFFields.Count == 0)
                {
                    if (statusMessages != null)
                    {
                        this.PrintMessage(Resources.NoMasterPDF, this.statusMessages, BPStatusMessageType.bpStatusTypeWarning);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure during processing reaches the caller as a COMException with the same
                // HRESULT used by LoadProperties.
                throw new COMException(ex.Message, -2147221503);
            }

            return true;
        }

        private void Process(IBPContext context, IBPTokenManager tokenManager, IBPStatusMessages statusMessages)
        {
            if (tokenManager != null && !string.IsNullOrEmpty(currentPDFPath))
            {
                // Only selected fields are cloned. Values resolved and read for this document
                // therefore land on copies and leave the shared options untouched.
                PDFFieldProxyCollection selectedMasterPDFFields = new PDFFieldProxyCollection();
                foreach (PDFFieldProxy field in options.PDFFields)
                {
                    if (field.Selected)
                    {
                        selectedMasterPDFFields.Add(field.Clone());
                    }
                }

                // Resolution must happen before matching. It works on the clones and also fills
                // every group's Values list from its Value pattern.
                ResolveAllTokens(context, selectedMasterPDFFields);

                // Fields of unknown type and push buttons are left out of the PDF collection, so
                // they neither match master fields nor join any group.
                List<PDFFieldType> ignoredTypes = new List<PDFFieldType> { PDFFieldType.Unknown, PDFFieldType.PushButton };

                // The PDF is opened with the configured password bytes. The collection is disposed
                // when the block ends, before any post-processing reopens the file.
                using (PDFFieldCollection pdfFields = new PDFFieldCollection(currentPDFPath, ignoredTypes, options.PasswordBytes))
                {
                    // Groups and field data are filled only when the master fields match the PDF.
                    // If they do not, CreateGroupToken ignores group results and gives each group
                    // one empty value.
                    if (selectedMasterPDFFields.MatchToPDFFields(pdfFields))
                    {
                        if (options.PDFGroups != null)
                        {
                            foreach (PDFFieldGroup group in options.PDFGroups)
                            {
                                // Results are reset per group for each document. A group whose
                                // extraction fails keeps this empty list and so yields a
                                // multi-value token with no values.
                                group.Results = new List<PDFFieldProxy>();
                                List<KeyValuePair<int, PDFField>> results;
                                if (ExtractGroupFields(group, pdfFields, out results, statusMessages) == true)
                                {
                                    // startIndex pairs the n-th sorted field with the n-th
                                    // resolved group value.
                                    int startIndex = 0;
                                    foreach (KeyValuePair<int, PDFField> pair in results)
                                    {
                                        PDFField field = pair.Value;
                                        PDFFieldProxy proxy = PDFFieldProxyFactory.CreatePDFFieldProxy(field.Name, field.Caption, field.Type, field.Page, field.TabOrder);
                                        // With Values ["a","b"] and three matched fields, the
                                        // first two get "a" and "b", and the third ends the loop
                                        // before it is added. With one value every field gets it,
                                        // and with none every field gets an empty string.
                                        if (group.Values.Count > 1)
                                        {
                                            if (startIndex >= group.Values.Count)
                                            {
                                                break;
                                            }

                                            PDFUtility.SetFieldValue(proxy, group.Values[startIndex]);
                                        }
                                        else
                                        {
                                            if (group.Values.Count == 0)
                                            {
                                                PDFUtility.SetFieldValue(proxy, string.Empty);
                                            }
                                            else
                                            {
                                                PDFUtility.SetFieldValue(proxy, group.Values[0]);
                                            }
                                        }

                                        // The proxy's data is loaded from the PDF field after the
                                        // value is set, and CreateGroupToken later reads it
                                        // through FieldData.
                                        proxy.ReadFieldData(field.FieldData);
                                        group.Results.Add(proxy);

                                        startIndex++;
                                    }
                                }
                            }
                        }

                        // The master fields read their data from the same open collection once the
                        // groups are done.
                        selectedMasterPDFFields.ReadDataFromPDFFields(pdfFields);
                    }
                }

                // Tokens are created whether or not the PDF matched. CreateAllTokens records the
                // match result itself.
                CreateAllTokens(selectedMasterPDFFields, tokenManager);

                // Post-processing runs after the tokens are created, so the token values reflect
                // the form as it was read. The whole file is stamped into memory and then
                // overwrites the original path.
                if (postProcessType != PDFPostProcessType.None)
                {
                    using (MemoryStream mStream = new MemoryStream())
                    {
                        PdfReader reader = new PdfReader(currentPDFPath);
                        // The stamped output keeps the source file's PDF version and is written
                        // into mStream, not to disk.
                        PdfStamper stamper = new PdfStamper(reader, mStream, reader.PdfVersion);
                        if (postProcessType == PDFPostProcessType.Flatten)
                        {
                            // Flattening turns the form fields into plain page content.
                            stamper.FormFlattening = true;
                        }
                        else
                        {   // Lock
                            // Lock mode sets the read-only flag on every field the reader lists.
                            // "setfflags" adds that flag to the field's existing flags.
                            foreach (var entry in reader.AcroFields.Fields)
                            {
                                stamper.AcroFields.SetFieldProperty(entry.Key as string, "setfflags", PdfFormField.FF_READ_ONLY, null);
                            }
                        }
                        // Closing the stamper writes the output to mStream. Closing the reader
                        // before WriteAllBytes releases the source before the same path is
                        // overwritten. ToArray still works on a closed MemoryStream.
                        stamper.Close();
                        reader.Close();

                        File.WriteAllBytes(currentPDFPath, mStream.ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// Saves the process options as XML.
        /// </summary>
        /// <param name="pXMLMarkup">The XML markup pass from App/WF Studio.</param>
        public override void SaveProperties(IBPXMLMarkup pXMLMarkup)
        {
        }

        private void ResolveAllTokens(IBPContext context, PDFFieldProxyCollection fields)
        {
            // Field settings are resolved through this process, which is how ResolveToken's access
            // to the base resolver is used.
            fields.ResolveTokens(context, this);

            // Each group pattern may resolve to several strings, for example from a multi-value
            // token. They become the group's Values list, which Process pairs with matched fields
            // in order. context.Document is never null here because OnProcess returns early
            // without one.
            BPTokenResolver resolver = new BPTokenResolver(context.Document.GetTokenManager());
            foreach (PDFFieldGroup group in options.PDFGroups)
            {
                group.Values = new List<string>(((Obnevio.TokenResolver)resolver).ResolveTokensToArray(group.Value));
            }
        }

        internal string ResolveToken(IBPContext context, string input)
        {
            // Gives helper types in the assembly access to the protected base token resolution.
            return base.ResolveTokens(context, input);
        }

        private void CreateAllTokens(PDFFieldProxyCollection fields, IBPTokenManager tokenManager)
        {
            // Messages are switched on for the match token so it is always reported. When the
            // fields did not match, every later token, including the group tokens, is created
            // silently.
            addTokenMessages = true;

            AddToken(tokenManager, PDFUtility.PDFMatchTokenName, fields.IsMatched, BPTokenDataType.bpTokenDataTypeBoolean, BPTokenType.bpTokenTypeProcess);
            this.addTokenMessages = fields.IsMatched;

            fields.SetTokens(tokenManager, this);

            foreach (PDFFieldGroup group in options.PDFGroups)
            {
                this.CreateGroupToken(tokenManager, fields, group);
            }
        }

        protected override IBPToken CreateToken(string name, object value, BPTokenDataType tokenType)
        {
            // cachedTokens is null until the first OnProcess call, so tokens created before then
            // are not recorded.
            IBPToken token = base.CreateToken(name, value, tokenType);
            if (cachedTokens != null)
            {
                this.cachedTokens.Add(token);
            }
            if (this.addTokenMessages)
            {
                // The message goes to the current document's statusMessages, set in OnProcess.
                this.PrintMessage(string.Format(Resources.TokenMessageFormat, name, value), this.statusMessages, BPStatusMessageType.bpStatusTypeInformation);
            }

            return token;
        }

        protected override IBPToken CreateToken(string name, string value, BPTokenDataType tokenType)
        {
            // This overload does the same as the object overload, for string values.
            IBPToken token = base.CreateToken(name, value, tokenType);
            if (cachedTokens != null)
            {
                this.cachedTokens.Add(token);
            }

            if (this.addTokenMessages)
            {
                this.PrintMessage(string.Format(Resources.TokenMessageFormat, name, value), this.statusMessages, BPStatusMessageType.bpStatusTypeInformation);
            }

            return token;
        }

        private void CreateGroupToken(IBPTokenManager tokenManager, PDFFieldProxyCollection fields, PDFFieldGroup group)
        {
            List<object> values;
            // When the fields did not match, or the group has no result list, the token still
            // exists with exactly one empty value.
            if (!fields.IsMatched || group.Results == null)
            {
                values = new List<object> { string.Empty };
            }
            else
            {
                values = new List<object>(group.Results.Count);
                foreach (PDFFieldProxy proxy in group.Results)
                {
                    object data = proxy.FieldData;
                    // Null field data becomes an empty string, so the value array never contains
                    // null.
                    if (data == null)
                    {
                        values.Add(string.Empty);
                    }
                    else
                    {
                        values.Add(data);
                    }
                }
            }

            AddMVToken(tokenManager, group.Name, values);
        }

        internal IBPToken AddMVToken(IBPTokenManager tokenManager, string name, List<object> value)
        {
            // The multi-value mask is combined with the process token type. All values are stored
            // with the string data type.
            return AddToken(tokenManager, name, value.ToArray(), BPTokenDataType.bpTokenDataTypeString, (BPTokenType)(BPTokenType.bpTokenTypeMultiValueMask | BPTokenType.bpTokenTypeProcess));
        }

        internal IBPToken CreateToken(IBPTokenManager tokenManager, string name, object value)
        {
            // Exposes the base AddToken to helper types in the assembly under the name
            // CreateToken.
            return base.AddToken(tokenManager, name, value);
        }

        private bool ExtractGroupFields(PDFFieldGroup group, PDFFieldCollection fields, out List<KeyValuePair<int, PDFField>> results, IBPStatusMessages messages)
        {
            results = new List<KeyValuePair<int, PDFField>>();
            try
            {
                // An invalid pattern throws here. The catch below reports it as InvalidRegEx and
                // returns false, so the group gets no results.
                Regex regex = new Regex(group.Regex);

                string indexWarning = null;

                // GetGroupNumbers always includes group 0. For example, "Item(\d+)" gives [0,1],
                // so indexes are used, while "Item\d+" gives [0], which falls back to page and tab
                // order with a NoIndex warning.
                bool useIndex = regex.GetGroupNumbers().Length > 1;
                if (!useIndex)
                {
                    PrintErrorMessage(messages, group.Name, string.Empty, string.Empty, PDFFieldResult.NoIndex, true);
                }

                foreach (PDFField field in fields)
                {
                    // A global group scans fields on every page, and any other group scans only
                    // the fields on its own page.
                    if (group.IsGlobal || group.Page == field.Page)
                    {
                        // Matching is done against the field's caption, not its name.
                        Match match = regex.Match(field.Caption);
                        if (match.Success)
                        {
                            int index = -1;
                            if (useIndex)
                            {
                                // The first capture group that parses to a non-negative integer
                                // becomes the index. For "Row(\w+)_(\d+)" on "RowA_3", group 1 "A"
                                // fails to parse, and group 2 gives index 3.
                                for (int i = 1; i < match.Groups.Count; i++)
                                {
                                    if (Int32.TryParse(match.Groups[i].Value, out index))
                                    {
                                        if (index < 0)
                                        {
                                            index = -1;
                                            continue;
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        index = -1;
                                    }
                                }

                                // An invalid index prints a warning and switches the group to
                                // page and tab order.
                                if (index == -1)
                                {
                                    if (indexWarning == null)
                                    {
                                        // The warning text is built from the first field whose
                                        // index is invalid.
                                        indexWarning = MakeErrorMessage(group.Name, field.Caption, match.Value, PDFFieldResult.InvalidIndex);
                                    }
                                    this.PrintMessage(indexWarning, messages, BPStatusMessageType.bpStatusTypeWarning);
                                    // Once useIndex is false it stays false, so every remaining
                                    // field gets key -1 and the final sort ignores all keys,
                                    // including those already found.
                                    useIndex = false;
                                }
                                else if (results.FindIndex(x => x.Key == index) != -1)
                                {
                                    // A second field yielding an index already taken, such as two
                                    // captions "Item1", turns indexing off for the whole group.
                                    PrintErrorMessage(messages, group.Name, field.Caption, match.Value, PDFFieldResult.DuplicateIndex, true);
                                    index = -1;
                                    useIndex = false;
                                }
                            }
                            // Every matching field is kept, even one whose index was invalid.
                            results.Add(new KeyValuePair<int, PDFField>(index, field));
                        }
                    }
                }

                if (useIndex)
                {
                    // Keys sort in ascending order and need not be contiguous. Indexes 2, 5 and 9
                    // take values 0, 1 and 2 by position. Keys are distinct here because any
                    // duplicate would have turned indexing off.
                    results.Sort(delegate (KeyValuePair<int, PDFField> firstPair, KeyValuePair<int, PDFField> nextPair)
                    {
                        return firstPair.Key.CompareTo(nextPair.Key);
                    });
                }
                else
                {
                    results.Sort(delegate (KeyValuePair<int, PDFField> firstPair, KeyValuePair<int, PDFField> nextPair)
                    {
                        // Sorting is by page, then tab order. List.Sort is not stable, so fields
                        // equal on both may come out in any order.
                        int result = firstPair.Value.Page.CompareTo(nextPair.Value.Page);
                        return result == 0 ? firstPair.Value.TabOrder.CompareTo(nextPair.Value.TabOrder) : result;
                    });
                }

                return true;
            }
            catch (Exception ex)
            {
                // The exception text is passed as the value so the InvalidRegEx message can show
                // why the pattern failed.
                PrintErrorMessage(messages, group.Name, string.Empty, ex.Message, PDFFieldResult.InvalidRegEx, true);
                return false;
            }
        }

        private void PrintErrorMessage(IBPStatusMessages messages, string fieldName, string value, PDFFieldResult errorType, bool isWarning)
        {
            // This overload has no group name and passes null for it.
            PrintErrorMessage(messages, null, fieldName, value, errorType, isWarning);
        }

        private void PrintErrorMessage(IBPStatusMessages messages, string groupName, string fieldName, string value, PDFFieldResult errorType, bool isWarning)
        {
            // isWarning chooses between a warning and an error status type.
            string message = MakeErrorMessage(groupName, fieldName, value, errorType);
            this.PrintMessage(message, messages, isWarning ? BPStatusMessageType.bpStatusTypeWarning : BPStatusMessageType.bpStatusTypeError);
        }

        private string MakeErrorMessage(string groupName, string fieldName, string value, PDFFieldResult errorType)
        {
            // Each result type selects its own resource format. InvalidRegEx and NoIndex do not
            // use the field name.
            if (errorType == PDFFieldResult.InvalidRegEx)
            {
                return string.Format(Resources.PDFFieldActivity_InvalidRegExFormat, groupName, value);
            }
            else if (errorType == PDFFieldResult.InvalidIndex)
            {
                return string.Format(Resources.PDFFieldActivity_InvalidIndexFormat, groupName, fieldName, value);
            }
            else if (errorType == PDFFieldResult.DuplicateIndex)
            {
                return string.Format(Resources.PDFFieldActivity_DuplicateIndexFormat, groupName, fieldName, value);
            }
            else if (errorType == PDFFieldResult.NoIndex)
            {
                return string.Format(Resources.PDFFieldActivity_NoIndexFormat, groupName);
            }
            else
            {
                // Any other result type produces an empty message, and it is still printed.
                return string.Empty;
            }
        }
    }
}
