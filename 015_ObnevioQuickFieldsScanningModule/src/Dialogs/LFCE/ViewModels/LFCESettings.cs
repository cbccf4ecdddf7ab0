/*
 * Plain property bag holding connection, search, retrieval, PDF-import, limit and post-processing
 * options. Only the constructor has logic: it sets six string properties to empty, so those read
 * as empty rather than null. Other strings such as Server, Repository, UserName, SamlToken,
 * SessionKey and PostProcessingXML start null, numbers start at zero and flags start at false.
 */
using System.Security;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels
{
  public class LFCESettings
  {
    public string Server { get; set; }
    public string Repository { get; set; }
    public string UserName { get; set; }
    /// <summary>
    /// Stored as a SecureString rather than a string; null is allowed and is the starting value.
    /// </summary>
    public SecureString Password { get; set; }
    public bool UseSSL { get; set; }
    public bool SaveLogin { get; set; }
    public bool UseCloud { get; set; }
    public bool UseLFDS { get; set; }
    public string SamlToken { get; set; }
    public string SessionKey { get; set; }
    /// <summary>
    /// Search options; the integer settings have no range checks here and start at zero.
    /// </summary>
    public string SearchText { get; set; }
    public int SearchFuzzyWordPercent { get; set; }
    public int SearchFuzzyNumLetters{ get; set; }
    public bool SearchEnableStemming { get; set; }
    public int SearchComparisonCollation { get; set; }
    /// <summary>
    /// Basic search options; the path, document, template and both XML text properties are set to
    /// empty by the constructor.
    /// </summary>
    public bool BasicRetrieveDocument { get; set; }
    public bool BasicRetrieveEDocument { get; set; }
    public bool BasicRetrieveDocumentShortcut { get; set; }
    public bool BasicRetrieveEDocumentShortcut { get; set; }
    public bool BasicUsePathFilter { get; set; }
    public string BasicSearchPath { get; set; }
    public string BasicSearchDocument { get; set; }
    public bool BasicIncludeSubfolders { get; set; }
    public string BasicRetrievalTemplate { get; set; }
    public bool BasicIgnoreTemplateFilter { get; set; }
    public bool BasicIgnoreFieldsFilter { get; set; }
    public bool BasicIgnoreTagsFilter { get; set; }
    public bool BasicRetrieveNoTemplateFilter { get; set; }
    public string BasicFieldsXml { get; set; }
    public string BasicTagsXml { get; set; }
    /// <summary>
    /// Retrieval flags, all false until set; this class does not enforce any link between them.
    /// </summary>
    public bool RetainDocumentStructure { get; set; }
    public bool RetrieveEDocumentFile { get; set; }
    public bool RetrieveImages { get; set; }
    public bool RetrieveText { get; set; }
    public bool RetrieveAnnotations { get; set; }
    public bool RetrieveFields { get; set; }
    public bool RetrieveTags { get; set; }
    public bool RetrieveRotation { get; set; }
    /// <summary>
    /// PDF import options; ImportPDFCustomDPI starts at zero, and nothing here checks it against
    /// ImportPDFUseCustomDPI.
    /// </summary>
    public bool ImportPDF { get; set; }
    public bool ImportPDFText { get; set; }
    public bool FlattenPDF { get; set; }
    public bool ImportPDFEDocument { get; set; }
    public bool ImportPDFImages { get; set; }
    public bool ImportPDFMonoImages { get; set; }
    public bool ImportPDFAnnotations { get; set; }
    public bool ImportPDFOverwritePages { get; set; }
    public bool ImportPDFUseCustomDPI { get; set; }
    public int ImportPDFCustomDPI { get; set; }
    /// <summary>
    /// Limits start at zero; this class gives zero no special meaning.
    /// </summary>
    public int QueueLimit { get; set; }
    public int DocumentLimit { get; set; }
    public int PageLimit { get; set; }
    /// <summary>
    /// Post-processing flags for removing, moving and tagging four kinds of item, plus a deletion
    /// confirmation flag, all false by default.
    /// </summary>
    public bool ConfirmDeletion { get; set; }
    public bool RemoveDocuments { get; set; }
    public bool RemoveEDocuments { get; set; }
    public bool RemoveDocumentShortcuts { get; set; }
    public bool RemoveEDocumentShortcuts { get; set; }
    public bool MoveDocuments { get; set; }
    public bool MoveEDocuments { get; set; }
    public bool MoveDocumentShortcuts { get; set; }
    public bool MoveEDocumentShortcuts { get; set; }
    public bool TagDocuments { get; set; }
    public bool TagEDocuments { get; set; }
    public bool TagDocumentShortcuts { get; set; }
    public bool TagEDocumentShortcuts { get; set; }
    public string PostProcessingXML { get; set; }
    public LFCESettings()
    {
      this.BasicFieldsXml = string.Empty;
      this.BasicTagsXml = string.Empty;
      this.BasicSearchDocument = string.Empty;
      this.BasicSearchPath = string.Empty;
      this.BasicRetrievalTemplate = string.Empty;
      this.SearchText = string.Empty;
    }
  }
}
