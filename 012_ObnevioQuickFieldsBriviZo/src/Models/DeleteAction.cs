/*
 * ReadXml only consumes the action's element, because the action has no settings to read.
 */
using System.Xml;
using System.Xml.Linq;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.RepositoryAccess;

namespace Obnevio.QuickFields.Models
{
    /// <summary>
    /// Post-processing action that deletes the stored entry.
    /// </summary>
    public class DeleteAction : ILFCEPostProcess
    {
        public void ReadXml(XmlReader reader)
        {
            XNode.ReadFrom(reader);
        }

        internal void Run(int originalEntryID, int resolvedEntryID, RepositoryAccess.BriviZo lfConn, TokenResolver tokenResolver)
        {
            // Uses the original entry ID, not the resolved one that the assign actions pass on.
            DeleteActionHelper.DeleteHelper(originalEntryID, lfConn);
        }
    }
}
