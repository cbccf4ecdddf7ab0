using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

using BPINTERFACES81Lib;
using iTextSharp.text.pdf;
using Obnevio.BatchProcessor.ComponentModel;

namespace Obnevio.QuickFields.Processes.PDF
{
    /// <summary>
    /// The class is a COM visible process which executes a set of properties.
    /// It generates the PDFMatch token, tokens for the selected PDF fields and multi-value tokens for the PDF field groups.
    /// </summary>
    [Guid("6D1FC0DD-1293-4906-AB01-FDD36B9D5803")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("QFReadPDFFields.BPProcessEx.1")]
    [ComVisible(true)]
    public class ReadPDFProcess : BPProcess, IBPProcessEx
    {
        /// <summary>
        /// Values are read from the PDFPostProcess element as an integer, so their numbers are part
        /// of the stored format: 0 leaves the file alone, 1 locks the fields and 2 flattens them.
        /// </summary>
        private enum PDFPostProcessType
        {
            DoNothing = 0,
            MakeReadOnly,
            Flatten
        }

        /// <summary>
        /// Every exception leaving LoadProperties or OnProcess is rethrown as a COMException that
        /// carries this HRESULT and the original message.
        /// </summary>
        private const int HResultProcessThrewError = unchecked((int)0x80040001);

        private PDFProperties options = new PDFProperties();
        /// <summary>
        /// Set when LoadProperties fails. OnProcess then returns false on every later call without
        /// creating tokens.
        /// </summary>
        private bool loadError = false;
        /// <summary>
        /// Tokens made during the last document-level run. Pages of the same PDF replay them
        /// instead of reading the file again. Null until a document-level run happens.
        /// </summary>
        private List<IBPToken> cachedTokens = null;
        /// <summary>
        /// Path of the PDF read at document level. Null makes a page-level run rebuild its tokens
        /// instead of reusing the cache.
        /// </summary>
        private string currentPDFPath = null;
        private IBPStatusMessages statusMessages = null;
        private bool addTokenMessages = false;
        private PDFPostProcessType postProcessType = PDFPostProcessType.DoNothing;

        /// <summary>
        /// Constructs the ReadPDFProcess
        /// </summary>
        public ReadPDFProcess()
        {
            this.AutoFormatTokenNames = true;
        }

        /// <summary>
        /// Sets the attributes of the object based on the supplied XML markup.
        /// </summary>
        /// <param name="pXMLMarkup">The XML Markup that represents the current class</param>
        public override void LoadProperties(IBPXMLMarkup pXMLMarkup)
        {
            try
            {
                BpXmlReader reader = new BpXmlReader(pXMLMarkup);

                // The elements are read in this fixed order, and each one is optional. An element
                // that is out of order is left for PDFProperties.ReadXml to meet.
                if (pXMLMarkup.GetCurrentElementName() == "Process")
                {
                    this.Name = pXMLMarkup.ReadAttribute("Name");
                    reader.Read();
                }
                // PageRange is stepped over, and its value is not kept.
                if (pXMLMarkup.GetCurrentElementName() == "PageRange")
                {
                    reader.Read();
                }
                if (pXMLMarkup.GetCurrentElementName() == "PDFPostProcess")
                {
                    // The integer is cast without a range check. Process post-processes anything
                    // other than 0, and anything other than 2 takes the read-only branch.
                    this.postProcessType = (PDFPostProcessType)reader.ReadElementContentAsInt();
                }

                this.options = new PDFProperties();
                this.options.ReadXml(reader);
            }
            catch (Exception ex)
            {
                // Set before rethrowing so the process stays disabled even if the host ignores the
                // exception.
                this.loadError = true;
                throw new COMException(ex.Message, HResultProcessThrewError);
            }
        }

