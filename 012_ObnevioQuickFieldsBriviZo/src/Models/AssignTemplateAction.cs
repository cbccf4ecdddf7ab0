/*
 * ReadXml fills Template and the clear flag, and must run before Run. Run hands both values, with
 * the resolved entry ID, to AssignTemplateActionHelper.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.RepositoryAccess;

namespace Obnevio.QuickFields.Models
{
    /// <summary>
    /// Post-processing action that assigns a template to a stored document: Properties/Template and
    /// Properties/ClearFieldsFromPreviousTemplate.
    /// </summary>
    public class AssignTemplateAction : ILFCEPostProcess
    {
        public string Template { get; private set; }

        public bool ClearFieldsFromPreviousTemplate { get; private set; }

        public void ReadXml(XmlReader reader)
        {
            var properties = ((XElement)XNode.ReadFrom(reader)).Element("Properties");
            // A missing Properties or Template element gives an empty string, not null.
            Template = (string)properties?.Element("Template") ?? string.Empty;
            // Only the text True, in any letter case, sets the flag; a missing element or any
            // other text leaves it false.
            ClearFieldsFromPreviousTemplate = string.Equals((string)properties?.Element("ClearFieldsFromPreviousTemplate"), "True", StringComparison.OrdinalIgnoreCase);
        }

        internal void Run(int originalEntryID, int resolvedEntryID, RepositoryAccess.BriviZo lfConn, TokenResolver tokenResolver)
        {
            AssignTemplateActionHelper.AssignTemplateHelper(resolvedEntryID, lfConn, Template, ClearFieldsFromPreviousTemplate);
        }
    }
}
