/*
 * Declares lookups on repository servers: list the servers, then one server's repositories, then
 * look up template, field and tag descriptions under a connection ID such as
 * IBriviZoManager.AddConnection returns.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Connection.Models.Application;

namespace Obnevio.QuickFields.Interfaces
{
    /// <summary>
    /// Repository servers, their repositories, and template, field and tag descriptions (012 ObnevioServerService).
    /// </summary>
    public interface IDocumentRepositoryService
    {
        Task<IEnumerable<string>> GetAllServersAsync();

        /// <summary>
        /// Takes a server name as GetAllServersAsync lists it.
        /// </summary>
        Task<IEnumerable<string>> GetServerRepositories(string server);

        Task<Template> GetTemplateInfo(string connectionID, string template);

        Task<Field> GetFieldInfo(string connectionID, string field);

        /// <summary>
        /// The same lookup, keyed by the field's numeric ID instead of its name.
        /// </summary>
        Task<Field> GetFieldInfo(string connectionID, int fieldId);

        Task<Tag> GetTagInfo(string connectionID, string tag);

        bool SupportsLFDS(string serverName, bool useTls, out string lfdsAddress, out string lfdsRealm);

        void TestConnection(ConnectionStringParts connectionStringParts);
    }
}
