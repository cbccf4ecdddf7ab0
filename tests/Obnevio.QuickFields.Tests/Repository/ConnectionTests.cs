/*
 * Tests of the repository connection class, each run against its own freshly built TestRepository.
 * They cover sign-in for each kind of connection string, the server serial check, refused
 * credentials, and the manager that registers connections under IDs and maps document classes to
 * them. Across tests, only the store root folder and the static credential cache are shared.
 */
using System;
using System.ComponentModel;
using System.Security;
using Obnevio.QuickFields.BriviZo.Services;
using Obnevio.QuickFields.Connection;
using Obnevio.RepositoryAccess;
using Obnevio.RepositoryAccess.Store;
using Obnevio.WebtoolsAgent;
using Xunit;
using RepoConnection = Obnevio.QuickFields.RepositoryAccess.BriviZo;
using LFDSCacheHelper = Obnevio.QuickFields.RepositoryAccess.LFDSCacheHelper;

namespace Obnevio.QuickFields.Tests.Repository
{
    public class ConnectionTests
    {
        // A connection string signs in lazily (user and password, single sign-on from the agent's cached
        // credentials, the Windows account, a cloud ticket), checks the server serial, and logs out on Dispose.
        [Fact]
        public void ConnectionSignsInChecksTheSerialAndLogsOut()
        {
            var repo = new TestRepository();
            using (RepoConnection conn = repo.Connect())
            {
                // The connection converts to a Session, which exposes the signed-in user and the
                // repository.
                Session session = conn;
                Assert.Equal("admin", session.UserName);
                Assert.Equal(repo.Name, session.Repository.Name);
                conn.TestConnection();
                // After TestConnection returns, the session is expected to report itself as not
                // connected.
                Assert.False(session.IsConnected);
            }

            // The STS address is built from the server, the repository and the application name,
            // and is used as the key into the credential cache.
            Uri sts = LFDSCacheHelper.GetLfdsStsUri(TestRepository.Server, repo.Name, "Quick Fields");
            // Seeding the cache lets the UseLfds string below, which carries no password, sign in
            // as admin with the cached token.
            LfLoginCacheClient.AddCredentials(sts.AbsoluteUri, new CachedCredentials("admin", "token"));
            using (RepoConnection conn = RepoConnection.CreateConnection($"Server={TestRepository.Server};Database={repo.Name};User=admin;UseLfds"))
            {
                Assert.Equal("admin", ((Session)conn).UserName);
            }

            // A Windows-account user named after the current process user is added and committed,
            // so a string with no User part signs in as that account.
            repo.Store.Data.Users.Add(new UserRecord { Name = Environment.UserName, IsWindowsAccount = true });
            repo.Store.Commit();
            using (RepoConnection conn = RepoConnection.CreateConnection($"Server={TestRepository.Server};Database={repo.Name}"))
            {
                Assert.Equal(Environment.UserName, ((Session)conn).UserName);
            }

            var cloud = new TestRepository("127.0.0.1");
            using (RepoConnection conn = RepoConnection.CreateConnection($"Server=cloud;Database={cloud.Name};UseCloud;SessionKey=cloud-key"))
            {
                Assert.Equal("admin", ((Session)conn).UserName);
            }

            // The second argument is a list of accepted serials; the repository's serial is not
            // "OTHER-SERIAL", so TestConnection is expected to throw a LicenseException.
            using (RepoConnection conn = RepoConnection.CreateConnection(repo.ConnectionString(), new[] { "OTHER-SERIAL" }))
            {
                Assert.Throws<System.ComponentModel.LicenseException>(() => conn.TestConnection());
            }
            // An empty connection string yields null rather than a connection.
            Assert.Null(RepoConnection.CreateConnection(string.Empty));
        }

        // Bad credentials: a wrong password, an unknown user, a missing repository and a string without a server
        // all fail to sign in.
        [Fact]
        public void BadCredentialsAreRefused()
        {
            var repo = new TestRepository();
            // Wrong password and unknown user both fail only when TestConnection signs in, not at
            // CreateConnection.
            Assert.Throws<AccessDeniedException>(() => RepoConnection.CreateConnection(repo.ConnectionString("admin", "wrong")).TestConnection());
            Assert.Throws<AccessDeniedException>(() => RepoConnection.CreateConnection(repo.ConnectionString("nobody", "secret")).TestConnection());
            // Without User the Windows account is tried, and this fresh repository has no record
            // for it.
            Assert.Throws<AccessDeniedException>(() => RepoConnection.CreateConnection($"Server={TestRepository.Server};Database={repo.Name}").TestConnection());
            Assert.Throws<ObjectNotFoundException>(() => RepoConnection.CreateConnection($"Server={TestRepository.Server};Database=Missing;User=admin;Password=secret").TestConnection());
            // A string with no Server part fails with InvalidOperationException instead of an
            // access error.
            Assert.Throws<InvalidOperationException>(() => RepoConnection.CreateConnection("Database=x;User=admin").TestConnection());
        }

        // The manager keeps connections by ID (server, repository, user, single sign-on, cloud), maps document
        // classes to them (first mapping wins, case-insensitive) and validates them by signing in.
        [Fact]
        public void ManagerRegistersMapsAndValidatesConnections()
        {
            var repo = new TestRepository();
            var manager = new BriviZoManager();
            string id = manager.AddConnection(Util.ConvertStringToSecureString(repo.ConnectionString()), "Invoices");
            // Worked ID: server "localhost", repository "Repo1a2b3c4d" and user "admin" give
            // "LOCALHOST_REPO1A2B3C4D_ADMIN_FALSE_FALSE", upper-cased, with the two flags off.
            Assert.Equal($"LOCALHOST_{repo.Name.ToUpper()}_ADMIN_FALSE_FALSE", id);
            // User "ADMIN" with another password maps to the same ID, so the ID ignores case and
            // password and the connection is reused.
            Assert.Equal(id, manager.AddConnection(Util.ConvertStringToSecureString(repo.ConnectionString("ADMIN", "other")), "Receipts"));
            // "invoices" is already mapped, so this other server's connection does not take the
            // class over.
            manager.AddConnection(Util.ConvertStringToSecureString($"Server=other;Database=x;User=u;Password=p"), "invoices");

            Assert.True(manager.HasDocumentClassConnection("INVOICES"));
            // Still the first ID: the earlier mapping wins, and the class lookup is
            // case-insensitive.
            Assert.Equal(id, manager.GetDocumentClassConnectionID("invoices"));
            Assert.Throws<ArgumentException>(() => manager.GetDocumentClassConnectionID("Unknown"));
            Assert.Equal(repo.Name, manager.GetConnectionInfo(id).Repository);
            manager.ValidateConnection(id);
            // The SecureString overload signs in with the given string and rejects the bad
            // password.
            Assert.Throws<AccessDeniedException>(() => manager.ValidateConnection(Util.ConvertStringToSecureString(repo.ConnectionString("admin", "bad"))));

            Assert.True(manager.DeleteConnection(id));
            Assert.False(manager.HasConnection(id));
            // Once deleted, the ID is unknown and validating it throws ArgumentException.
            Assert.Throws<ArgumentException>(() => manager.ValidateConnection(id));
        }
    }
}
