// Stands in for the repository's COM interop library LFSO110Lib: LFConnectionClass, a connection signed in to a
// repository of the on-disk store with a user's name and password (an empty name signs in the Windows account
// of the same name as the current user).
using System;
using System.Linq;
using Obnevio.RepositoryAccess.Store;

namespace LFSO110Lib
{
    public class LFConnectionClass : ILFConnection, IDisposable
    {
        private LFDatabase database;

        public string UserName { get; set; }

        public string Password { get; set; }

        public ILFDatabase Database
        {
            get { return database; }
        }

        public string DatabaseName
        {
            get { return database == null ? null : database.Name; }
        }

        public string SID { get; private set; }

        public void Create(ILFDatabase target)
        {
            LFDatabase lfDatabase = (LFDatabase)target;
            RepositoryStore store = lfDatabase.Store;
            UserRecord user = string.IsNullOrEmpty(UserName)
                ? store.Data.Users.FirstOrDefault(u => u.IsWindowsAccount && string.Equals(u.Name, Environment.UserName, StringComparison.OrdinalIgnoreCase))
                : store.CheckUser(UserName, Password ?? string.Empty);
            if (user == null)
            {
                throw LFErrors.Create(LFErrors.BadLogin, "Bad user name or password for repository '" + target.Name + "'.");
            }
            UserName = user.Name;
            SID = "S-" + lfDatabase.GUID + "-" + (store.Data.Users.IndexOf(user) + 1);
            database = lfDatabase;
        }

        public ILFCollection GetAuthorizedTags()
        {
            return new LFCollection(database.Store.Data.Tags.Select(t => (object)new LFTag(t)));
        }

        public void Terminate()
        {
            database = null;
        }

        public void Dispose()
        {
            Terminate();
        }
    }
}
