using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.RepositoryAccess;

namespace Obnevio.QuickFields.Models
{
    /// <summary>
    /// Post-processing action that assigns tags (with their comments) to a stored document and removes others:
    /// Properties/TagCollection/Tag with Set and Description attributes and the tag name as text.
    /// </summary>
    public class AssignTagsAction : ILFCEPostProcess
    {
        /// <summary>Tag name, comment, and whether it is assigned (false: removed).</summary>
        public List<Tuple<string, string, bool>> Tags { get; private set; } = new List<Tuple<string, string, bool>>();

        public void ReadXml(XmlReader reader)
        {
            var postProcess = (XElement)XNode.ReadFrom(reader);
            Tags = postProcess.Elements("Properties").Elements("TagCollection").Elements("Tag")
                .Select(t => Tuple.Create(t.Value, (string)t.Attribute("Description") ?? string.Empty, string.Equals((string)t.Attribute("Set"), "True", StringComparison.OrdinalIgnoreCase)))
                .ToList();
        }

        internal void Run(int originalEntryID, int resolvedEntryID, RepositoryAccess.BriviZo lfConn, TokenResolver tokenResolver)
        {
            AssignTagsActionHelper.AssignTagsHelper(resolvedEntryID, lfConn, Tags, tokenResolver ?? new TokenResolver());
        }
    }
}
