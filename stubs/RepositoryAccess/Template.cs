// Stands in for the repository SDK's template lookups (Obnevio.RepositoryAccess.Template).
using System.Collections.Generic;
using Obnevio.RepositoryAccess.Store;

namespace Obnevio.RepositoryAccess
{
    public static class Template
    {
        public static TemplateInfo GetInfo(string name, ISession session)
        {
            return GetInfo(name, false, session);
        }

        /// <param name="loadFields">Kept for the callers; the fields are always loaded.</param>
        public static TemplateInfo GetInfo(string name, bool loadFields, ISession session)
        {
            RepositoryStore store = Session.From(session).Require();
            lock (store.SyncRoot)
            {
                TemplateRecord template = store.FindTemplate(name) ?? throw new ObjectNotFoundException("Template '" + name + "' not found.");
                return new TemplateInfo(store, template);
            }
        }

        /// <summary>Every template of the repository.</summary>
        public static List<TemplateInfo> EnumAll(ISession session)
        {
            RepositoryStore store = Session.From(session).Require();
            lock (store.SyncRoot)
            {
                return store.Data.Templates.ConvertAll(t => new TemplateInfo(store, t));
            }
        }
    }
}
