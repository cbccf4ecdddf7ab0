// Stands in for the repository SDK's session (Obnevio.RepositoryAccess.Session): signs in to a repository of the
// on-disk store in one of four ways, each checked against the repository's users.
using System;
using Obnevio.RepositoryAccess.Store;

namespace Obnevio.RepositoryAccess
{
    public class Session : ISession
    {
        public string ApplicationName { get; set; }

        public bool IsConnected => Store != null;

        /// <summary>The signed-in user's name.</summary>
        public string UserName { get; private set; }

        /// <summary>Identifies this session in locks and check-outs.</summary>
        internal string Id { get; } = Guid.NewGuid().ToString("N");

        internal RepositoryStore Store { get; private set; }

        public RepositoryInfo Repository
        {
            get
            {
                RepositoryStore store = Require();
                return new RepositoryInfo(store.Data.Name, store.Data.Serial);
            }
        }

        /// <summary>Cloud sign-in: the ticket must be a user's cloud key; the server is the ticket's host.</summary>
        public void LogIn(string repository, CloudTicket ticket)
        {
            RepositoryStore store = RepositoryStore.Open(ticket.Address.Host, repository);
            UserRecord user = store.Data.Users.Find(u => !string.IsNullOrEmpty(u.CloudKey) && u.CloudKey == ticket.Token);
            Accept(store, user);
        }

        /// <summary>Single sign-on: the ticket names a user of the repository.</summary>
        public void LogIn(RepositoryRegistration registration, Ticket ticket)
        {
            RepositoryStore store = RepositoryStore.Open(registration.Server, registration.Repository);
            Accept(store, store.Data.Users.Find(u => string.Equals(u.Name, ticket.UserName, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>Windows sign-in: the current account must be a Windows user of the repository.</summary>
        public void LogIn(RepositoryRegistration registration)
        {
            RepositoryStore store = RepositoryStore.Open(registration.Server, registration.Repository);
            Accept(store, store.Data.Users.Find(u => u.IsWindowsAccount && string.Equals(u.Name, Environment.UserName, StringComparison.OrdinalIgnoreCase)));
        }

        public void LogIn(string userName, string password, RepositoryRegistration registration)
        {
            RepositoryStore store = RepositoryStore.Open(registration.Server, registration.Repository);
            Accept(store, store.CheckUser(userName, password));
        }

        public void LogOut()
        {
            Require();
            lock (Store.SyncRoot)
            {
                foreach (var entry in Store.Data.Entries)
                {
                    if (entry.LockedBy == Id)
                    {
                        entry.LockedBy = null;
                    }
                }
            }
            Store = null;
            UserName = null;
        }

        internal RepositoryStore Require()
        {
            return Store ?? throw new InvalidOperationException("The session is not logged in.");
        }

        internal static Session From(ISession session)
        {
            return session as Session ?? throw new ArgumentException("Not a repository session.", nameof(session));
        }

        private void Accept(RepositoryStore store, UserRecord user)
        {
            if (user == null)
            {
                throw new AccessDeniedException("Invalid user name or password for repository '" + store.Data.Name + "'.");
            }
            Store = store;
            UserName = user.Name;
        }
    }
}
