using System;
using System.Collections.Generic;
using System.IO;

namespace Obnevio.QuickFields.Models
{
    /// <summary>
    /// Something captured into a batch (a page or a document): an ID within the batch and its
    /// tokens. Saved with the document in the local store, so it is serializable.
    /// </summary>
    [Serializable]
    public abstract class BatchItem
    {
        protected BatchItem()
        {
            Tokens = new Dictionary<string, object>();
        }

        public string ID { get; set; }

        public string BatchID { get; set; }

        public Dictionary<string, object> Tokens { get; private set; }

        /// <summary>
        /// Adds a token. An existing token of that name is only overwritten when replace is true.
        /// </summary>
        public void AddToken(string name, object value, bool replace)
        {
            if (replace || !Tokens.ContainsKey(name))
            {
                Tokens[name] = value;
            }
        }

        public void AddTokens(IDictionary<string, object> tokens, bool replace = false)
        {
            if (tokens != null)
            {
                foreach (KeyValuePair<string, object> token in tokens)
                {
                    AddToken(token.Key, token.Value, replace);
                }
            }
        }

        public bool RemoveToken(string name)
        {
            return Tokens.Remove(name);
        }

        /// <summary>
        /// Deletes the files the item keeps on disk.
        /// </summary>
        public abstract void DeleteFiles();

        protected static void DeleteFile(string fileName)
        {
            if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
            {
                File.Delete(fileName);
            }
        }
    }
}
