/*
 * Assigns or removes tags on one repository entry from a list of (name, value, assign) tuples,
 * then saves the entry once. Each tag is looked up by name, unknown tags are ignored, and an
 * exception while handling one tuple skips only that tuple. Before an assigned tag's value is
 * stored, its tokens are resolved against the entry.
 */
using Obnevio.RepositoryAccess;
using Obnevio.QuickFields.Connection;
using System;
using System.Collections.Generic;

namespace Obnevio.QuickFields.RepositoryAccess
{
    public static class AssignTagsActionHelper
    {
        #region Internal Methods

        public static void AssignTagsHelper (int resolvedEntryID, BriviZo lfConn, List<Tuple<string, string, bool>> tagsInfo, TokenResolver tokenResolver)
        {
            using (DocumentInfo documentInfo = Document.GetDocumentInfo(resolvedEntryID, lfConn.ISession))
            {
                // The assigned-tag list is read once before the loop, so removals are checked
                // against the tags present at the start, not against changes made by earlier
                // tuples.
                EntryTagCollection assignedTags = documentInfo.GetAssignedTags();

                foreach (Tuple<string, string, bool> tagInfo in tagsInfo)
                {
                    try
                    {
                        string tagName = tagInfo.Item1;
                        string tagValue = tagInfo.Item2;
                        bool isAssigned = tagInfo.Item3;

                        TagInfo tInfo = Tag.GetInfo(tagName, lfConn.ISession);
                        if (tInfo != null)
                        {
                            if (isAssigned)
                            {
                                tagValue = TokenUtility.ResolveTokens(tokenResolver, tagValue, documentInfo);
                                documentInfo.AssignTag(tInfo, tagValue);
                            }
                            else
                            {
                                foreach (IEntryTag entryTag in assignedTags)
                                {
                                    if (tInfo.Id == entryTag.TagId)
                                    {
                                        documentInfo.UnassignTag(tInfo.Id);
                                    }
                                }
                            }
                        }

                    }
                    catch (Exception) //continue if there are any exceptions
                    {
                        continue;
                    }
                }
                // Save runs even when some tuples failed, so the changes from the other tuples are
                // still stored.
                documentInfo.Save();
            }
        }
        #endregion
    }
}
