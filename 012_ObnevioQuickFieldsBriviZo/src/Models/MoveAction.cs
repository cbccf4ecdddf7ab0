/*
 * Run turns Path into a folder ID and then moves the original entry there, while tokens are
 * resolved from the resolved entry's document info. The steps run in this order: token resolution,
 * stripping of the repository name, trimming to one leading backslash, folder creation, and the
 * move with the MakeNameUnique option.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.RepositoryAccess;
using Obnevio.RepositoryAccess;

namespace Obnevio.QuickFields.Models
{
    /// <summary>
    /// Post-processing action that moves a stored entry into a folder (created when missing): Properties/Path, as
    /// the folder browser gives it (it may start with the repository's name) and with tokens.
    /// </summary>
    public class MoveAction : ILFCEPostProcess
    {
        public string Path { get; private set; }

        public void ReadXml(XmlReader reader)
        {
            Path = (string)((XElement)XNode.ReadFrom(reader)).Element("Properties")?.Element("Path") ?? string.Empty;
        }

        internal void Run(int originalEntryID, int resolvedEntryID, RepositoryAccess.BriviZo lfConn, TokenResolver tokenResolver)
        {
            Session session = lfConn;
            string path = Path;
            // Without a resolver, or when the path has no tokens, the path is used as written.
            if (tokenResolver != null && TokenResolver.ContainsTokens(path))
            {
                using (DocumentInfo document = Obnevio.RepositoryAccess.Document.GetDocumentInfo(resolvedEntryID, session))
                {
                    path = tokenResolver.ResolveTokens(path, document);
                }
            }
            string repositoryName = session.Repository.Name;
            // In repository Repo, "Repo\Inbox" becomes "\Inbox" and "Repo" becomes empty;
            // "RepoX\Inbox" is left alone, because the backslash must follow the name.
            if (path.StartsWith(repositoryName + "\\", StringComparison.OrdinalIgnoreCase) || path.Equals(repositoryName, StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring(repositoryName.Length);
            }
            // " Inbox\ " becomes "\Inbox", and an empty path becomes "\".
            path = "\\" + path.Trim().Trim('\\');
            // The bare "\" path uses ID 1 directly and creates no folder.
            int folderId = path == "\\" ? 1 : LFUtil.CreateFolders(path, string.Empty, EntryNameOption.Default, session);
            Entry.Move(originalEntryID, folderId, EntryNameOption.MakeNameUnique, session);
        }
    }
}
