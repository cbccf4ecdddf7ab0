/*
 * Declares how scripts read, add, change and remove a page's tokens and manage each token's
 * verification flag and byte-valued confidence. ChangeToken returns a bool, and the overload with
 * addIfNotFound lets the caller choose whether a missing token may be created.
 */
namespace Obnevio.QuickFields.Scripting
{
    /// <summary>
    /// This interface represents the tokens stored on the page.
    /// </summary>
    public interface IQFTokens : IScriptObject
    {

        #region Properties
        //Returns all token names
        string[] TokenNames
        {
            get;
        }
        object this[string tokenName] { get; set; }
        #endregion

        #region Methods

        void AddToken(string tokenName, object newValue);

        bool ChangeToken(string tokenName, object newValue);

        bool ChangeToken(string tokenName, object newValue, bool addIfNotFound);

        void RemoveToken(string tokenName);

        bool IsTokenVerified(string tokenName);

        void SetTokenVerification(string tokenName, bool isVerified);

        byte GetTokenConfidence(string tokenName);

        void SetTokenConfidence(string tokenName, byte confidence);

        object GetTokenValue(string tokenName);
        #endregion
    }
}
