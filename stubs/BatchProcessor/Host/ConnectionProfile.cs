// Stands in for the batch-processing designer: ConnectionProfile, where and as whom a document class connects
// to the repository.
namespace Obnevio.BatchProcessor
{
    public class ConnectionProfile
    {
        public ConnectionProfile()
        {
        }

        public ConnectionProfile(SecureString password)
        {
            Password = password;
        }

        public string ProfileName { get; set; }

        public string Server { get; set; }

        public string Repository { get; set; }

        public string User { get; set; }

        public SecureString Password { get; set; }

        public bool UseSSL { get; set; }

        public bool ValidateSerial { get; set; }

        public void Assign(ConnectionProfile profile)
        {
            ProfileName = profile.ProfileName;
            ValidateSerial = profile.ValidateSerial;
            AssignAuthentication(profile);
        }

        /// <summary>
        /// Takes the other profile's server, repository and credentials.
        /// </summary>
        public void AssignAuthentication(ConnectionProfile profile)
        {
            Server = profile.Server;
            Repository = profile.Repository;
            User = profile.User;
            Password = profile.Password;
            UseSSL = profile.UseSSL;
        }
    }
}
