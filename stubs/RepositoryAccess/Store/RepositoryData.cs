// Stands in for the repository server's database: the records RepositoryStore keeps in repository.json.
using System;
using System.Collections.Generic;
using Obnevio.QuickFields.Connection;

namespace Obnevio.RepositoryAccess.Store
{
    public class RepositoryData
    {
        public string Name { get; set; }
        public string Serial { get; set; }
        public int NextId { get; set; }
        public List<UserRecord> Users { get; set; } = new List<UserRecord>();
        public List<FieldRecord> Fields { get; set; } = new List<FieldRecord>();
        public List<TemplateRecord> Templates { get; set; } = new List<TemplateRecord>();
        public List<TagRecord> Tags { get; set; } = new List<TagRecord>();
        public List<string> Volumes { get; set; } = new List<string>();
        public List<LinkTypeRecord> LinkTypes { get; set; } = new List<LinkTypeRecord>();
        public List<EntryRecord> Entries { get; set; } = new List<EntryRecord>();
    }

    /// <summary>A repository user: signs in with name and password, a Windows account of the same name, a
    /// single sign-on ticket naming it, or a cloud ticket equal to its CloudKey.</summary>
    public class UserRecord
    {
        public string Name { get; set; }
        public string Password { get; set; }
        public bool IsWindowsAccount { get; set; }
        public string CloudKey { get; set; }
    }

    public class FieldRecord
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public FieldType Type { get; set; }
        public int Length { get; set; }
        public string DefaultValue { get; set; }
        public bool IsRequired { get; set; }
        public bool IsMultiValue { get; set; }
        public string Constraint { get; set; }
        public string ConstraintError { get; set; }
        public FieldFormat Format { get; set; }
        /// <summary>The pattern of a custom format, or the currency symbol of a currency format.</summary>
        public string FormatPattern { get; set; }
        public bool IsIndexed { get; set; }
        public bool IsReadOnly { get; set; }
        public List<string> Items { get; set; } = new List<string>();
        /// <summary>A dynamic field's parent fields, and its choices: each row holds the parents' values in order,
        /// then the choice.</summary>
        public List<string> Dependencies { get; set; } = new List<string>();
        public List<List<string>> DynamicRows { get; set; } = new List<List<string>>();
    }

    public class TemplateRecord
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public List<string> Fields { get; set; } = new List<string>();
        /// <summary>Multi-value groups: field name to group id (fields not named here are in no group).</summary>
        public Dictionary<string, int> Groups { get; set; } = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<int, string> GroupNames { get; set; } = new Dictionary<int, string>();
    }

    public class TagRecord
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string WatermarkText { get; set; }
        public bool IsSecure { get; set; }
    }

    public class LinkTypeRecord
    {
        public int Id { get; set; }
        public string SourceLabel { get; set; }
        public string TargetLabel { get; set; }
    }

    public class LinkRecord
    {
        public int SourceId { get; set; }
        public int TargetId { get; set; }
        public int LinkTypeId { get; set; }
        public string Comment { get; set; }
    }

    /// <summary>A field value kept with its kind: s string, n number (decimal), i integer, d date/time, t time of day.</summary>
    public class StoredValue
    {
        public string Kind { get; set; }
        public string Text { get; set; }
    }

    public class PageRecord
    {
        public int PageId { get; set; }
        /// <summary>Each annotation as JSON with its type name.</summary>
        public List<string> Annotations { get; set; } = new List<string>();
    }

    public class EntryRecord
    {
        public int Id { get; set; }
        public int ParentId { get; set; }
        public string Name { get; set; }
        public EntryType Type { get; set; }
        public DateTime Created { get; set; }
        public int Flags { get; set; }
        public int? ShortcutTargetId { get; set; }
        public string Volume { get; set; }
        public string TemplateName { get; set; }
        public Dictionary<string, List<StoredValue>> Fields { get; set; } = new Dictionary<string, List<StoredValue>>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, List<int>> RowNumbers { get; set; } = new Dictionary<string, List<int>>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<int, string> Tags { get; set; } = new Dictionary<int, string>();
        public bool IsVersioned { get; set; }
        public int Version { get; set; }
        public string CheckedOutBy { get; set; }
        public string LockedBy { get; set; }
        public List<PageRecord> Pages { get; set; } = new List<PageRecord>();
        public string EdocMimeType { get; set; }
        public string Extension { get; set; }
        public string Comment { get; set; }
        public byte[] GeoData { get; set; }
        public string GeoText { get; set; }
        public List<LinkRecord> Links { get; set; } = new List<LinkRecord>();
        public bool IsIndexed { get; set; }
        public int NextItemId { get; set; } = 1;
    }
}