        /// <summary>
        /// Performs the action for a executing a pdf read field process object.
        /// </summary>
        /// <param name="context">The context of the current processing</param>
        /// <returns>A Boolean indicating whether or not the process was successful</returns>
        protected override bool OnProcess(IBPContext context)
        {
            if (this.loadError)
            {
                return false;
            }
            try
            {
                IBPTokenManager tokenManager = null;
                this.statusMessages = null;
                if (context.Document != null)
                {
                    // A fresh cache is made for each document, so pages only replay tokens from
                    // the document just processed.
                    this.cachedTokens = new List<IBPToken>();
                    tokenManager = context.Document.GetTokenManager();
                    this.statusMessages = context.Document.GetStatusMessages();

                    string filePath = context.Document.ElectronicFile;
                    // Only a .pdf extension, compared case-insensitively, causes the file to be
                    // opened. Other files get tokens from the configured fields without anything
                    // being read.
                    if (filePath.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
                    {
                        this.currentPDFPath = filePath;
                        this.Process(context, tokenManager, this.statusMessages);
                    }
                    else
                    {
                        this.currentPDFPath = null;
                        this.CreateAllTokens(this.options.PDFFields, tokenManager);
                    }
                }
                else if (context.Page != null)
                {
                    tokenManager = context.Page.GetTokenManager();
                    this.statusMessages = context.Page.GetStatusMessages();
                    if (tokenManager != null)
                    {
                        try
                        {
                            // BP may create new page objects when context.Page is accessed 
                            // so we check whether the Document token is there
                            string pdfPath = null;
                            // Cached tokens are reused only when this page's Document Edoc token
                            // names the same file as the last document-level run, ignoring case.
                            // Anything else rebuilds the tokens, including an empty path or an
                            // error.
                            if (tokenManager.IsToken("Document Edoc"))
                            {
                                pdfPath = tokenManager.GetToken("Document Edoc").TokenValue as string;
                            }

                            if (string.IsNullOrEmpty(pdfPath)
                                || string.IsNullOrEmpty(this.currentPDFPath)
                                || string.Compare(pdfPath, this.currentPDFPath, true) != 0)
                            {
                                this.currentPDFPath = null;
                            }
                            else
                            {
                                // Reachable only after a document-level run has set
                                // currentPDFPath. That happens after cachedTokens is created, so
                                // the list is not null here.
                                foreach (IBPToken token in this.cachedTokens)
                                {
                                    tokenManager.AddToken(token);
                                }
                            }
                        }
                        catch
                        {
                            this.currentPDFPath = null;
                        }

                        if (this.currentPDFPath == null)
                        {
                            // Forced to false so that PDFMatch is false and each group token holds
                            // a single empty value. This changes the shared options, not a copy.
                            options.PDFFields.IsMatched = false;
                            this.CreateAllTokens(this.options.PDFFields, tokenManager);
                        }
                    }
                }

                // Warns when no PDF fields are configured. Tokens have still been created above.
                if (options.PDFFields.Count == 0 && this.statusMessages != null)
                {
                    this.PrintMessage(Resources.NoMasterPDF, this.statusMessages, BPStatusMessageType.bpsmtWarning);
                }
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message, HResultProcessThrewError);
            }

            return true;
        }

