using System;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Connection.Models.Rest;
using Obnevio.QuickFields.Interfaces;

namespace Obnevio.QuickFields.Services
{
    /// <summary>
    /// The user the client works as (reviewer checks). Nobody is signed in at start.
    /// </summary>
    public class AccountService : IAccountService
    {
        private readonly IProcessConfigurationService serverService;
        private User currentUser;

        public AccountService(IProcessConfigurationService serverService)
        {
            this.serverService = serverService;
        }

        public User GetCurrentUser()
        {
            return currentUser;
        }

        /// <summary>
        /// Signs in to the configured server with Basic credentials, or with the Windows account for an
        /// empty name, and takes the user of that name from the server's users. A refused sign-in (or a
        /// name the server does not list) leaves nobody signed in and answers false.
        /// </summary>
        public async Task<bool> SetCurrentUser(string userName, SecureString password)
        {
            bool isWindows = string.IsNullOrEmpty(userName);
            string name = isWindows ? Environment.UserName : userName;
            HttpConnector connector = isWindows
                ? serverService.CreateConnector()
                : new HttpConnector(new Uri(serverService.Address), "Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password.ConvertSecureStringToString())));
            try
            {
                currentUser = (await connector.GetUsersAsync()).FirstOrDefault(u => !u.IsGroup && string.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase));
            }
            catch (Exception ex) when (ex.Message == HttpStatusCode.Unauthorized.ToString())
            {
                currentUser = null;
            }
            return currentUser != null;
        }
    }
}
