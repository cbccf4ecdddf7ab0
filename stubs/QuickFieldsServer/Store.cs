// Stand-in for the capture server's REST web service: the in-memory store of its items
// (sessions, document classes, samples, scripts, processes, versions, access rights, users, documents …).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace QuickFieldsServer
{
    /// <summary>One stored item: the JSON fields the client sent, plus what the server keeps beside them.</summary>
    public class Item
    {
        public int Id;
        public string Kind;
        public JObject Body = new JObject();
        public string ParentKind;
        public int ParentId;
        public byte[] Data;
        public byte[] Thumbnail;
        public Dictionary<string, JToken> Metadata = new Dictionary<string, JToken>(StringComparer.OrdinalIgnoreCase);
        /// <summary>Ids of the document classes linked to a session, in their order.</summary>
        public List<int> Links = new List<int>();
        public int Version = 1;
        public DateTime Created = DateTime.UtcNow;
        public DateTime Modified = DateTime.UtcNow;
        public string Creator;
        public string Modifier;
        /// <summary>A user's password for Basic sign-in (never served).</summary>
        public string Password;

        public string Name
        {
            get { return (string)Body.GetValue("Name", StringComparison.OrdinalIgnoreCase); }
            set { Body["Name"] = value; }
        }
    }

    /// <summary>All items by kind (the collection name of the URL) and id.</summary>
    public class Store
    {
        private readonly Dictionary<string, Dictionary<int, Item>> items = new Dictionary<string, Dictionary<int, Item>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, DateTime> kindModified = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);
        private int nextId = 1;

        public IEnumerable<Item> All(string kind)
        {
            Dictionary<int, Item> list;
            return items.TryGetValue(kind, out list) ? list.Values.OrderBy(i => i.Id).ToList() : new List<Item>();
        }

        public IEnumerable<Item> Children(string kind, Item parent)
        {
            return All(kind).Where(i => i.ParentId == parent.Id && string.Equals(i.ParentKind, parent.Kind, StringComparison.OrdinalIgnoreCase));
        }

        public Item Get(string kind, int id)
        {
            Dictionary<int, Item> list;
            Item item;
            return items.TryGetValue(kind, out list) && list.TryGetValue(id, out item) ? item : null;
        }

        public Item Add(string kind, JObject body, Item parent, string user)
        {
            var item = new Item { Id = nextId++, Kind = kind, Body = body ?? new JObject(), Creator = user, Modifier = user };
            foreach (var name in new[] { "Id", "Uri", "Hyperlinks" })
                item.Body.Remove(name);
            if (parent != null)
            {
                item.ParentKind = parent.Kind;
                item.ParentId = parent.Id;
            }
            if (!items.ContainsKey(kind))
                items[kind] = new Dictionary<int, Item>();
            items[kind][item.Id] = item;
            Touch(item, user);
            return item;
        }

        public void Remove(Item item)
        {
            foreach (var kind in items.Keys.ToList())
                foreach (var child in Children(kind, item).ToList())
                    Remove(child);
            if (item.Kind == "documentclasses")
                foreach (var session in All("sessions"))
                    Unlink(session, item.Id);
            items[item.Kind].Remove(item.Id);
            kindModified[item.Kind] = DateTime.UtcNow;
        }

        public void Touch(Item item, string user)
        {
            item.Modified = DateTime.UtcNow;
            item.Modifier = user;
            kindModified[item.Kind] = item.Modified;
        }

        public DateTime LastModified(string kind)
        {
            DateTime date;
            return kindModified.TryGetValue(kind, out date) ? date : DateTime.MinValue;
        }

        public bool NameTaken(string kind, string name, int exceptId)
        {
            return All(kind).Any(i => i.Id != exceptId && string.Equals(i.Name, name, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>Keeps a copy of the item's data and metadata as a new version.</summary>
        public Item AddVersion(Item item, string comment, string user)
        {
            var version = Add("versions", new JObject { ["VersionNumber"] = item.Version, ["Comment"] = comment ?? string.Empty, ["UserName"] = user, ["ModificationDate"] = DateTime.UtcNow }, item, user);
            version.Data = item.Data;
            version.Metadata = new Dictionary<string, JToken>(item.Metadata, StringComparer.OrdinalIgnoreCase);
            return version;
        }

        public void Link(Item session, int documentClassId)
        {
            if (!session.Links.Contains(documentClassId))
                session.Links.Add(documentClassId);
            session.Body["DocumentClassOrder"] = string.Join(",", session.Links);
        }

        public bool Unlink(Item session, int documentClassId)
        {
            bool removed = session.Links.Remove(documentClassId);
            session.Body["DocumentClassOrder"] = string.Join(",", session.Links);
            return removed;
        }
    }
}