        private void Process(IBPContext context, IBPTokenManager tokenManager, IBPStatusMessages statusMessages)
        {
            if (tokenManager != null && !string.IsNullOrEmpty(this.currentPDFPath))
            {
                // Selected fields are cloned so that values read from one document never end up in
                // the configured options used for the next one.
                PDFFieldProxyCollection selectedFields = new PDFFieldProxyCollection();
                foreach (PDFFieldProxy field in this.options.PDFFields)
                {
                    if (field.Selected)
                    {
                        selectedFields.Add((PDFFieldProxy)field.Clone());
                    }
                }

                this.ResolveAllTokens(context, selectedFields);

                // Push buttons and fields of unknown type are left out of the collection, so they
                // can neither match nor join a group.
                List<PDFFieldType> exceptTypes = new List<PDFFieldType>();
                exceptTypes.Add(PDFFieldType.Unknown);
                exceptTypes.Add(PDFFieldType.PushButton);

                // The collection is disposed before the post-processing below rewrites the same
                // file.
                using (PDFFieldCollection fields = new PDFFieldCollection(this.currentPDFPath, exceptTypes, this.options.PasswordBytes))
                {
                    if (selectedFields.MatchToPDFFields(fields))
                    {
                        //process groups (note: this must be done before applying the named fields because there could be a group field with the same name)
                        if (this.options.PDFGroups != null)
                        {
                            foreach (PDFFieldGroup group in this.options.PDFGroups)
                            {
                                // Reset for each document so that results from an earlier file are
                                // not reused.
                                group.Results = new List<PDFFieldProxy>();

                                List<KeyValuePair<int, PDFField>> tempList;

                                if (this.ExtractGroupFields(group, fields, out tempList, statusMessages))
                                {
                                    int fieldCounter = 0;
                                    foreach (var kvPair in tempList)
                                    {
                                        PDFField field = kvPair.Value;
                                        PDFFieldProxy proxyField = PDFFieldProxyFactory.CreatePDFFieldProxy(field.Name, field.Caption, field.Type, field.Page, field.TabOrder);
                                        // With several values, values and matched fields pair by
                                        // position and extra fields are dropped. For example,
                                        // values [A, B] and three fields give A, B and no third
                                        // result. With no values, each field gets an empty value.
                                        // Exactly one value is copied to every field.
                                        if (group.Values.Count > 1)
                                        {
                                            if (fieldCounter >= group.Values.Count)
                                            {
                                                //Cannot fill more matched PDF Fields than you have matched values to add to them
                                                break;
                                            }

                                            PDFUtility.SetFieldValue(proxyField, group.Values[fieldCounter]);
                                        }
                                        else if (group.Values.Count == 0)
                                        {
                                            PDFUtility.SetFieldValue(proxyField, string.Empty);
                                        }
                                        else
                                        {
                                            PDFUtility.SetFieldValue(proxyField, group.Values[0]);
                                        }

                                        proxyField.ReadFieldData(field.FieldData);
                                        group.Results.Add(proxyField);

                                        fieldCounter++;
                                    }
                                }
                            }
                        }

                        selectedFields.ReadDataFromPDFFields(fields);
                    }
                }

                // Tokens are created even when the PDF did not match. The match flag decides their
                // content.
                this.CreateAllTokens(selectedFields, tokenManager);

                // The file is reopened from disk, rewritten into memory and then written back over
                // the original path.
                if (this.postProcessType != PDFPostProcessType.DoNothing)
                {
                    using (MemoryStream outStream = new MemoryStream())
                    {
                        PdfReader reader = new PdfReader(this.currentPDFPath);
                        // Keeps the source file's PDF version.
                        PdfStamper stamp = new PdfStamper(reader, outStream, reader.PdfVersion);
                        if (this.postProcessType == PDFPostProcessType.Flatten)
                        {
                            // Flattening removes the form fields and leaves their appearance in
                            // the page content.
                            stamp.FormFlattening = true;
                        }
                        else
                        {
                            foreach (DictionaryEntry item in reader.AcroFields.Fields)
                            {
                                // setfflags adds the read-only bit to each field's existing flags
                                // without clearing the others.
                                stamp.AcroFields.SetFieldProperty(item.Key as string, "setfflags", PdfFormField.FF_READ_ONLY, null);
                            }
                        }
                        // The stamper must be closed before ToArray, because closing writes the
                        // rest of the output. The reader is closed before the file it was opened
                        // from is overwritten.
                        stamp.Close();
                        reader.Close();
                        File.WriteAllBytes(this.currentPDFPath, outStream.ToArray());
                    }
                }
            }
        }


        /// <summary>
        /// Saves the supplied XML markup with the attributes that represent the current class.
        /// </summary>
        /// <param name="pXMLMarkup">the XML markup to store the properties of the current PDF field reading activity</param>
        public override void SaveProperties(IBPXMLMarkup pXMLMarkup)
        {
        }

        /// <summary>
        /// Sets the supplied PDF fields' tokens based on information in context
        /// </summary>
        /// <param name="context">The context to resolve tokens from</param> 
        /// <param name="fields">The PDF fields whose tokens are being resolved</param>
        private void ResolveAllTokens(IBPContext context, PDFFieldProxyCollection fields)
        {
            fields.ResolveTokens(context, this);

            // Only called from Process at document level, so context.Document is not null here. A
            // group value that resolves to several values gives one entry for each.
            BPTokenResolver tokenResolver = new BPTokenResolver(context.Document.GetTokenManager());
            foreach (PDFFieldGroup fieldGroup in this.options.PDFGroups)
            {
                fieldGroup.Values = new List<string>(tokenResolver.ResolveTokensToArray(fieldGroup.Value));
            }
        }

        internal string ResolveToken(IBPContext context, string input)
        {
            return this.ResolveTokens(context, input);
        }

