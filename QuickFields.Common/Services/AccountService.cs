using System.Security;
using System.Threading.Tasks;
using Obnevio.QuickFields.Connection.Models.Rest;
using Obnevio.QuickFields.Interfaces;

namespace Obnevio.QuickFields.Services
{
    /// <summary>
    /// The user the client works as (reviewer checks). Nobody is signed in at start.
    /// </summary>
    public class AccountService : IAccountService
    {
        private User currentUser;

        public User GetCurrentUser()
        {
            return currentUser;
        }

        public Task<bool> SetCurrentUser(string userName, SecureString password)
        {
            currentUser = string.IsNullOrEmpty(userName) ? null : new User { Name = userName };
            return Task.FromResult(true);
        }
    }
}
