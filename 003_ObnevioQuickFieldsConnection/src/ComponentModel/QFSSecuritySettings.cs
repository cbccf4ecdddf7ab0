using System;
using System.Security;

namespace Obnevio.QuickFields.Connection.ComponentModel
{
    /// <summary>
    /// Class that holds all the settings for a QFS connection.
    /// </summary>
    public class QFSSecuritySettings
    {
        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        public AuthenticationType Type { get; set; }

        /// <summary>
        /// Gets or sets the name of the user.
        /// </summary>
        /// <value>The name of the user.</value>
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>The password.</value>
        public SecureString Password { get; set; }

        /// <summary>
        /// The Scheme is used only for SAML connections.
        /// </summary>
        public string Scheme { get; set; }

        public HttpConnector CreateHttpConnector(string url)
        {
            switch (Type)
            {
                case AuthenticationType.ActiveDirectory:
                   // Active Directory and the default case differ only in the first boolean flag.
                   // User credentials are passed only for Obnevio authentication.
                   return  new HttpConnector(new Uri(url), true, true, false); 
                
                case AuthenticationType.Obnevio:
                    return new HttpConnector(new Uri(url), UserName, Password, false, false);
                
                case AuthenticationType.SAML:
                    return new HttpConnector(new Uri(url), Scheme,GetToken());
                
                default:
                    return new HttpConnector(new Uri(url), false, true, false);
            }
        }

     /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            Type = AuthenticationType.None;
            UserName = null;
            Password = null;
            Scheme = null;
        }

        /// <summary>
        /// This always returns an empty token.
        /// </summary>
        private string GetToken()
        {
            return string.Empty;
        }
    }
}
