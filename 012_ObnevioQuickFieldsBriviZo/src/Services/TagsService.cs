using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.RepositoryAccess;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LfConn = Obnevio.QuickFields.RepositoryAccess.BriviZo;

namespace Obnevio.QuickFields.BriviZo.Services
{
    /// <summary>
    /// Caches tag definitions per connection ID so repeated lookups avoid going back to the
    /// repository.
    /// </summary>
    public class TagsService : ITagsService
    {
        private readonly BriviZoManager lfConnManager;

        // the lowest level dictionary is the tag definitions and it maps each tag name to its definition for that connection
            // the higher level dictionaries (both of them) map the connection ID to the tag name to the tag definition.
        private Dictionary<string, Dictionary<string, TagDefinition>> tagDefinitions;
        /// <summary>
        /// Connections whose full tag list has already been loaded, so GetAllTagsAsync can answer
        /// from the cache.
        /// </summary>
        private HashSet<string> hasAllTagsConnections;

        public TagsService(IBriviZoManager lfConnManager)
        {
            // If the manager given is not a BriviZoManager this field stays null and fetching
            // tags throws on first use.
            this.lfConnManager = lfConnManager as BriviZoManager;

            tagDefinitions = new Dictionary<string, Dictionary<string, TagDefinition>>();
            hasAllTagsConnections = new HashSet<string>();
        }
        public void ClearDefinitions()
        {
            tagDefinitions.Clear();
            hasAllTagsConnections.Clear();
        }

        public async Task<IEnumerable<TagDefinition>> GetTagDefinitionsAsync(string connectionID, IEnumerable<string> tagNames)
        {
            if (tagNames is null)
            {
                throw new ArgumentNullException();
            }

            // The fields and tags panes load the tags of a selection and all tags at once: the cache is shared.
            bool hasAllTags = false;
            var tagDefinitions = new List<TagDefinition>();
            lock (this.tagDefinitions)
            {
            var connectionFilled = this.tagDefinitions.ContainsKey(connectionID);
            if (!connectionFilled)
            {
                this.tagDefinitions[connectionID] = new Dictionary<string, TagDefinition>();
            }
            // Despite its name, this flag is set when at least one requested tag is missing from
            // the cache and a fetch is needed.
            foreach (var tagName in tagNames)
            {
                if (!this.tagDefinitions[connectionID].ContainsKey(tagName))
                {
                    hasAllTags = true;
                    break;
                }
                tagDefinitions.Add(this.tagDefinitions[connectionID][tagName]);
            }
            }
            if (hasAllTags)
            {
                // If any tag is missing, all tags are fetched and the result is rebuilt, so
                // callers never get a mix of cached and partial results.
                tagDefinitions.Clear(); // avoid partial results
                var tagSet = new HashSet<string>(tagNames);
                using (var lfConn = CreateLFSession(connectionID))
                {
                    // If no connection can be made, the empty list is returned even though some
                    // tags were requested.
                    if (lfConn != null) // Check that we were able to connect to Obnevio
                    {
                        await Task.Run(() =>
                        {
                            // get tags from the connection. Only return the tags that were requested
                            foreach (var (tagName, tagDef) in TagServiceHelper.TagHelper(lfConn))
                            {
                                var quickFieldsTagDef = new QuickFields.Models.TagDefinition(tagDef.Name,
                                    tagDef.Description,
                                    tagDef.ID,
                                    tagDef.IsSecurityTag);
                                // Every tag on the connection is cached, not only the requested
                                // ones, so later requests for other tags hit the cache.
                                lock (this.tagDefinitions)
                                {
                                this.tagDefinitions[connectionID][tagName] = quickFieldsTagDef;
                                }
                                if (tagSet.Contains(tagName))
                                {
                                    tagDefinitions.Add(quickFieldsTagDef);
                                }
                            }
                            // The whole list was loaded, so GetAllTagsAsync will not fetch it
                            // again.
                            lock (this.tagDefinitions)
                            {
                            hasAllTagsConnections.Add(connectionID); // avoid future problems where only some tags are requested sequentially
                            }
                        });
                    }
                }
            }
            return tagDefinitions;
        }
        public async Task<IEnumerable<TagDefinition>> GetAllTagsAsync(string connectionID)
        {
            bool hasAllTags;
            lock (this.tagDefinitions)
            {
            var connectionFilled = tagDefinitions.ContainsKey(connectionID);
            if (!connectionFilled)
            {
                tagDefinitions[connectionID] = new Dictionary<string, TagDefinition>();
            }
            hasAllTags = hasAllTagsConnections.Contains(connectionID);
            }
            if (!hasAllTags)
            {
                using (var lfConn = CreateLFSession(connectionID))
                {
                    if (lfConn != null) // Check that we were able to connect to Obnevio
                    {
                        await Task.Run(() =>
                        {
                            // get tags from the connection
                            foreach (var (tagName, tagDef) in Obnevio.QuickFields.RepositoryAccess.TagServiceHelper.TagHelper(lfConn))
                            {
                                var quickFieldsTagDef = new QuickFields.Models.TagDefinition(tagDef.Name,
                                    tagDef.Description,
                                    tagDef.ID,
                                    tagDef.IsSecurityTag);
                                lock (this.tagDefinitions)
                                {
                                this.tagDefinitions[connectionID][tagName] = quickFieldsTagDef;
                                }
                            }
                            lock (this.tagDefinitions)
                            {
                            hasAllTagsConnections.Add(connectionID);
                            }
                        });
                    }
                }
            }
            // When the connection failed and nothing was cached, this returns an empty collection
            // instead of throwing.
            lock (this.tagDefinitions)
            {
            return this.tagDefinitions[connectionID].Values.ToList();
            }
        }
        private LfConn CreateLFSession(string connectionID)
        {
            return lfConnManager.GetConnection(connectionID);
        }
    }
}
