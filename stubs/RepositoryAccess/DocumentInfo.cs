// Stands in for the repository SDK's document (Obnevio.RepositoryAccess.DocumentInfo). Changes go to the store at
// once; Save() writes the store to disk.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Obnevio.RepositoryAccess.Common;
using Obnevio.RepositoryAccess.Store;

namespace Obnevio.RepositoryAccess
{
    public class DocumentInfo : IDisposable
    {
        private readonly Session session;
        private EntryRecord entry;

        public DocumentInfo(ISession session)
        {
            this.session = Session.From(session);
        }

        internal DocumentInfo(Session session, EntryRecord entry)
        {
            this.session = session;
            this.entry = entry;
        }

        private RepositoryStore Store => session.Require();

        private EntryRecord Entry => entry ?? throw new InvalidOperationException("The document is not created.");

        public int Id => entry?.Id ?? 0;

        public string Path
        {
            get
            {
                lock (Store.SyncRoot)
                {
                    return Store.GetPath(Entry);
                }
            }
        }

        public string Comment
        {
            get => Entry.Comment;
            set => Entry.Comment = value;
        }

        public string Extension
        {
            get => Entry.Extension;
            set => Entry.Extension = value;
        }

        public string TemplateName => Entry.TemplateName;

        public bool IsUnderVersionControl => Entry.IsVersioned;

        public int PageCount => Entry.Pages.Count;

        public void Create(FolderInfo folder, string name, string volume, EntryNameOption option)
        {
            lock (Store.SyncRoot)
            {
                if (string.IsNullOrWhiteSpace(name))
                {
                    throw new ArgumentException("A document needs a name.");
                }
                entry = Store.AddEntry(folder.Id, name.Trim(), EntryType.Document, option);
                entry.Volume = string.IsNullOrEmpty(volume) ? Store.Data.Volumes.FirstOrDefault() : volume;
                if (!Store.Data.Volumes.Contains(entry.Volume, StringComparer.OrdinalIgnoreCase))
                {
                    Store.Data.Entries.Remove(entry);
                    entry = null;
                    throw new ObjectNotFoundException("Volume '" + volume + "' not found.");
                }
            }
        }

        public void Save()
        {
            if (entry != null && entry.LockedBy != null && entry.LockedBy != session.Id)
            {
                throw new LockedObjectException("The document is locked by another session.");
            }
            Store.Commit();
        }

        public void Delete()
        {
            lock (Store.SyncRoot)
            {
                Store.RemoveEntry(Entry.Id);
            }
        }

        /// <summary>Marks the document's text as indexed for search.</summary>
        public void Index()
        {
            Entry.IsIndexed = true;
        }

        public void SetTemplate(string templateName)
        {
            SetTemplate(templateName, true);
        }

        /// <summary>Assigns a template; without keepValues the values of the old template's fields that the new one
        /// lacks are removed.</summary>
        public void SetTemplate(string templateName, bool keepValues)
        {
            lock (Store.SyncRoot)
            {
                TemplateRecord template = string.IsNullOrEmpty(templateName) ? null
                    : Store.FindTemplate(templateName) ?? throw new ObjectNotFoundException("Template '" + templateName + "' not found.");
                TemplateRecord old = string.IsNullOrEmpty(Entry.TemplateName) ? null : Store.FindTemplate(Entry.TemplateName);
                if (!keepValues && old != null)
                {
                    foreach (string field in old.Fields)
                    {
                        if (template == null || !template.Fields.Contains(field, StringComparer.OrdinalIgnoreCase))
                        {
                            Entry.Fields.Remove(field);
                            Entry.RowNumbers.Remove(field);
                        }
                    }
                }
                Entry.TemplateName = template?.Name;
            }
        }

