//------------------------------------------------------------------------------
// Strongly-typed resource class of the scanning module: the texts of Resources.resx.
//------------------------------------------------------------------------------

namespace Obnevio.QuickFields.ScanningModule
{
    using System;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("Obnevio.QuickFields.ScanningModule.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all resource lookups.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ErrorIcon
        {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ErrorIcon", resourceCulture))); }
        }

        /// <summary>
        ///   Looks up a localized string similar to All files.
        /// </summary>
        internal static string AllFilesFilter
        {
            get { return ResourceManager.GetString("AllFilesFilter", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Choose the document classes to scan with..
        /// </summary>
        internal static string ChooseDocumentClasses_Instructions
        {
            get { return ResourceManager.GetString("ChooseDocumentClasses_Instructions", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Choose Document Classes.
        /// </summary>
        internal static string ChooseDocumentClasses_Title
        {
            get { return ResourceManager.GetString("ChooseDocumentClasses_Title", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Custom ({0}).
        /// </summary>
        internal static string CustomFilter
        {
            get { return ResourceManager.GetString("CustomFilter", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Image files.
        /// </summary>
        internal static string ImageFilesFilter
        {
            get { return ResourceManager.GetString("ImageFilesFilter", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The scan engine type is not supported..
        /// </summary>
        internal static string InvalidScanEngine
        {
            get { return ResourceManager.GetString("InvalidScanEngine", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to All documents and document shortcuts.
        /// </summary>
        internal static string LFCE_AllDocsDocShortcuts
        {
            get { return ResourceManager.GetString("LFCE_AllDocsDocShortcuts", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to All documents and electronic document shortcuts.
        /// </summary>
        internal static string LFCE_AllDocsEDocShortcuts
        {
            get { return ResourceManager.GetString("LFCE_AllDocsEDocShortcuts", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to All documents.
        /// </summary>
        internal static string LFCE_AllDocuments
        {
            get { return ResourceManager.GetString("LFCE_AllDocuments", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to All shortcuts.
        /// </summary>
        internal static string LFCE_AllShortcuts
        {
            get { return ResourceManager.GetString("LFCE_AllShortcuts", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to All documents and all shortcuts.
        /// </summary>
        internal static string LFCE_AllShortcutsAllDocuments
        {
            get { return ResourceManager.GetString("LFCE_AllShortcutsAllDocuments", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Documents and all shortcuts.
        /// </summary>
        internal static string LFCE_AllShortcutsDocuments
        {
            get { return ResourceManager.GetString("LFCE_AllShortcutsDocuments", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Electronic documents and all shortcuts.
        /// </summary>
        internal static string LFCE_AllShortcutsEDocs
        {
            get { return ResourceManager.GetString("LFCE_AllShortcutsEDocs", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Choose the repository to retrieve documents from and sign in to it..
        /// </summary>
        internal static string LFCE_Connection_Desc
        {
            get { return ResourceManager.GetString("LFCE_Connection_Desc", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Choose which parts of the retrieved documents to bring into the client..
        /// </summary>
        internal static string LFCE_DocumentContent_Desc
        {
            get { return ResourceManager.GetString("LFCE_DocumentContent_Desc", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Document shortcuts.
        /// </summary>
        internal static string LFCE_DocumentShortcuts
        {
            get { return ResourceManager.GetString("LFCE_DocumentShortcuts", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Documents.
        /// </summary>
        internal static string LFCE_Documents
        {
            get { return ResourceManager.GetString("LFCE_Documents", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Documents and electronic document shortcuts.
        /// </summary>
        internal static string LFCE_DocumentsEDocumentShortcuts
        {
            get { return ResourceManager.GetString("LFCE_DocumentsEDocumentShortcuts", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Documents and document shortcuts.
        /// </summary>
        internal static string LFCE_DocumentsShortcuts
        {
            get { return ResourceManager.GetString("LFCE_DocumentsShortcuts", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Electronic document shortcuts.
        /// </summary>
        internal static string LFCE_EDocumentShortcuts
        {
            get { return ResourceManager.GetString("LFCE_EDocumentShortcuts", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Electronic documents.
        /// </summary>
        internal static string LFCE_EDocuments
        {
            get { return ResourceManager.GetString("LFCE_EDocuments", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Electronic documents and document shortcuts.
        /// </summary>
        internal static string LFCE_EDocumentsDocumentShortcuts
        {
            get { return ResourceManager.GetString("LFCE_EDocumentsDocumentShortcuts", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Electronic documents and electronic document shortcuts.
        /// </summary>
        internal static string LFCE_EDocumentsShortcuts
        {
            get { return ResourceManager.GetString("LFCE_EDocumentsShortcuts", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connection.
        /// </summary>
        internal static string LFCE_NavConnection
        {
            get { return ResourceManager.GetString("LFCE_NavConnection", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Document Content.
        /// </summary>
        internal static string LFCE_NavDocContent
        {
            get { return ResourceManager.GetString("LFCE_NavDocContent", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Post-Processing.
        /// </summary>
        internal static string LFCE_NavPostProcessing
        {
            get { return ResourceManager.GetString("LFCE_NavPostProcessing", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Retrieval Limits.
        /// </summary>
        internal static string LFCE_NavRetrievalLimits
        {
            get { return ResourceManager.GetString("LFCE_NavRetrievalLimits", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Retrieve Entries.
        /// </summary>
        internal static string LFCE_NavRetrieve
        {
            get { return ResourceManager.GetString("LFCE_NavRetrieve", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Choose what happens to the entries in the repository after they are retrieved..
        /// </summary>
        internal static string LFCE_PostProcessing_Desc
        {
            get { return ResourceManager.GetString("LFCE_PostProcessing_Desc", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Limit how many entries are retrieved..
        /// </summary>
        internal static string LFCE_RetrievalLimits_Desc
        {
            get { return ResourceManager.GetString("LFCE_RetrievalLimits_Desc", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Choose which entries to retrieve from the repository..
        /// </summary>
        internal static string LFCE_Retrieval_Desc
        {
            get { return ResourceManager.GetString("LFCE_Retrieval_Desc", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Token Binding.
        /// </summary>
        internal static string LFCE_TokenBindingDialog
        {
            get { return ResourceManager.GetString("LFCE_TokenBindingDialog", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The tokens of {0} could not be loaded: {1}.
        /// </summary>
        internal static string LFCE_TokenBindingDialog_DelayLoadTokensFailed
        {
            get { return ResourceManager.GetString("LFCE_TokenBindingDialog_DelayLoadTokensFailed", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hide Testing.
        /// </summary>
        internal static string LFCE_TokenBindingDialog_HideTest
        {
            get { return ResourceManager.GetString("LFCE_TokenBindingDialog_HideTest", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Multiple tokens are selected..
        /// </summary>
        internal static string LFCE_TokenBindingDialog_MultipleTokens
        {
            get { return ResourceManager.GetString("LFCE_TokenBindingDialog_MultipleTokens", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to No token is selected..
        /// </summary>
        internal static string LFCE_TokenBindingDialog_NoTokens
        {
            get { return ResourceManager.GetString("LFCE_TokenBindingDialog_NoTokens", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show Testing.
        /// </summary>
        internal static string LFCE_TokenBindingDialog_ShowTest
        {
            get { return ResourceManager.GetString("LFCE_TokenBindingDialog_ShowTest", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Computer Name.
        /// </summary>
        internal static string LFCE_Token_ComputerName
        {
            get { return ResourceManager.GetString("LFCE_Token_ComputerName", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Date.
        /// </summary>
        internal static string LFCE_Token_Date
        {
            get { return ResourceManager.GetString("LFCE_Token_Date", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Date Time.
        /// </summary>
        internal static string LFCE_Token_DateTime
        {
            get { return ResourceManager.GetString("LFCE_Token_DateTime", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        internal static string LFCE_Token_Name
        {
            get { return ResourceManager.GetString("LFCE_Token_Name", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Path.
        /// </summary>
        internal static string LFCE_Token_Path
        {
            get { return ResourceManager.GetString("LFCE_Token_Path", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Source Path.
        /// </summary>
        internal static string LFCE_Token_Source
        {
            get { return ResourceManager.GetString("LFCE_Token_Source", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Template Name.
        /// </summary>
        internal static string LFCE_Token_TemplateName
        {
            get { return ResourceManager.GetString("LFCE_Token_TemplateName", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Time.
        /// </summary>
        internal static string LFCE_Token_Time
        {
            get { return ResourceManager.GetString("LFCE_Token_Time", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Username.
        /// </summary>
        internal static string LFCE_Token_Username
        {
            get { return ResourceManager.GetString("LFCE_Token_Username", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to (No template assigned).
        /// </summary>
        internal static string NoTemplateAssigned
        {
            get { return ResourceManager.GetString("NoTemplateAssigned", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Office files.
        /// </summary>
        internal static string OfficeFilesFilter
        {
            get { return ResourceManager.GetString("OfficeFilesFilter", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to PDF files.
        /// </summary>
        internal static string PDFFilesFilter
        {
            get { return ResourceManager.GetString("PDFFilesFilter", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Configuration Modified.
        /// </summary>
        internal static string Prompt_ConfigurationModified
        {
            get { return ResourceManager.GetString("Prompt_ConfigurationModified", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Discard the pages that are not processed yet?.
        /// </summary>
        internal static string Prompt_DiscardPagesOnStop
        {
            get { return ResourceManager.GetString("Prompt_DiscardPagesOnStop", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stop Scanning.
        /// </summary>
        internal static string Prompt_StopScanning
        {
            get { return ResourceManager.GetString("Prompt_StopScanning", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The configuration was modified on the server. Update it before scanning?.
        /// </summary>
        internal static string Prompt_UpdateConfiguration
        {
            get { return ResourceManager.GetString("Prompt_UpdateConfiguration", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change configuration.
        /// </summary>
        internal static string ScanItem_ChangeConfiguration
        {
            get { return ResourceManager.GetString("ScanItem_ChangeConfiguration", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Choose document classes....
        /// </summary>
        internal static string ScanItem_ChooseDocumentClasses
        {
            get { return ResourceManager.GetString("ScanItem_ChooseDocumentClasses", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Current configuration.
        /// </summary>
        internal static string ScanItem_CurrentConfiguration
        {
            get { return ResourceManager.GetString("ScanItem_CurrentConfiguration", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Document classes.
        /// </summary>
        internal static string ScanItem_DocumentClasses
        {
            get { return ResourceManager.GetString("ScanItem_DocumentClasses", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} more....
        /// </summary>
        internal static string ScanItem_DocumentClasses_Remaining
        {
            get { return ResourceManager.GetString("ScanItem_DocumentClasses_Remaining", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The document classes could not be retrieved..
        /// </summary>
        internal static string ScanItem_ErrorGettingDocumentClasses
        {
            get { return ResourceManager.GetString("ScanItem_ErrorGettingDocumentClasses", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Original configuration.
        /// </summary>
        internal static string ScanItem_OriginalConfiguration
        {
            get { return ResourceManager.GetString("ScanItem_OriginalConfiguration", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Recent items.
        /// </summary>
        internal static string ScanItem_RecentItems
        {
            get { return ResourceManager.GetString("ScanItem_RecentItems", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The session was not found..
        /// </summary>
        internal static string ScanItem_SessionNotFound
        {
            get { return ResourceManager.GetString("ScanItem_SessionNotFound", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The PDF file cannot be discarded when neither its images nor its text are imported..
        /// </summary>
        internal static string UCPage_DocContent_PDFCannotBeDiscarded
        {
            get { return ResourceManager.GetString("UCPage_DocContent_PDFCannotBeDiscarded", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The PDF file must be discarded when it is imported as pages..
        /// </summary>
        internal static string UCPage_DocContent_PDFMustBeDiscarded
        {
            get { return ResourceManager.GetString("UCPage_DocContent_PDFMustBeDiscarded", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The file types {0} are already in another list. Add them to this list anyway?.
        /// </summary>
        internal static string UC_Filter_DuplicateExtensions
        {
            get { return ResourceManager.GetString("UC_Filter_DuplicateExtensions", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The file types {0} are already in a default list..
        /// </summary>
        internal static string UC_Filter_DuplicateExtensionsIsDefault
        {
            get { return ResourceManager.GetString("UC_Filter_DuplicateExtensionsIsDefault", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Duplicate File Types.
        /// </summary>
        internal static string UC_Filter_DuplicateExtensionsTitle
        {
            get { return ResourceManager.GetString("UC_Filter_DuplicateExtensionsTitle", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to A file type list named "{0}" already exists..
        /// </summary>
        internal static string UC_Filter_DuplicateName
        {
            get { return ResourceManager.GetString("UC_Filter_DuplicateName", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Edit File Type List.
        /// </summary>
        internal static string UC_Filter_EditFileTypeList
        {
            get { return ResourceManager.GetString("UC_Filter_EditFileTypeList", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Choose the folder to import files from..
        /// </summary>
        internal static string UC_Filter_FolderBrowserInstructions
        {
            get { return ResourceManager.GetString("UC_Filter_FolderBrowserInstructions", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Enter a name for the file type list..
        /// </summary>
        internal static string UC_Filter_NameIsBlank
        {
            get { return ResourceManager.GetString("UC_Filter_NameIsBlank", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Enter a path..
        /// </summary>
        internal static string UC_PathIsBlank
        {
            get { return ResourceManager.GetString("UC_PathIsBlank", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Choose the folder to move imported files to..
        /// </summary>
        internal static string UC_PostProcessing_FolderBrowserInstructions
        {
            get { return ResourceManager.GetString("UC_PostProcessing_FolderBrowserInstructions", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Choose the folder to import files from..
        /// </summary>
        internal static string UniversalCapture_BrowseDesc
        {
            get { return ResourceManager.GetString("UniversalCapture_BrowseDesc", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The file type is not valid. Enter file types such as *.tif..
        /// </summary>
        internal static string UniversalCapture_InvalidFileType
        {
            get { return ResourceManager.GetString("UniversalCapture_InvalidFileType", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The folder {0} does not exist. Create it?.
        /// </summary>
        internal static string UniversalCapture_NewMoveFilesPath
        {
            get { return ResourceManager.GetString("UniversalCapture_NewMoveFilesPath", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The folder {0} does not exist. Create it?.
        /// </summary>
        internal static string UniversalCapture_NewSearchPath
        {
            get { return ResourceManager.GetString("UniversalCapture_NewSearchPath", resourceCulture); }
        }
    }
}
