// Stands in for the repository's COM interop library LFSO110Lib: LFServer, a server folder of the on-disk store.
using System;
using System.Linq;
using Obnevio.RepositoryAccess.Store;

namespace LFSO110Lib
{
    public class LFServer : ILFServer
    {
        public LFServer(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public ILFCollection GetAllDatabases()
        {
            return new LFCollection(RepositoryStore.GetRepositories(Name).Select(r => (object)new LFDatabase(this, r)));
        }

        public ILFDatabase GetDatabaseByName(string name)
        {
            string found = RepositoryStore.GetRepositories(Name).FirstOrDefault(r => string.Equals(r, name, StringComparison.OrdinalIgnoreCase));
            if (found == null)
            {
                throw LFErrors.Create(LFErrors.RepositoryNotFound, "Repository '" + name + "' not found on server '" + Name + "'.");
            }
            return new LFDatabase(this, found);
        }
    }
}
