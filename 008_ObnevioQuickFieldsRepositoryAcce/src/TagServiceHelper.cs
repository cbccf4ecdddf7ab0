using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.QuickFields.Connection.Models.Application;
using Obnevio.QuickFields.Connection.Utilities;
using Obnevio.RepositoryAccess;
using Obnevio.QuickFields.Connection;

namespace Obnevio.QuickFields.RepositoryAccess
{
    /// <summary>
    /// Helper class used for tag services.
    /// </summary>
    public static class TagServiceHelper
    {
        /// <summary>
        /// Helper method for builfing a Tag definition collection from an LF Connection object.
        /// </summary>
        /// <param name="lfConn">A BriviZo object for creating this method.</param>
        public static List<System.Tuple<string, Connection.TagDefinition>> TagHelper(BriviZo lfConn)
        {
            var tagList = new List<System.Tuple<string, Connection.TagDefinition>>();
            using (var reader = Obnevio.RepositoryAccess.Tag.EnumAll(lfConn.ISession))
            {
                // The reader is disposed when the enumeration finishes.
                foreach (ITagInfo info in reader)
                {
                    // Each item is cast to the concrete TagInfo type, so an ITagInfo of any other
                    // type throws InvalidCastException.
                    var laserTagInfo = (Obnevio.RepositoryAccess.TagInfo)info;
                    var tagDefinition = LoadTagDefinition(laserTagInfo);
                    // Each pair holds the tag name and the converted definition.
                    tagList.Add(new System.Tuple<string, Connection.TagDefinition>(laserTagInfo.Name, tagDefinition));
                }
            }
            return tagList;
        }

        /// <summary>
        /// Helper method to convert a TagInfo object to a TagDefinition obejct.
        /// </summary>
        /// <param name="tagInfo">A TagInfo object to convert.</param>
        public static Obnevio.QuickFields.Connection.TagDefinition LoadTagDefinition(Obnevio.RepositoryAccess.TagInfo tagInfo)
        {
            return new Obnevio.QuickFields.Connection.TagDefinition(tagInfo.Name, tagInfo.Description, tagInfo.Id, tagInfo.IsSecure);
        }
    }
}
