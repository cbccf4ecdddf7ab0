using System.Collections.Generic;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.Collections;
using LFSO110Lib;
using Obnevio.BatchProcessor;

namespace Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90
{
    /// <summary>
    /// Brings the repository info's archived tag list in line with the repository's tag collection,
    /// adding new tags, updating matched ones and reporting the unmatched ones as deleted.
    /// </summary>
    public class RepositoryInfoTagUpdater : TagUpdateBase
    {
        public RepositoryInfoTagUpdater(RepositoryInfo repositoryInfo) : base()
        {
            this.repositoryInfo = repositoryInfo;
        }

        protected override void OnRunUpdate()
        {
            // Works on a copy so matched tags can be removed from it; whatever is left after
            // matching is the set of deleted tags.
            List<TagProperties> currentTags = new List<TagProperties>(this.repositoryInfo.Tags);
            List<Pair<ILFTag, TagProperties>> tagsToUpdate = new List<Pair<ILFTag, TagProperties>>();
            List<TagProperties> updatedTags = new List<TagProperties>();
            List<TagProperties> newTags = new List<TagProperties>();
            ILFCollection databaseTags = this.RetrieveDatabaseTagCollection();
            // Must run before NotifyTagsDeleted, because it is what removes the matched entries
            // from currentTags.
            this.RetrieveUpdateList(currentTags, tagsToUpdate, databaseTags, 20, 30);
            // The non-short-circuit | makes both calls always run, so deletions are logged even
            // when the update list reports a change, and the reverse.
            if (this.NotifyTagsDeleted(currentTags) | this.ProcessUpdateList(tagsToUpdate, updatedTags, newTags, 50, 50))
            {
                this.repositoryInfo.UpdateArchivedTags(updatedTags, newTags, currentTags);
            }
        }

        /// <summary>
        /// Goes through the update list, and updates the tags
        /// </summary>
        /// <param name="tagsToUpdate">The list of tags retrieved from the database</param>
        /// <param name="updatedTags">The list to fill with properties of the updated tags</param>
        /// <param name="newTags">The list to fill with properties of new tags</param>
        /// <param name="currentProgress">The progress overall that has been made so far</param>
        /// <param name="totalProgress">The amount of progress this step is be worth</param>
        /// <returns>Whether a tag was modified</returns>
        protected virtual bool ProcessUpdateList(List<Pair<ILFTag, TagProperties>> tagsToUpdate, List<TagProperties> updatedTags, List<TagProperties> newTags, float currentProgress, float totalProgress)
        {
            bool hasChanged = false;
            // Dividing by Count + 1 keeps the divisor non-zero for an empty list; with 4 tags and
            // 50 points each step is worth 10.
            float progressPerLoop = totalProgress / (tagsToUpdate.Count + 1);

            foreach (Pair<ILFTag, TagProperties> tagPair in tagsToUpdate)
            {
                ILFTag databaseTag = tagPair.First;
                TagProperties tagToUpdate = tagPair.Second;
                currentProgress += progressPerLoop;
                // A null second item marks a repository tag with no saved match, so it is created
                // rather than updated.
                if (tagToUpdate != null)
                {
                    this.Context.WriteLogMessage(string.Format(Resources.UpdatingTag, tagToUpdate.Name));
                    hasChanged |= this.UpdateTagProperties(tagToUpdate, databaseTag, currentProgress, progressPerLoop);
                }
                else
                {
                    tagToUpdate = this.CreateNewTag(databaseTag);
                    this.Context.WriteUpdateAction(string.Format(Resources.AddedNewTag, databaseTag.Name), UpdateMessageType.Added);
                    this.Context.FireStatusEvent(string.Format(Resources.AddedNewTag, databaseTag.Name), (int)currentProgress);
                    hasChanged = true;
                    newTags.Add(tagToUpdate);
                }

                // Both updated and newly created tags go here, so this list ends up holding every
                // tag the repository still has.
                updatedTags.Add(tagToUpdate);
            }

            return hasChanged;
        }

        /// <summary>
        /// Notify user of any tags that have been deleted
        /// </summary>
        /// <param name="currentTags">The list of current tags in Obnevio</param>
        /// <returns>Whether tags have been deleted or not</returns>
        protected virtual bool NotifyTagsDeleted(List<TagProperties> currentTags)
        {
            bool hasChanged = false;
            // Every entry still in the list was left unmatched by RetrieveUpdateList, so any entry
            // at all counts as a change.
            foreach (TagProperties tagProperties in currentTags)
            {
                hasChanged = true;
                this.Context.WriteUpdateAction(Resources.DeletedTag, tagProperties.Name, UpdateMessageType.Delete);
            }

            return hasChanged;
        }