        /// <summary>The template's fields (empty ones as null) followed by the other fields that have values.</summary>
        public FieldValueCollection GetFieldValues()
        {
            lock (Store.SyncRoot)
            {
                var values = new FieldValueCollection();
                TemplateRecord template = string.IsNullOrEmpty(Entry.TemplateName) ? null : Store.FindTemplate(Entry.TemplateName);
                var names = new List<string>(template?.Fields ?? new List<string>());
                names.AddRange(Entry.Fields.Keys.Where(k => !names.Contains(k, StringComparer.OrdinalIgnoreCase)));
                foreach (string name in names)
                {
                    FieldRecord field = Store.FindField(name);
                    List<StoredValue> stored;
                    object value = null;
                    if (Entry.Fields.TryGetValue(name, out stored) && stored.Count > 0)
                    {
                        object[] read = stored.Select(ReadValue).ToArray();
                        value = field != null && field.IsMultiValue ? (object)read : read[0];
                    }
                    values[field?.Name ?? name] = value;
                    int group;
                    if (template != null && template.Groups.TryGetValue(name, out group))
                    {
                        values.SetFieldGroupId(name, group);
                    }
                    List<int> rows;
                    if (Entry.RowNumbers.TryGetValue(name, out rows))
                    {
                        values.SetFieldRowNumbers(name, new List<int>(rows));
                    }
                }
                return values;
            }
        }

        /// <summary>Writes the values: each must name a field of the repository; null or empty values clear the field,
        /// and a single-value field keeps only one value.</summary>
        public void SetFieldValues(FieldValueCollection values)
        {
            lock (Store.SyncRoot)
            {
                foreach (var pair in values)
                {
                    FieldRecord field = Store.FindField(pair.Key) ?? throw new ObjectNotFoundException("Field '" + pair.Key + "' not found.");
                    var list = new List<object>();
                    if (pair.Value is Array array)
                    {
                        list.AddRange(array.Cast<object>());
                    }
                    else if (pair.Value != null)
                    {
                        list.Add(pair.Value);
                    }
                    list = list.Where(v => v != null && !(v is string s && s.Length == 0)).ToList();
                    if (list.Count > 1 && !field.IsMultiValue)
                    {
                        throw new ArgumentException("The field '" + field.Name + "' takes one value.");
                    }
                    if (list.Count == 0)
                    {
                        Entry.Fields.Remove(field.Name);
                        Entry.RowNumbers.Remove(field.Name);
                        continue;
                    }
                    Entry.Fields[field.Name] = list.Select(v => WriteValue(field, v)).ToList();
                    List<int> rows = values.GetFieldRowNumbers(pair.Key);
                    if (rows != null)
                    {
                        Entry.RowNumbers[field.Name] = new List<int>(rows);
                    }
                    else
                    {
                        Entry.RowNumbers.Remove(field.Name);
                    }
                }
            }
        }

        public EntryTagCollection GetAssignedTags()
        {
            return new EntryTagCollection(Entry.Tags.Select(t => (IEntryTag)new EntryTagCollection.EntryTag { TagId = t.Key, Comment = t.Value }).ToList());
        }

        public void AssignTag(TagInfo tag, string comment)
        {
            Entry.Tags[tag.Id] = comment ?? string.Empty;
        }

        public void UnassignTag(int tagId)
        {
            Entry.Tags.Remove(tagId);
        }

        public void PutUnderVersionControl()
        {
            Entry.IsVersioned = true;
            Entry.Version = Math.Max(Entry.Version, 1);
        }

        public void CheckOut()
        {
            if (!Entry.IsVersioned)
            {
                throw new InvalidOperationException("The document is not under version control.");
            }
            if (Entry.CheckedOutBy != null && Entry.CheckedOutBy != session.UserName)
            {
                throw new LockedObjectException("The document is checked out by " + Entry.CheckedOutBy + ".");
            }
            Entry.CheckedOutBy = session.UserName;
        }

        /// <summary>Checks the document in as a new version.</summary>
        public void CheckIn()
        {
            if (Entry.CheckedOutBy == null)
            {
                throw new InvalidOperationException("The document is not checked out.");
            }
            Entry.CheckedOutBy = null;
            Entry.Version++;
            Store.Commit();
        }

        public void LockWithCheck(LockType lockType, LockExtent lockExtents)
        {
            if (Entry.LockedBy != null && Entry.LockedBy != session.Id)
            {
                throw new LockedObjectException("The document is locked by another session.");
            }
            Entry.LockedBy = session.Id;
        }

        public PageInfo GetPageInfo(int pageNumber)
        {
            if (pageNumber < 1 || pageNumber > Entry.Pages.Count)
            {
                throw new ObjectNotFoundException("Page " + pageNumber + " not found.");
            }
            return new PageInfo(session, Entry, Entry.Pages[pageNumber - 1]);
        }

