using System;
using System.Collections.Generic;

namespace Obnevio.QuickFields.Connection
{
    /// <summary>
    /// Plain settings bag with no defaults beyond the language ones: every flag starts false, every
    /// string and list starts null.
    /// </summary>
    public class CreateDocumentOptions
    {
        /// <summary>
        /// ReplaceExisting
        /// </summary>
        public bool ReplaceExisting { get; set;}
        /// <summary>
        /// ValidateFolder
        /// </summary>
        public bool ValidateFolder { get; set;}
        /// <summary>
        /// AutoRename
        /// </summary>
        public bool AutoRename { get; set;}
        /// <summary>
        /// VersionNewDocument
        /// </summary>
        public bool VersionNewDocument { get; set;}
        /// <summary>
        /// Version
        /// </summary>
        public bool Version { get; set;}
        /// <summary>
        /// VersionComment
        /// </summary>
        public string VersionComment { get; set;}
        /// <summary>
        /// DocumentLinkSource
        /// </summary>
        public string DocumentLinkSource { get; set;}
        /// <summary>
        /// DocumentLinkTarget
        /// </summary>
        public string DocumentLinkTarget { get; set;}
        /// <summary>
        /// IsReverseDocumentLink
        /// </summary>
        public bool IsReverseDocumentLink { get; set;}
        /// <summary>
        /// StorePages
        /// </summary>
        public bool StorePages { get; set;}
        /// <summary>
        /// PageMergeAction
        /// </summary>
        public PageMergeAction PageMergeAction { get; set;}
        /// <summary>
        /// StorePageImage
        /// </summary>
        public bool StorePageImage { get; set;}
        /// <summary>
        /// StorePageText
        /// </summary>
        public bool StorePageText { get; set;}
        /// <summary>
        /// StorePageAnnotations
        /// </summary>
        public bool StorePageAnnotations { get; set;}
        /// <summary>
        /// PageRange
        /// </summary>
        public string PageRange { get; set;}
        /// <summary>
        /// UseDefaultUpdatePageOptions
        /// </summary>
        public bool UseDefaultUpdatePageOptions { get; set;}

        /// <summary>
        /// PreserveTemplate
        /// </summary>
        public bool PreserveTemplate { get; set;}

        /// <summary>
        /// AddIndependentFields
        /// </summary>
        public bool AddIndependentFields { get; set;}

        /// <summary>
        /// UseDefaultMetadataUpdateOptions
        /// </summary>
        public bool UseDefaultMetadataUpdateOptions { get; set;}

        /// <summary>
        /// Applies to every single-value field unless the field's name appears in
        /// SingleValueFieldOverwriteExceptions.
        /// </summary>
        public FieldOverwriteOption SingleValueFieldOverwriteOption { get; set; }
        public FieldOverwriteOption MultiValueFieldOverwriteOption { get; set; }

        /// <summary>
        /// Null until a caller assigns a list, so readers must allow for null as well as empty.
        /// </summary>
        public IList<FieldOverwriteException> SingleValueFieldOverwriteExceptions { get; set; }
        public IList<FieldOverwriteException> MultiValueFieldOverwriteExceptions { get; set; }

        /// <summary>
        /// Pairs one field name with the overwrite option to use for that field in place of the
        /// general one.
        /// </summary>
        public class FieldOverwriteException
        {
            public string Name { get; set; }
            public FieldOverwriteOption FieldOverwriteOption { get; set; }
        }
    }
}