        /// <summary>
        /// Retrieves a list to update, and starts updating the ones already present
        /// </summary>
        /// <param name="currentTags">The list of current database tags</param>
        /// <param name="tagsToUpdate">The list of tags to update</param>
        /// <param name="databaseTags">The tags from the database to compare with</param>
        /// <param name="currentProgress">The progress overall that has been made so far</param>
        /// <param name="totalProgress">The amount of progress this step is be worth</param>
        protected virtual void RetrieveUpdateList(List<TagProperties> currentTags, List<Pair<ILFTag, TagProperties>> tagsToUpdate, ILFCollection databaseTags, float currentProgress, float totalProgress)
        {
            // The + 1 keeps the divisor non-zero for an empty collection and leaves a final slice
            // of the range unused.
            float progressPerLoop = totalProgress / (databaseTags.Count + 1);
            // The collection is indexed from 1, so the loop runs from 1 to Count inclusive.
            for (int i = 1; i <= databaseTags.Count; i++)
            {
                ILFTag databaseTag = (ILFTag)databaseTags[i];
                int tagIndex = this.FindTag(databaseTag, currentTags);

                this.Context.FireStatusEvent(Resources.SearchingForNewTags, (int)currentProgress);
                currentProgress += progressPerLoop;

                TagProperties existingTag = tagIndex == -1 ? null : currentTags[tagIndex];
                Pair<ILFTag, TagProperties> tagToUpdate = new Pair<ILFTag, TagProperties>(databaseTag, existingTag);
                tagsToUpdate.Add(tagToUpdate);
                if (existingTag != null)
                { //we save the original tag in case something is different, so we can update the name if necessary
                    // A snapshot is kept only when the name differs, or always during migration,
                    // so later steps can compare against the old name.
                    if (this.Context.IsMigrationUpdate || !string.Equals(existingTag.Name, databaseTag.Name)) // for migration, always compare to Obnevio database tag definitions when name does not match
                    {
                        existingTag.OriginalItem = new ObnevioItemProperties(existingTag);
                    }
                    // Removing the match stops a second repository tag from matching the same
                    // saved entry and leaves only deleted tags behind.
                    currentTags.RemoveAt(tagIndex);
                }
            }
        }

        /// <summary>
        /// Creates a new tag definition from the given database tag
        /// </summary>
        /// <param name="databaseTag">The database tag definition</param>
        /// <returns>The created TagDefinition</returns>
        protected virtual TagProperties CreateNewTag(ILFTag databaseTag)
        {
            return new TagProperties()
            {
                Id = databaseTag.ID,
                Name = databaseTag.Name,
                Description = databaseTag.Description,
                TagType = databaseTag.IsSecure ? TagType.SecurityTag : TagType.InfoTag,
                Repository = this.Database.Name,
                User = this.Connection.UserName
            };
        }