        /// <summary>
        /// Creates all tokens for the ReadPDF process
        /// </summary>
        /// <param name="fields">The PDFFields that contain information for data read from PDF fields</param>
        /// <param name="tokenManager">The token manager</param>
        private void CreateAllTokens(PDFFieldProxyCollection fields, IBPTokenManager tokenManager)
        {
            // PDFMatch is always reported. Field tokens are reported only when the PDF matched.
            this.addTokenMessages = true;
            this.AddToken(tokenManager, PDFUtility.PDFMatchTokenName, fields.IsMatched, BPTokenDataType.bptdtBool, BPTokenType.bpttPredefined);

            this.addTokenMessages = fields.IsMatched;
            fields.SetTokens(tokenManager, this);

            foreach (PDFFieldGroup group in this.options.PDFGroups)
            {
                this.CreateGroupToken(tokenManager, fields, group);
            }
        }


        /// <summary>
        /// Create a new token. Uses Name as the token name and Value as the token value.
        /// Malformed characters in the token Name will be removed automatically.
        /// </summary>
        /// <param name="name">Name of the token</param>
        /// <param name="value">Value of the token</param>
        /// <param name="tokenType">Type of the tokne</param>
        /// <returns>The new token</returns>
        protected override IBPToken CreateToken(string name, object value, BPTokenDataType tokenType)
        {
            // Every token created while a cache exists is recorded so that page-level runs can
            // replay it.
            IBPToken token = base.CreateToken(name, value, tokenType);
            if (this.cachedTokens != null)
            {
                this.cachedTokens.Add(token);
            }

            if (this.addTokenMessages)
            {
                this.PrintMessage(string.Format(Resources.TokenMessageFormat, name, value), this.statusMessages, BPStatusMessageType.bpsmtProcessedInfo);
            }
            return token;
        }

        /// <summary>
        /// Create a new token. Uses Name as the token name and Value as the token value.
        /// Malformed characters in the token Name will be removed automatically.
        /// </summary>
        /// <param name="name">Name of the token</param>
        /// <param name="value">Value of the token</param>
        /// <param name="tokenType">Type of the tokne</param>
        /// <returns>The new token</returns>
        protected override IBPToken CreateToken(string name, string value, BPTokenDataType tokenType)
        {
            IBPToken token = base.CreateToken(name, value, tokenType);
            if (this.cachedTokens != null)
            {
                this.cachedTokens.Add(token);
            }

            if (this.addTokenMessages)
            {
                this.PrintMessage(string.Format(Resources.TokenMessageFormat, name, value), this.statusMessages, BPStatusMessageType.bpsmtProcessedInfo);
            }
            return token;
        }

        /// <summary>
        /// Creates the tokens for the given group, reading the given fields
        /// </summary>
        /// <param name="tokenManager">The token manager to create & add tokens to</param>
        /// <param name="fields">The PDF field values to fill when the group token is added, if it's true</param>
        /// <param name="group">The PDF field group to fill with info from the fields, and tokenize</param>
        private void CreateGroupToken(IBPTokenManager tokenManager, PDFFieldProxyCollection fields, PDFFieldGroup group)
        {
            List<object> values;

            // An unmatched PDF, or a group that was never extracted, gives one empty value rather
            // than none.
            if (!fields.IsMatched || group.Results == null)
            {
                values = new List<object>() { string.Empty }; //Adds a token with no value (to be identified as a token with space, otherwise the token name is added)
            }
            else
            {
                values = new List<object>(group.Results.Count);

                foreach (PDFFieldProxy field in group.Results)
                {
                    object value = field.FieldData;	 // for select single, you can get the default value even if the field is not selected.                    
                    if (value == null)
                    {
                        // Null data becomes an empty string so that positions in the token line up
                        // with the group's results.
                        values.Add(string.Empty);
                    }
                    else
                    {
                        values.Add(value);
                    }
                }


            }
            this.AddMVToken(tokenManager, group.Name, values);
        }

        internal IBPToken AddMVToken(IBPTokenManager tokenManager, string name, List<object> value)
        {
            return this.AddToken(tokenManager, name, value.ToArray(), BPTokenDataType.bptdtString, BPTokenType.bpttUser);	// BPTokenType.bpttMultiValue doesn't work
        }

        internal IBPToken CreateToken(IBPTokenManager tokenManager, string name, object value)
        {
            return base.AddToken(tokenManager, name, value);
        }

