// Stands in for the sign-in results of the maker's login dialogs (Capture.Login): repository credentials, a directory
// server's and the cloud's tokens.
using System.Security;

namespace Capture.Login
{
    public class RepoLoginData
    {
        public string Username { get; set; }

        public SecureString Password { get; set; }
    }

    public class LfdsLoginData
    {
        public string Username { get; set; }

        public string SamlToken { get; set; }
    }

    public class AcsLoginData
    {
        public string Username { get; set; }

        public string Repository { get; set; }

        public string SamlToken { get; set; }

        public string SessionKey { get; set; }
    }
}
