namespace Obnevio.QuickFields.Utilities
{
    /// <summary>
    /// Sign-in details of the repository start page: the cloud's host and the directory server a
    /// repository signs in with.
    /// </summary>
    public static class LoginHelper
    {
        public static string GetCloudDomain()
        {
            return Obnevio.LoginWinFormsUserControl.LoginHelper.GetCloudDomain();
        }

        /// <summary>
        /// The directory-server details kept for a repository; none are kept on this machine, so
        /// the caller asks the repository's server.
        /// </summary>
        public static LfdsInfo GetLfdsInfo(string repository)
        {
            return null;
        }

        public class LfdsInfo
        {
            public LfdsInfo(string realm, string address)
            {
                Realm = realm;
                Address = address;
            }

            public string Realm { get; private set; }

            public string Address { get; private set; }
        }
    }
}
