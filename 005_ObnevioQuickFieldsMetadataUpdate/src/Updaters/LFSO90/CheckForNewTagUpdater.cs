/*
 * Finds repository tags that have no entry in the tag definitions by matching IDs, then appends a
 * new TagProperties for each of them. Each new entry is filled from the repository tag, the
 * current repository name and the connection user. Progress runs from 0 to 50 while matching and
 * from 50 to 100 while adding. Matched repository tags are released at once, while unmatched ones
 * are kept for the second pass.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using LFCS = Obnevio.BatchProcessor.ComponentModel;
using QFCS = Obnevio.QuickFields.ComponentModel;
using LFSO = LFSO110Lib;
using Obnevio.QuickFields.MetadataUpdater.Conflicts;
using Obnevio.QuickFields.MetadataUpdater;
using System.Collections;
using LFBP = Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.BatchProcessor;

namespace Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90
{
    /// <summary>
    /// Represents a class for update tags
    /// </summary>
    public class CheckForNewTagUpdater : TagUpdateBase
    {
        #region CheckForNewTagUpdater Member

        /// <summary>
        /// Checks for new tag
        /// </summary>
        protected override void OnRunUpdate()
        {
            LFCS.Tags tagManager = Context.ItemToUpdate as LFCS.Tags;
            LFSO.ILFCollection tags = RetrieveDatabaseTagCollection();

            // A null list is replaced with an empty one so the count and the later Add calls work.
            if (tagManager.Definitions == null)
            {
                tagManager.Definitions = new List<LFCS.TagProperties>() as IList<LFCS.TagProperties>;
            }
            int numTo = tags.Count * tagManager.Definitions.Count;
            // Matching gets the first half of the bar, one step per comparison: 4 repository tags
            // and 5 definitions give 20 comparisons of 2.5 each.
            float incFactor = (float)(50.0 / numTo);

            float progress = 0;
            int numTagDef = tagManager.Definitions.Count;
            // Working copy: each matched definition is removed from it so later repository tags
            // scan fewer entries, while Definitions is left untouched until new tags are added.
            List<LFCS.TagProperties> newTags = new List<LFCS.TagProperties>(tagManager.Definitions);
            List<LFSO.ILFTag> missingTags = new List<LFSO.ILFTag>();
            // The repository collection is indexed from 1.
            for (int i = 1; i <= tags.Count; i++)
            {
                LFSO.ILFTag databaseTag = (LFSO.ILFTag)tags[i];

                bool found = false;

                for (int j = 0; j < newTags.Count; j++)
                {
                    progress += incFactor;
                    Context.FireStatusEvent(Resources.SearchingForNewTags, (int)progress);
                    if (newTags[j].Id == databaseTag.ID)
                    {
                        found = true;
                        // On a match the bar jumps to the end of this tag's share, e.g. 2.5 × 5 ×
                        // 2 = 25 for the second tag.
                        progress = (float)(incFactor * numTagDef * i);
                        newTags.RemoveAt(j);
                    }

                }
                if (!found)
                {
                    missingTags.Add(databaseTag);
                }
                else
                {
                    Marshal.ReleaseComObject(databaseTag);
                }
            }

            progress = 50;
            // The +1 keeps the divisor non-zero when nothing is missing; 4 missing tags step by
            // 10.
            incFactor = (float)(50.0 / (missingTags.Count + 1));
            int count = 0;
            foreach (LFSO.ILFTag dbTag in missingTags)
            {
                Context.FireStatusEvent(string.Format(Resources.AddingNewTags, ++count, missingTags.Count), (int)progress);

                LFCS.TagProperties tag = new LFCS.TagProperties();
                tag.Id = dbTag.ID;
                tag.Name = dbTag.Name;
                tag.Description = dbTag.Description;
                // Secure repository tags become personal, all others public.
                tag.TagType = (dbTag.IsSecure) ? LFCS.TagType.Personal : LFCS.TagType.Public;
                tag.Repository = this.Database.Name;
                tag.User = this.GetService<LFSO.ILFConnection>().UserName;

                tagManager.Definitions.Add(tag);
                progress += incFactor;

                Context.WriteUpdateAction(string.Format(Resources.AddedNewTag, dbTag.Name), UpdateMessageType.Added);
            }
        }

        #endregion
    }
}