        /// <summary>Inserts an empty page so that it becomes the given page number.</summary>
        public PageInfo InsertPage(int pageNumber)
        {
            if (pageNumber < 1 || pageNumber > Entry.Pages.Count + 1)
            {
                throw new ArgumentOutOfRangeException(nameof(pageNumber));
            }
            var page = new PageRecord { PageId = Store.NextId() };
            Entry.Pages.Insert(pageNumber - 1, page);
            return new PageInfo(session, Entry, page);
        }

        /// <summary>The stream the electronic file is written to.</summary>
        public Stream WriteEdoc(string mimeType, long length)
        {
            Entry.EdocMimeType = mimeType;
            return new FileStream(Store.EdocPath(Entry.Id), FileMode.Create, FileAccess.Write);
        }

        public void SetGeographyData(EntryGeography geography)
        {
            Entry.GeoData = geography.GeoObject;
            Entry.GeoText = geography.Text;
        }

        public void CreateLinkTo(DocumentInfo target, int linkTypeId, string comment)
        {
            Entry.Links.Add(new LinkRecord { SourceId = Entry.Id, TargetId = target.Id, LinkTypeId = linkTypeId, Comment = comment });
        }

        public void Dispose()
        {
            if (entry != null && entry.LockedBy == session.Id)
            {
                entry.LockedBy = null;
                if (session.IsConnected && Store.FindEntry(entry.Id) != null)
                {
                    Store.Commit();
                }
            }
        }

        private static object ReadValue(StoredValue value)
        {
            switch (value.Kind)
            {
                case "n":
                    return decimal.Parse(value.Text, CultureInfo.InvariantCulture);
                case "i":
                    return long.Parse(value.Text, CultureInfo.InvariantCulture);
                case "d":
                    return DateTime.Parse(value.Text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                case "t":
                    return new TimeOfDay(TimeSpan.Parse(value.Text, CultureInfo.InvariantCulture));
                default:
                    return value.Text;
            }
        }

        /// <summary>Converts a value to what the field's type keeps; throws when it doesn't fit.</summary>
        private static StoredValue WriteValue(FieldRecord field, object value)
        {
            switch (field.Type)
            {
                case QuickFields.Connection.FieldType.Number:
                    return new StoredValue { Kind = "n", Text = Convert.ToDecimal(value, CultureInfo.CurrentCulture).ToString(CultureInfo.InvariantCulture) };
                case QuickFields.Connection.FieldType.LongInteger:
                case QuickFields.Connection.FieldType.ShortInteger:
                    return new StoredValue { Kind = "i", Text = Convert.ToInt64(value, CultureInfo.CurrentCulture).ToString(CultureInfo.InvariantCulture) };
                case QuickFields.Connection.FieldType.Date:
                case QuickFields.Connection.FieldType.DateTime:
                    DateTime date = value is DateTime d ? d : DateTime.Parse(Convert.ToString(value, CultureInfo.CurrentCulture), CultureInfo.CurrentCulture);
                    return new StoredValue { Kind = "d", Text = (field.Type == QuickFields.Connection.FieldType.Date ? date.Date : date).ToString("o", CultureInfo.InvariantCulture) };
                case QuickFields.Connection.FieldType.Time:
                    TimeSpan time = value is TimeOfDay t ? t.Time : value is DateTime dt ? dt.TimeOfDay : TimeSpan.Parse(Convert.ToString(value, CultureInfo.CurrentCulture), CultureInfo.CurrentCulture);
                    return new StoredValue { Kind = "t", Text = new TimeOfDay(time).ToString() };
                default:
                    string text = Convert.ToString(value, CultureInfo.CurrentCulture);
                    if (field.Type == QuickFields.Connection.FieldType.List && field.Items.Count > 0 && !field.Items.Contains(text))
                    {
                        throw new ArgumentException("'" + text + "' is not a choice of the list field '" + field.Name + "'.");
                    }
                    if (field.Length > 0 && text.Length > field.Length)
                    {
                        throw new ArgumentException("The value of '" + field.Name + "' is longer than " + field.Length + " characters.");
                    }
                    return new StoredValue { Kind = "s", Text = text };
            }
        }
    }
}
