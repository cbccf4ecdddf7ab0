// Stands in for the directory-server lookup (Obnevio.SecurityTokenService.RepositoryAccessUtils): the single sign-on
// address a repository server names for a repository.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obnevio.SecurityTokenService
{
    public static class RepositoryAccessUtils
    {
        public static Task<Tuple<Uri, string>> GetLfdsEmbeddedLoginUrlAsync(string host, int? port, bool? isSecurePort, string repository, CancellationToken cancellationToken)
        {
            var builder = new UriBuilder(isSecurePort == true ? "https" : "http", host, port ?? -1, "/sts/" + Uri.EscapeDataString(repository) + "/login");
            return Task.FromResult(Tuple.Create(builder.Uri, repository));
        }
    }
}
