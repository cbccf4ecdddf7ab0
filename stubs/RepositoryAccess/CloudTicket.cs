// Stands in for the repository SDK's cloud sign-in ticket (Obnevio.RepositoryAccess.CloudTicket).
using System;

namespace Obnevio.RepositoryAccess
{
    public class CloudTicket
    {
        public CloudTicket(string token, Uri address)
        {
            Token = token;
            Address = address;
        }

        public string Token { get; private set; }

        public Uri Address { get; private set; }
    }
}