        /// <summary>
        /// Finds a tag definition based on the tag returned from the database
        /// </summary>
        /// <param name="databaseTag">The tag definition to find</param>
        /// <param name="currentTags">The list of current database tags</param>
        /// <returns>The index of the tag in the list, and -1 if not found</returns>
        protected virtual int FindTag(ILFTag databaseTag, List<TagProperties> currentTags)
        {
            for (int i = 0; i < currentTags.Count; i++)
            {
                TagProperties tagProperties = currentTags[i];
                // During migration ids are not compared; a match is made on the name alone.
                if (this.Context.IsMigrationUpdate) // for migration, only compares the names
                {
                    if (string.Equals(databaseTag.Name, tagProperties.Name, System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        return i;
                    }
                }
                else
                {
                    // The id is checked before the name on each entry, but the first entry that
                    // matches either one wins, so an earlier name match beats a later id match.
                    if (databaseTag.ID == tagProperties.Id)
                    {
                        return i;
                    }

                    if (string.Equals(databaseTag.Name, tagProperties.Name, System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Updates the properties of the tag definition
        /// </summary>
        /// <param name="tagToUpdate">The tag to update</param>
        /// <param name="databaseTag">The database tag to update from</param>
        /// <param name="currentProgress">The progress overall that has been made so far</param>
        /// <param name="totalProgress">The amount of progress this step is be worth</param>
        /// <returns>True if the properties was changed, otherwise false</returns>
        protected virtual bool UpdateTagProperties(TagProperties tagToUpdate, ILFTag databaseTag, float currentProgress, float totalProgress)
        {
            bool hasChanged = false;
            int propertyProgress = 0;
            // Seven steps are counted, yet only six status events fire, so the reported count
            // never reaches its total.
            int numberOfProperties = 7; //number of properties in TagProperties excluding OriginalItem
            // With 50 points per tag, each property step is worth 50 / 8 = 6.25.
            float progressPerProperty = totalProgress / (numberOfProperties + 1);
            this.Context.FireStatusEvent(Resources.UpdatingTagProperty, ++propertyProgress, numberOfProperties, (int)currentProgress);
            currentProgress += progressPerProperty;
            if (databaseTag.Name != tagToUpdate.Name)
            {
                this.Context.WriteUpdateAction(Resources.ModifyProperty, Resources.PropertyName, tagToUpdate.Name, databaseTag.Name, UpdateMessageType.Modify);
                tagToUpdate.Name = databaseTag.Name;
                hasChanged = true;
            }
            this.Context.FireStatusEvent(Resources.UpdatingTagProperty, ++propertyProgress, numberOfProperties, (int)currentProgress);
            currentProgress += progressPerProperty;
            if (databaseTag.ID != tagToUpdate.Id)
            {
                this.Context.WriteUpdateAction(Resources.ModifyProperty, Resources.PropertyId, tagToUpdate.Id, databaseTag.ID, UpdateMessageType.Modify);
                tagToUpdate.Id = databaseTag.ID;
                hasChanged = true;
            }
            this.Context.FireStatusEvent(Resources.UpdatingTagProperty, ++propertyProgress, numberOfProperties, (int)currentProgress);
            currentProgress += progressPerProperty;
            if (databaseTag.IsSecure && tagToUpdate.TagType != TagType.SecurityTag)
            {
                this.Context.WriteUpdateAction(Resources.ChangedToSecurityTag, UpdateMessageType.Modify);
                tagToUpdate.TagType = TagType.SecurityTag;
                hasChanged = true;
            }
            else if (!databaseTag.IsSecure && tagToUpdate.TagType != TagType.InfoTag)
            {
                this.Context.WriteUpdateAction(Resources.ChangedToInfoTag, UpdateMessageType.Modify);
                tagToUpdate.TagType = TagType.InfoTag;
                hasChanged = true;
            }
            this.Context.FireStatusEvent(Resources.UpdatingTagProperty, ++propertyProgress, numberOfProperties, (int)currentProgress);
            currentProgress += progressPerProperty;
            if (databaseTag.Description != tagToUpdate.Description)
            {
                this.Context.WriteUpdateAction(Resources.ModifyProperty, Resources.PropertyDescription, tagToUpdate.Description, databaseTag.Description, UpdateMessageType.Modify);
                tagToUpdate.Description = databaseTag.Description;
                hasChanged = true;
            }
            this.Context.FireStatusEvent(Resources.UpdatingTagProperty, ++propertyProgress, numberOfProperties, (int)currentProgress);
            currentProgress += progressPerProperty;
            // The user and repository take their values from the current connection, so a run by a
            // different user or against another repository marks every tag as changed.
            string user = this.Connection.UserName;
            if (tagToUpdate.User != user)
            {
                this.Context.WriteUpdateAction(Resources.ModifyProperty, Resources.PropertyUser, tagToUpdate.User, user, UpdateMessageType.Modify);
                tagToUpdate.User = user;
                hasChanged = true;
            }
            this.Context.FireStatusEvent(Resources.UpdatingTagProperty, ++propertyProgress, numberOfProperties, (int)currentProgress);
            currentProgress += progressPerProperty;
            string repository = this.Database.Name;
            if (tagToUpdate.Repository != repository)
            {
                this.Context.WriteUpdateAction(Resources.ModifyProperty, Resources.PropertyRepository, tagToUpdate.Repository, repository, UpdateMessageType.Modify);
                tagToUpdate.Repository = repository;
                hasChanged = true;
            }

            return hasChanged;
        }

        private RepositoryInfo repositoryInfo;
    }
}
