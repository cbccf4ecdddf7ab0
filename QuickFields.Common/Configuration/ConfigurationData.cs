using System;

namespace Obnevio.QuickFields.Configuration
{
    /// <summary>
    /// The loaded data of a configuration item.
    /// </summary>
    public class ConfigurationData
    {
        public ConfigurationData(ConfigurationItem configuration)
        {
            Configuration = configuration;
        }

        /// <summary>
        /// The item this data was loaded from.
        /// </summary>
        public ConfigurationItem Configuration { get; set; }

        public virtual string ID
        {
            get { return Configuration?.ID; }
        }

        /// <summary>
        /// The name; the item's name unless set.
        /// </summary>
        public string Name
        {
            get { return name ?? Configuration?.Name; }
            set { name = value; }
        }

        private string name;
    }

    /// <summary>
    /// Where documents go when they are finished: kept in the local store for review (Local), or
    /// stored in the repository at once (Immediate).
    /// </summary>
    public class StorageMethod
    {
        public enum StorageType
        {
            Local,
            Immediate
        }

        public StorageType Type { get; set; }
    }

    /// <summary>
    /// A variable of a session kept between runs (for example the document count); with a document
    /// class name it belongs to that class.
    /// </summary>
    [Serializable]
    public class SessionVariable
    {
        public SessionVariable()
        {
        }

        public SessionVariable(string name, string value, string documentClass)
        {
            Name = name;
            Value = value;
            DocumentClass = documentClass;
        }

        public string Name { get; set; }

        public string Value { get; set; }

        public string DocumentClass { get; set; }
    }

    /// <summary>
    /// Review state of a document. Unmarked (= NeedsReview) waits for the current user's review,
    /// Marked is reviewed; NeedsAdditionalReview waits for other reviewers.
    /// </summary>
    [Flags]
    public enum DocumentReviewState
    {
        Unreviewed = 0,
        ReadyForExport = Unreviewed,
        Unmarked = 1,
        NeedsReview = Unmarked,
        Marked = 2,
        NeedsAdditionalReview = 4,
        StoreFailed = 8
    }

    public enum FieldType
    {
        None,
        String,
        Text = String,
        Number,
        Short,
        ShortInteger = Short,
        Long,
        LongInteger = Long,
        Date,
        Time,
        DateTime,
        List,
        Boolean,
        Blob,
        Binary = Blob
    }
}
