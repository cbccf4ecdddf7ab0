// Stands in for the repository's COM interop library LFSO110Lib: LFDatabase, a repository of the on-disk store:
// its templates, fields, tags and volumes (volume ids are their 1-based places). The store keeps no public stamps.
// Lookups that find nothing raise the repository's "not found" COM errors.
using System;
using System.Linq;
using Obnevio.RepositoryAccess.Store;

namespace LFSO110Lib
{
    public class LFDatabase : ILFDatabase
    {
        private readonly LFServer server;

        public LFDatabase(LFServer server, string name)
        {
            this.server = server;
            Name = name;
        }

        public string Name { get; private set; }

        public string GUID
        {
            get { return Store.Data.Serial; }
        }

        public ILFServer Server
        {
            get { return server; }
        }

        internal RepositoryStore Store
        {
            get { return RepositoryStore.Open(server.Name, Name); }
        }

        public ILFTemplate GetTemplateByID(int id)
        {
            TemplateRecord record = Store.Data.Templates.FirstOrDefault(t => t.Id == id);
            return record != null ? new LFTemplate(this, record) : throw LFErrors.Create(LFErrors.TemplateNotFound, "Template " + id + " not found.");
        }

        public ILFTemplate GetTemplateByName(string name)
        {
            TemplateRecord record = Store.FindTemplate(name);
            return record != null ? new LFTemplate(this, record) : throw LFErrors.Create(LFErrors.TemplateNotFound, "Template '" + name + "' not found.");
        }

        public ILFCollection GetAllTemplates()
        {
            return new LFCollection(Store.Data.Templates.Select(t => (object)new LFTemplate(this, t)));
        }

        public ILFTemplateField GetTemplateFieldByID(int id)
        {
            FieldRecord record = Store.Data.Fields.FirstOrDefault(f => f.Id == id);
            return record != null ? new LFTemplateField(record) : throw LFErrors.Create(LFErrors.FieldNotFound, "Field " + id + " not found.");
        }

        public ILFTemplateField GetTemplateFieldByName(string name)
        {
            FieldRecord record = Store.FindField(name);
            return record != null ? new LFTemplateField(record) : throw LFErrors.Create(LFErrors.FieldNotFound, "Field '" + name + "' not found.");
        }

        public ILFCollection GetAllTemplateFields()
        {
            return new LFCollection(Store.Data.Fields.Select(f => (object)new LFTemplateField(f)));
        }

        public ILFTag GetTagByID(int id)
        {
            TagRecord record = Store.Data.Tags.FirstOrDefault(t => t.Id == id);
            return record != null ? new LFTag(record) : throw LFErrors.Create(LFErrors.TagNotFound, "Tag " + id + " not found.");
        }

        public ILFTag GetTagByName(string name)
        {
            TagRecord record = Store.FindTag(name);
            return record != null ? new LFTag(record) : throw LFErrors.Create(LFErrors.TagNotFound, "Tag '" + name + "' not found.");
        }

        public ILFVolume GetVolumeByID(int id)
        {
            var volumes = Store.Data.Volumes;
            return id >= 1 && id <= volumes.Count ? new LFVolume(id, volumes[id - 1]) : throw LFErrors.Create(LFErrors.EntryNotFound, "Volume " + id + " not found.");
        }

        public ILFVolume GetVolumeByName(string name)
        {
            int index = Store.Data.Volumes.FindIndex(v => string.Equals(v, name, StringComparison.OrdinalIgnoreCase));
            return index >= 0 ? new LFVolume(index + 1, Store.Data.Volumes[index]) : throw LFErrors.Create(LFErrors.EntryNotFound, "Volume '" + name + "' not found.");
        }

        public ILFCollection GetWritableVolumes()
        {
            return new LFCollection(Store.Data.Volumes.Select((v, i) => (object)new LFVolume(i + 1, v)));
        }

        /// <summary>
        /// Every id raises the stamp-does-not-exist COM error in this stub, even one a caller has
        /// just used, whereas the library returns the public stamp that has that id when the
        /// repository holds one.
        /// </summary>
        public ILFCommonStamp GetPublicStampByID(int id)
        {
            throw LFErrors.Create(LFErrors.StampDoesNotExist, "Stamp " + id + " does not exist.");
        }
    }
}
