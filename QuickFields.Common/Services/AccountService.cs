using System.Security;
using System.Threading.Tasks;
using Obnevio.QuickFields.Connection.Models.Rest;
using Obnevio.QuickFields.Interfaces;

namespace Obnevio.QuickFields.Services
{
    /// <summary>
    /// The user the client works as (reviewer checks, server connections). Nobody is signed in at
    /// start; the credentials are kept for the server connections, which check them.
    /// </summary>
    public class AccountService : IAccountService
    {
        private User currentUser;

        public SecureString Password { get; private set; }

        public User GetCurrentUser()
        {
            return currentUser;
        }

        public Task<bool> SetCurrentUser(string userName, SecureString password)
        {
            currentUser = string.IsNullOrEmpty(userName) ? null : new User { Name = userName };
            Password = currentUser == null ? null : password;
            return Task.FromResult(true);
        }
    }
}
