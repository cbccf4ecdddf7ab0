// Stands in for the batch-processing engine's object model: one token: name, value (a string or a string array),
// verification state and confidence.
namespace Obnevio.BatchProcessor.ComponentModel
{
    public partial class TokenDictionaryEntry
    {
        public TokenDictionaryEntry(string tokenName, object value)
        {
            TokenName = tokenName;
            Value = value;
        }

        public string TokenName { get; private set; }

        public object Value { get; set; }

        /// <summary>
        /// Null when the token's value has no verification state.
        /// </summary>
        public bool? IsVerified { get; set; }

        public byte Confidence { get; set; }

        internal TokenDictionaryEntry Copy()
        {
            TokenDictionaryEntry copy = new TokenDictionaryEntry(TokenName, Value);
            copy.IsVerified = IsVerified;
            copy.Confidence = Confidence;
            return copy;
        }
    }
}