        private bool ExtractGroupFields(PDFFieldGroup group, PDFFieldCollection fields, out List<KeyValuePair<int, PDFField>> results, IBPStatusMessages messages)
        {
            results = new List<KeyValuePair<int, PDFField>>();
            try
            {
                // An invalid pattern throws here. The catch below reports it and returns false,
                // which leaves Results empty, so the group token carries no values.
                Regex expression = new Regex(group.Regex);
                string lastErrorMessage = null;

                // Group 0, the whole match, is always counted. Indexing is therefore used only
                // when the pattern has a capture group; for example, Item(\d+) gives two group
                // numbers.
                bool useIndex = expression.GetGroupNumbers().Length > 1;
                if (!useIndex)
                {
                    this.PrintErrorMessage(messages, group.Name, string.Empty, string.Empty, PDFFieldResult.NoIndex, true);
                }

                foreach (PDFField field in fields)
                {
                    if (group.IsGlobal
                        || (group.Page == field.Page))
                    {
                        // Matches against the caption, not the field name.
                        Match match = expression.Match(field.Caption);
                        if (match.Success)
                        {
                            int index = -1;
                            if (useIndex)
                            {
                                // The index comes from the first capture group that parses as a
                                // non-negative integer. For example, Line(\d+) on the caption
                                // Line3 gives 3.
                                for (int i = 1; i < match.Groups.Count; i++)
                                {
                                    if (int.TryParse(match.Groups[i].Value, out index))
                                    {
                                        if (index >= 0)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            index = -1;
                                        }
                                    }
                                    else
                                    {
                                        index = -1;
                                    }
                                }

                                // The first bad index only records its message. A second one
                                // prints that first message and switches the group to page and tab
                                // order. A field with a bad index is still kept, keyed -1.
                                if (index == -1)
                                {
                                    if (lastErrorMessage == null)
                                    {
                                        lastErrorMessage = this.MakeErrorMessage(group.Name, field.Caption, match.Value, PDFFieldResult.InvalidIndex);
                                    }
                                    else
                                    {
                                        //only report one of these per group per field (slow on large numbers)
                                        this.PrintMessage(lastErrorMessage, messages, BPStatusMessageType.bpsmtWarning);
                                        useIndex = false;
                                    }
                                }
                                else if (results.FindIndex(x => x.Key == index) != -1)
                                {
                                    // A repeated index is reported, and the whole group falls back
                                    // to page and tab order. This field is keyed -1.
                                    this.PrintErrorMessage(messages, group.Name, field.Caption, match.Value, PDFFieldResult.DuplicateIndex, true);
                                    index = -1;
                                    useIndex = false;
                                }
                            }

                            results.Add(new KeyValuePair<int, PDFField>(index, field));
                        }
                    }
                }

                // While indexing is on, at most one key is -1 and the rest are distinct, so the
                // order is fully defined even though List.Sort is unstable.
                if (useIndex)
                {
                    results.Sort(delegate (KeyValuePair<int, PDFField> firstPair, KeyValuePair<int, PDFField> nextPair)
                    {
                        return firstPair.Key.CompareTo(nextPair.Key);
                    });
                }
                else
                {
                    // Sorts by page, then by tab order. Fields that are equal in both may come out
                    // in either order.
                    results.Sort(delegate (KeyValuePair<int, PDFField> firstPair, KeyValuePair<int, PDFField> nextPair)
                    {
                        int pageOrder = firstPair.Value.Page.CompareTo(nextPair.Value.Page);
                        if (pageOrder == 0)
                        {
                            return firstPair.Value.TabOrder.CompareTo(nextPair.Value.TabOrder);
                        }
                        else
                        {
                            return pageOrder;
                        }
                    });
                }

                return true;
            }
            catch (Exception ex)
            {
                this.PrintErrorMessage(messages, group.Name, string.Empty, ex.Message, PDFFieldResult.InvalidRegEx, true);
                return false;
            }
        }

        private void PrintErrorMessage(IBPStatusMessages messages, string fieldName, string value, PDFFieldResult errorType, bool isWarning)
        {
            this.PrintErrorMessage(messages, null, fieldName, value, errorType, isWarning);
        }

        private void PrintErrorMessage(IBPStatusMessages messages, string groupName, string fieldName, string value, PDFFieldResult errorType, bool isWarning)
        {
            string errorMessage = this.MakeErrorMessage(groupName, fieldName, value, errorType);

            // isWarning chooses a warning; otherwise a failure-info message is printed.
            this.PrintMessage(errorMessage, messages, isWarning ? BPStatusMessageType.bpsmtWarning : BPStatusMessageType.bpsmtFailureInfo);
        }

        private string MakeErrorMessage(string groupName, string fieldName, string value, PDFFieldResult errorType)
        {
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

            // Any other result type gives an empty message.
            return string.Empty;
        }
    }
}
