namespace Obnevio.QuickFields.Runtime
{
    /// <summary>
    /// A named value set on a runtime item, with the scope flags the process engine uses.
    /// </summary>
    public class RuntimeToken
    {
        public RuntimeToken(string name, object value, bool isDocumentToken, bool isAggregate, bool isProcessToken, bool isHiddenToken, string documentClass)
            : this(name, value, isDocumentToken, isAggregate, isProcessToken, isHiddenToken, documentClass, false)
        {
        }

        public RuntimeToken(string name, object value, bool isDocumentToken, bool isAggregate, bool isProcessToken, bool isHiddenToken, string documentClass, bool isUnverified)
        {
            Name = name;
            Value = value;
            IsDocumentToken = isDocumentToken;
            IsAggregatedToken = isAggregate;
            IsProcessToken = isProcessToken;
            IsHiddenToken = isHiddenToken;
            DocumentClass = documentClass;
            IsUnverified = isUnverified;
        }

        public string Name { get; private set; }
        public object Value { get; private set; }
        public bool IsDocumentToken { get; private set; }
        public bool IsAggregatedToken { get; private set; }
        public bool IsProcessToken { get; private set; }
        public bool IsHiddenToken { get; private set; }
        /// <summary>
        /// The document class whose processes set the token; null or empty for every class.
        /// </summary>
        public string DocumentClass { get; private set; }
        public bool IsUnverified { get; private set; }
        public string DataType { get; set; }
    }
}
