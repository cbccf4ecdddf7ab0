/*
 * Holds compile-time string constants for field and metadata keys, status values, format keys,
 * token text and product labels used by the repository-access code; BriviZo's LFDS login reads
 * ProductName from here.
 */
namespace Obnevio.QuickFields.RepositoryAccess
{
    /// <summary>
    /// Has only const members, so it is used through the class name and never needs an instance.
    /// </summary>
    internal sealed class SR
    {
        public const string Version = "Version";
        public const string LabelsField = "labels";
        public const string NameField = "name";
        public const string PathField = "path";
        public const string BatchIdField = "batchid";
        public const string DocumentClassesField = "documentclasses";
        public const string DocumentClassIdsField = "documentclassids";
        public const string SessionField = "session";
        public const string SessionIdField = "sessionid";
        public const string CreatorIdField = "creatorid";
        public const string StatusField = "status";
        public const string ReviewersField = "reviewers";
        /// <summary>
        /// TemplateField, TemplateMetadata and LfKeyTemplate all hold "template", so a lookup by
        /// value cannot tell them apart.
        /// </summary>
        public const string TemplateField = "template";
        public const string VolumeField = "volume";
        public const string ServiceIdField = "serviceid";
        /// <summary>
        /// FieldsMetadata and LfKeyFields share "fields", as TagsMetadata and LfKeyTags share
        /// "tags".
        /// </summary>
        public const string FieldsMetadata = "fields";
        public const string TagsMetadata = "tags";
        public const string TemplateMetadata = "template";
        public const string PendingStatus = "Pending";
        public const string ApprovedStatus = "Approved";
        public const string GeneralCategory = "General";
        public const string ControllerCategory = "Controller";
        public const string LogTitle = "Quick Fields Server";
        public const string LfKeyTemplateFields = "templatefields";
        public const string LfKeyTemplate = "template";
        public const string LfKeyTemplates = "templates";
        public const string LfKeyField = "field";
        public const string LfKeyFields = "fields";
        public const string LfKeyTags = "tags";
        public const string LfKeyTag = "tag";
        public const string LfKeyStamps = "stamps";
        public const string LfKeyStamp = "stamp";
        public const string FormatKeyType = "formattype";
        public const string FormatKeyPattern = "pattern";
        public const string FormatKeyValue = "value";
        /// <summary>
        /// Holds the text "0", not a number.
        /// </summary>
        public const string Zero = "0";
        public const string IdToken = "%(id)";
        public const string NameToken = "%(name)";
        public const string NullFieldValuePlaceHolder = "<qfNullValue>";
        /// <summary>
        /// BriviZo passes this as the source application to LFDSCacheHelper.GetLfdsStsUri, so
        /// changing it changes that call's argument.
        /// </summary>
        public const string ProductName = "Obnevio Quick Fields";

    }
}
