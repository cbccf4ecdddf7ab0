/*
 * Resolves hypermedia links on RestItem objects: with no relation it returns the item's own Uri
 * link, otherwise the first Hyperlinks entry whose Relation matches exactly; the other helpers
 * append a query or an item id to such links.
 */
using Obnevio.QuickFields.Connection.Models.Rest;
using System;

namespace Obnevio.QuickFields.Connection
{
    public class RestHelper
    {
        public static string GetHyperLink<T>(T item, string relation = null) where T : RestItem
        {
            // Any exception inside is swallowed and reported as null, so null means no item, no
            // matching link or a failure.
            try
            {
                if (item == null)
                {
                    return null;
                }

                if (string.IsNullOrEmpty(relation))
                {
                    return (item.Uri != null && item.Uri.HypermediaLink != null) ? item.Uri.HypermediaLink : null;
                }

                if (item.Hyperlinks != null)
                {
                    foreach (var link in item.Hyperlinks)
                    {
                        if (link.Relation != null && link.Relation == relation)
                        {
                            return link.HypermediaLink;
                        }
                    }
                }

                return null;
            }
            catch
            {
                return null;
            }
        }
        public static string GetHyperLinkWithQuery<T>(T item, string relation, string query) where T : RestItem
        {
            string link = GetHyperLink(item, relation);
            // The query is appended verbatim, so it must carry its own leading separator such as
            // '?'.
            return (link != null) ? link + query : null;
        }

        public static string BuildItemLink(string itemsLink, int itemId)
        {
            return itemsLink + "/" + itemId.ToString();
        }
    }
}
