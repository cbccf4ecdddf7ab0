/*
 * Reconciles one stored tag definition with the repository. It looks the tag up by name, then by
 * id, and when neither lookup finds it, it removes the definition and its stored values from the
 * tag collection. Otherwise it copies the name, id, security type and description from the
 * database tag, stamps the current connection user and database name, and logs each difference
 * while reporting progress. Changes to name, id, type and description mark the collection
 * modified; changes to user and repository are written without marking it.
 */
using LFSO110Lib;
using Obnevio.BatchProcessor.ComponentModel;

namespace Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90
{
    public class TagUpdater : TagUpdateBase
    {
        /// <summary>
        /// The collection is passed by reference, so the deletions and MarkModified calls below act
        /// on the caller's object directly.
        /// </summary>
        public TagUpdater(Tags tagCollection) : base()
        {
            this.tagCollection = tagCollection;
        }

        protected override void OnRunUpdate()
        {
            TagProperties tagProperties = Context.ItemToUpdate as TagProperties;
            ILFTag databaseTag = null;
            bool foundByRepositoryInfo = false;

            // A null or empty name skips the name lookup, leaving only the id lookup.
            if (!string.IsNullOrEmpty(tagProperties.Name))
            {
                Context.FireStatusEvent(Resources.FindTagByName, tagProperties.Name, 10);
                databaseTag = RetrieveTagByName(tagProperties.Name);
            }

            // Ids of zero or below are never looked up, and migrations skip this branch, so during
            // a migration a tag can only be found by name.
            if (databaseTag == null && tagProperties.Id > 0 && !this.Context.IsMigrationUpdate)
            {
                // if the tag cannot be found by name, try searching for it by id instead
                Context.FireStatusEvent(Resources.FindTagById, tagProperties.Id, 25);
                databaseTag = RetrieveTagById(tagProperties.Id);
            }

            // Found by neither lookup, the tag is treated as gone from the repository. Its stored
            // values are removed first, guarded by ContainsTag, then its definition; the return
            // skips every property update.
            if (databaseTag == null)
            {
                if (tagCollection.TagValueStore.ContainsTag(tagProperties.Name))
                {
                    tagCollection.TagValueStore.RemoveTag(tagProperties.Name);
                }
                tagCollection.Definitions.Remove(tagProperties);
                tagCollection.MarkModified();
                Context.WriteUpdateAction(Resources.DeletedTag, tagProperties.Name, UpdateMessageType.Delete);
                return;
            }

            // Property progress starts at 60, leaving 40 points for the per-property steps below.
            float currentProgress = 0;
            float totalProgress = 60;
            Context.WriteUpdateAction(Resources.UpdatingTag, databaseTag.Name, UpdateMessageType.Update);

            if (foundByRepositoryInfo)
            {
                TagProperties tagConflict = null;
                if (tagCollection.TagValueStore.ContainsTag(tagProperties.Name))
                {
                    int checkCount = 0;
                    int numberOfTags = tagCollection.Definitions.Count;
                    currentProgress = 20f / (numberOfTags + 1);
                    foreach (TagProperties tagDefinition in tagCollection.Definitions)
                    {
                        Context.FireStatusEvent(Resources.CheckForTagConflict, ++checkCount, numberOfTags, (int)totalProgress);
                        totalProgress += currentProgress;
                        if (tagDefinition != tagProperties && string.Compare(tagDefinition.Name, tagProperties.Name, true) == 0)
                        { //if there is another tag with the same name
                            tagConflict = tagDefinition;
                            totalProgress = 80;
                            break;
                        }
                    }
                }

                if (tagConflict != null)
                {
                    Context.WriteUpdateAction(Resources.TagConflict, UpdateMessageType.Conflict);
                    return;
                }
            }

            int propertyProgress = 0;
            int numberOfProperties = 7; //Number of properties in TagProperties
            // Worked example: with totalProgress at 60, each step is (100 - 60) / (7 + 1) = 5, so
            // the status events report 60, 65, 70, 75, 80 and 85 as the six checks run.
            currentProgress = (100 - totalProgress) / (numberOfProperties + 1);
            Context.FireStatusEvent(Resources.UpdatingTagProperty, ++propertyProgress, numberOfProperties, (int)totalProgress);
            totalProgress += currentProgress;
            // String != is an ordinal, case-sensitive comparison, so a change in casing alone
            // counts as a rename and is logged.
            if (databaseTag.Name != tagProperties.Name)
            {
                Context.WriteUpdateAction(Resources.ModifyProperty, Resources.PropertyName, tagProperties.Name, databaseTag.Name, UpdateMessageType.Modify);
                tagProperties.Name = databaseTag.Name;
                tagCollection.MarkModified();
            }
            Context.FireStatusEvent(Resources.UpdatingTagProperty, ++propertyProgress, numberOfProperties, (int)totalProgress);
            totalProgress += currentProgress;
            if (databaseTag.ID != tagProperties.Id)
            {
                Context.WriteUpdateAction(Resources.ModifyProperty, Resources.PropertyId, tagProperties.Id, databaseTag.ID, UpdateMessageType.Modify);
                tagProperties.Id = databaseTag.ID;
                tagCollection.MarkModified();
            }
            Context.FireStatusEvent(Resources.UpdatingTagProperty, ++propertyProgress, numberOfProperties, (int)totalProgress);
            totalProgress += currentProgress;
            // The type follows IsSecure in both directions: a secure database tag forces
            // SecurityTag, any other forces InfoTag, and a tag already of the right type is left
            // untouched.
            if (databaseTag.IsSecure && tagProperties.TagType != TagType.SecurityTag)
            {
                Context.WriteUpdateAction(Resources.ChangedToSecurityTag, UpdateMessageType.Modify);
                tagProperties.TagType = TagType.SecurityTag;
                tagCollection.MarkModified();
            }
            else if (!databaseTag.IsSecure && tagProperties.TagType != TagType.InfoTag)
            {
                Context.WriteUpdateAction(Resources.ChangedToInfoTag, UpdateMessageType.Modify);
                tagProperties.TagType = TagType.InfoTag;
                tagCollection.MarkModified();
            }
            Context.FireStatusEvent(Resources.UpdatingTagProperty, ++propertyProgress, numberOfProperties, (int)totalProgress);
            totalProgress += currentProgress;
            if (databaseTag.Description != tagProperties.Description)
            {
                Context.WriteUpdateAction(Resources.ModifyProperty, Resources.PropertyDescription, tagProperties.Description, databaseTag.Description, UpdateMessageType.Modify);
                tagProperties.Description = databaseTag.Description;
                tagCollection.MarkModified();
            }
            Context.FireStatusEvent(Resources.UpdatingTagProperty, ++propertyProgress, numberOfProperties, (int)totalProgress);
            totalProgress += currentProgress;
            // User and repository come from the current connection and database rather than from
            // the database tag, so each run stamps the tag with the account and repository
            // performing the update.
            string user = Connection.UserName;
            if (tagProperties.User != user)
            {
                Context.WriteUpdateAction(Resources.ModifyProperty, Resources.PropertyUser, tagProperties.User, user, UpdateMessageType.Modify);
                tagProperties.User = user;
            }
            Context.FireStatusEvent(Resources.UpdatingTagProperty, ++propertyProgress, numberOfProperties, (int)totalProgress);
            totalProgress += currentProgress;
            string repository = Database.Name;
            if (tagProperties.Repository != repository)
            {
                Context.WriteUpdateAction(Resources.ModifyProperty, Resources.PropertyRepository, tagProperties.Repository, repository, UpdateMessageType.Modify);
                tagProperties.Repository = repository;
            }
        }

        /// <summary>
        /// The collection owning the tag being updated; it holds both Definitions and
        /// TagValueStore.
        /// </summary>
        private Tags tagCollection;
    }
}
