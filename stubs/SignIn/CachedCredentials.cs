// Stands in for the local agent's cached credentials (Obnevio.WebtoolsAgent.CachedCredentials).
using System.Security;

namespace Obnevio.WebtoolsAgent
{
    public class CachedCredentials
    {
        public CachedCredentials(string userName, string sessionToken)
        {
            AccountProperties = new AccountProperties { UserName = userName };
            SessionToken = sessionToken;
        }

        public string SessionToken { get; private set; }

        public AccountProperties AccountProperties { get; private set; }

        /// <summary>A SAML assertion naming the signed-in user, made from the session token.</summary>
        public string CreateSamlFromSessionToken()
        {
            return "<saml:Assertion xmlns:saml=\"urn:oasis:names:tc:SAML:2.0:assertion\"><saml:Subject><saml:NameID>"
                + SecurityElement.Escape(AccountProperties.UserName) + "</saml:NameID></saml:Subject></saml:Assertion>";
        }
    }
}
