/*
 * Wraps tag lookups for repository updaters and caches their results in the shared update context,
 * so later updaters in the same run reuse them instead of querying again. Every key starts with
 * the database name, so entries from different repositories never mix. It also keeps a
 * per-database map from tag id to name that is filled before tags change.
 */
using System.Collections.Generic;
using Obnevio.BatchProcessor.ComponentModel;
using LFSO110Lib;
using Obnevio.QuickFields.ComponentModel;
using LFSOException = Obnevio.BatchProcessor.LFSOException;

namespace Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90
{
    /// <summary>
    ///  Describes a tag update.
    /// </summary>
    public abstract class TagUpdateBase : LFSO90UpdateBase
    {
        #region Internal Methods

        /// <summary>
        /// The authorized-tag collection is fetched from the connection on the first call per
        /// database; later calls return the same cached collection.
        /// </summary>
        protected ILFCollection RetrieveDatabaseTagCollection()
        {
            string key = this.Database.Name + "_DatabaseTags";
            if (!this.Context.ContainsKey(key))
            {
                ILFCollection authTags = this.Connection.GetAuthorizedTags();
                this.Context[key] = authTags;
            }
            return (ILFCollection)this.Context[key];
        }

        /// <summary>
        /// Creates the map lazily and stores that instance in the context, so additions made
        /// through the returned dictionary persist for the rest of the run.
        /// </summary>
        protected IDictionary<int, string> GetPreupdateTagMap()
        {
            string key = this.Database.Name + "_PreUpdateMap";
            Dictionary<int, string> map = null;
            if (!this.Context.TryGetValue<Dictionary<int, string>>(key, out map))
            {
                map = new Dictionary<int, string>();
                this.Context[key] = map;
            }
            return map;
        }
        
        protected void AddTagToPreupdateMap(TagProperties tagToAdd)
        {
            // Indexer assignment means a repeated id overwrites the earlier name instead of
            // throwing.
            this.GetPreupdateTagMap()[tagToAdd.Id] = tagToAdd.Name;
        }

        protected ILFTag RetrieveTagByName(string tagName)
        {
            // The "_DatabaseTag_" and "_DatabaseTagId_" prefixes keep name and id entries apart,
            // so a tag named "5" never collides with tag id 5.
            string key = this.Database.Name + "_DatabaseTag_" + tagName;
            ILFTag tag = null;
            if (!this.Context.TryGetValue<ILFTag>(key, out tag))
            {
                try
                {
                    tag = this.Database.GetTagByName(tagName);
                    this.Context[key] = tag;
                }
                catch (System.Runtime.InteropServices.COMException comEx)
                {
                    if (Obnevio.BatchProcessor.LFSOException.IsLFSOException(comEx))
                    {
                        LFSOException ex = new LFSOException(comEx);
                        // Only an LFSO error with code 9077 is swallowed, and nothing is cached
                        // then, so null is returned and the next call queries again; any other
                        // exception propagates.
                        if (ex.ErrorCode != 9077)
                        {
                            throw;
                        }
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            return tag;
        }
        
        protected ILFTag RetrieveTagById(int tagId)
        {
            // Same caching and 9077 handling as RetrieveTagByName, keyed by id instead of name.
            string key = this.Database.Name + "_DatabaseTagId_" + tagId.ToString();
            ILFTag tag = null;
            if (!this.Context.TryGetValue<ILFTag>(key, out tag))
            {
                try
                {
                    tag = this.Database.GetTagByID(tagId);
                    this.Context[key] = tag;
                }
                catch (System.Runtime.InteropServices.COMException comEx)
                {
                    if (Obnevio.BatchProcessor.LFSOException.IsLFSOException(comEx))
                    {
                        LFSOException ex = new LFSOException(comEx);
                        if (ex.ErrorCode != 9077)
                        {
                            throw;
                        }
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            return tag;
        }
        #endregion
    }
}
