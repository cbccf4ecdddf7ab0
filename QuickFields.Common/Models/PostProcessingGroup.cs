using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Xml;
using System.Xml.Linq;
using Obnevio.QuickFields.Interfaces;

namespace Obnevio.QuickFields.Models
{
    /// <summary>
    /// A group of post-processing actions and the kinds of stored entries it applies to, as the post-processing
    /// dialog writes it: PostProcessingGroup with EntryType ("All" or a comma list of Document, EDoc,
    /// DocumentShortcut, EDocShortcut) and PostProcessingActions holding PostProcess elements.
    /// </summary>
    public class PostProcessingGroup
    {
        /// <summary>The entry kinds a raw type is made of (0 means any kind).</summary>
        public const int Document = 1, EDoc = 2, DocumentShortcut = 4, EDocShortcut = 8;

        private readonly ILFCEPostProcessingService postProcessingService;

        public PostProcessingGroup(ILFCEPostProcessingService postProcessingService)
        {
            this.postProcessingService = postProcessingService;
            Actions = new List<ILFCEPostProcess>();
        }

        public List<ILFCEPostProcess> Actions { get; private set; }

        /// <summary>The entry kinds (flags above) the group applies to.</summary>
        public int EntryTypes { get; private set; }

        /// <summary>Whether the group applies to an entry of the raw type (0 ignores the type).</summary>
        public bool ShouldRun(int rawType)
        {
            return rawType == 0 || (EntryTypes & rawType) != 0;
        }

        /// <summary>Reads the PostProcessingGroup element the reader is on and moves past it; actions of an
        /// unknown type are skipped.</summary>
        public void ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            var group = (XElement)XNode.ReadFrom(reader);
            EntryTypes = 0;
            foreach (string type in ((string)group.Element("EntryType") ?? string.Empty).Split(','))
            {
                switch (type.Trim())
                {
                    case "All":
                        EntryTypes |= Document | EDoc | DocumentShortcut | EDocShortcut;
                        break;
                    case "Document":
                        EntryTypes |= Document;
                        break;
                    case "EDoc":
                        EntryTypes |= EDoc;
                        break;
                    case "DocumentShortcut":
                        EntryTypes |= DocumentShortcut;
                        break;
                    case "EDocShortcut":
                        EntryTypes |= EDocShortcut;
                        break;
                }
            }

            Actions.Clear();
            foreach (XElement postProcess in group.Elements("PostProcessingActions").Elements("PostProcess"))
            {
                ILFCEPostProcess action = postProcessingService.CreatePostProcess((string)postProcess.Attribute("Type") ?? string.Empty);
                if (action != null)
                {
                    using (XmlReader actionReader = postProcess.CreateReader())
                    {
                        actionReader.MoveToContent();
                        action.ReadXml(actionReader);
                    }
                    Actions.Add(action);
                }
            }
        }

        /// <summary>Runs the group's actions on a stored entry.</summary>
        public void Run(int originalEntryID, int resolvedEntryID, SecureString connString, TokenResolver tokenResolver)
        {
            postProcessingService.RunGroupActions(new List<PostProcessingGroup> { this }, 0, originalEntryID, resolvedEntryID, connString, tokenResolver);
        }
    }
}
