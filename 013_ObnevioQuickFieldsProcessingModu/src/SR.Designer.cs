namespace Obnevio.QuickFields.ProcessingModule {
    
    internal static class SR {
        
        public const string SystemTokenFormat = "_{0}_";
        
        public const string SystemFieldTokenFormat = "_Field.{0}_";
        
        public const string SystemTagTokenFormat = "_Tag.{0}_";
        
        public const string SystemDocumentNameToken = "DocumentName";

        public const string SystemDocumentClassToken = "_DocumentClass_";
        
        public const string SystemFolderToken = "_Folder_";
        
        public const string SystemVolumeToken = "_Volume_";
        
        public const string SystemUpdateIdToken = "_UpdateId_";
        
        public const string SystemBatchIdToken = "_BatchId_";
        
        public const string SystemTemplateToken = "_Template_";

        public const string SystemNeedsReviewToken = "_NeedsReview_";
        
        public const string SystemNeedsAdditionalReviewToken = "_NeedsAdditionalReview_";
    }
}
