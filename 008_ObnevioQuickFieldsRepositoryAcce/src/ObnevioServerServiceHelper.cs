using System.Collections.Generic;
using Obnevio.QuickFields.Connection;
using Obnevio.RepositoryAccess;
using QF = Obnevio.QuickFields.Connection.Models.Application;

namespace Obnevio.QuickFields.RepositoryAccess
{
    /// <summary>
    /// Repository servers and their repositories, template, field and tag descriptions, and connection tests for
    /// the client's server service.
    /// </summary>
    public class ObnevioServerServiceHelper
    {
        /// <summary>The repository servers this machine knows.</summary>
        public IEnumerable<string> GetAllServersAsync()
        {
            return Server.EnumServers();
        }

        public IEnumerable<string> GetServerRepositories(string server)
        {
            return Server.EnumRepositories(server);
        }

        public QF.Template GetTemplateInfo(string connectionID, string template, BriviZo lfConn)
        {
            return LFUtil.LoadTemplate(Template.GetInfo(template, true, lfConn.ISession));
        }

        public QF.Field GetFieldInfo(string connectionID, string field, BriviZo lfConn)
        {
            return LFUtil.LoadField(Field.GetInfo(field, lfConn.ISession));
        }

        public QF.Field GetFieldInfo(string connectionID, int fieldId, BriviZo lfConn)
        {
            return LFUtil.LoadField(Field.GetInfo(fieldId, lfConn.ISession));
        }

        public QF.Tag GetTagInfo(string connectionID, string tag, BriviZo lfConn)
        {
            return LFUtil.LoadTag(Tag.GetInfo(tag, lfConn.ISession));
        }

        /// <summary>Whether the server signs users in through a directory server, and that server's address and realm.</summary>
        public bool SupportsLFDS(string serverName, bool useTls, out string lfdsAddress, out string lfdsRealm)
        {
            return Server.GetDirectoryServer(serverName, useTls, out lfdsAddress, out lfdsRealm);
        }

        /// <summary>Signs in once with the connection's settings; throws when that fails.</summary>
        public void TestConnection(ConnectionStringParts connectionStringParts)
        {
            using (BriviZo lfConn = BriviZo.CreateConnection(Util.ConvertSecureStringToString(connectionStringParts.ToSecureString())))
            {
                lfConn.TestConnection();
            }
        }
    }
}
