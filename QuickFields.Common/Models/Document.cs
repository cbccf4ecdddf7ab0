using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.ViewModels;

namespace Obnevio.QuickFields.Models
{
    /// <summary>
    /// A captured document: its pages, its class, where and how it is to be stored, and its field
    /// values. Field values are kept as tokens named "_Field.NAME_" (the form the runtime and the
    /// field processes use).
    /// </summary>
    [Serializable]
    public class Document : BatchItem
    {
        private const string FieldTokenFormat = "_Field.{0}_";

        private readonly HashSet<string> unverifiedFields = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public Document()
        {
            Pages = new ObservableCollection<Page>();
            Errors = new List<DocumentError>();
            ValidationErrors = new ObservableCollectionEx<DocumentError>();
            Status = DocumentReviewState.ReadyForExport;
        }

        public static Document CreateDocument(string batchID, string id)
        {
            return new Document { BatchID = batchID, ID = id };
        }

        public string Name { get; set; }

        /// <summary>
        /// The class the document was identified as (empty when unidentified).
        /// </summary>
        public string DocumentClass => DocumentClassConfiguration?.Name ?? string.Empty;

        public ConfigurationItem DocumentClassConfiguration { get; set; }

        public ConfigurationItem SessionConfiguration { get; set; }

        public string ElectronicDocumentFile { get; set; }

        /// <summary>
        /// The folder path the document is stored in.
        /// </summary>
        public string Path { get; set; }

        public string Template { get; set; }

        public string Volume { get; set; }

        public string VersionComment { get; set; }

        public DocumentReviewState Status { get; set; }

        public ObservableCollection<Page> Pages { get; private set; }

        public int PageCount => Pages.Count;

        /// <summary>
        /// Messages from processing.
        /// </summary>
        public List<DocumentError> Errors { get; private set; }

        /// <summary>
        /// Results of the last validation.
        /// </summary>
        public ObservableCollectionEx<DocumentError> ValidationErrors { get; private set; }

        public FieldCollection Fields
        {
            get
            {
                var fields = new FieldCollection();
                foreach (KeyValuePair<string, object> token in Tokens.Where(t => IsFieldToken(t.Key)))
                {
                    string name = token.Key.Substring(7, token.Key.Length - 8);
                    fields.Add(new Field(name, token.Value) { IsVerified = !unverifiedFields.Contains(name) });
                }
                return fields;
            }
        }

        /// <summary>
        /// The tags assigned to the document (its "_Tag.NAME_" tokens, the value is the comment).
        /// </summary>
        public DocumentTagCollection Tags => new DocumentTagCollection(Tokens);

        public object GetFieldValue(string fieldName)
        {
            object value;
            return Tokens.TryGetValue(string.Format(FieldTokenFormat, fieldName), out value) ? value : null;
        }

        public void SetFieldValue(string fieldName, object value)
        {
            Tokens[string.Format(FieldTokenFormat, fieldName)] = value;
        }

        public bool RemoveField(string fieldName)
        {
            unverifiedFields.Remove(fieldName);
            return Tokens.Remove(string.Format(FieldTokenFormat, fieldName));
        }

        /// <summary>
        /// Marks a field as verified or not (a field process flags values it could not verify).
        /// </summary>
        public void SetFieldVerification(string fieldName, bool isVerified)
        {
            if (isVerified)
            {
                unverifiedFields.Remove(fieldName);
            }
            else
            {
                unverifiedFields.Add(fieldName);
            }
        }

        /// <summary>
        /// A deep copy, made by serializing the document.
        /// </summary>
        public object Clone()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                IFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, this);
                stream.Position = 0;
                return formatter.Deserialize(stream);
            }
        }

        public override void DeleteFiles()
        {
            foreach (Page page in Pages)
            {
                page.DeleteFiles();
            }
            DeleteFile(ElectronicDocumentFile);
        }

        private static bool IsFieldToken(string name)
        {
            return name.Length > 8 && name.StartsWith("_Field.", StringComparison.Ordinal) && name.EndsWith("_", StringComparison.Ordinal);
        }
    }
}
