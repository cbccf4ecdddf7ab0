using System.Collections.Generic;
using System.Threading.Tasks;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Connection.Models.Rest;

namespace Obnevio.QuickFields.Interfaces
{
    /// <summary>
    /// The Quick Fields server the sessions and document classes are published to.
    /// </summary>
    public interface IProcessConfigurationService
    {
        /// <summary>The server's API address (empty when none is configured).</summary>
        string Address { get; }

        Task<bool> TestConnection(string address);

        Task<IEnumerable<Session>> GetSessionsAsync();

        Task<IEnumerable<DocumentClass>> GetSessionDocumentClassesAsync(Session session);

        /// <summary>A connector to the configured server.</summary>
        HttpConnector CreateConnector();
    }
}
