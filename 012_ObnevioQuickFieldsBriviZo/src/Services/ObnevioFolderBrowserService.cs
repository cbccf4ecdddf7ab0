/*
 * Shows a repository folder picker for a registered connection and returns the chosen path, or the
 * initial path when nothing is chosen.
 */
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.BriviZo.UI;
using Obnevio.QuickFields.RepositoryAccess;
using System.Windows.Forms;

namespace Obnevio.QuickFields.BriviZo.Services
{
  public class ObnevioFolderBrowserService : IFolderBrowserService
  {
    private readonly BriviZoManager lfConnManager;

    public ObnevioFolderBrowserService(IBriviZoManager lfConnManager)
    {
      this.lfConnManager = lfConnManager as BriviZoManager;
    }

    public string BrowseFolder(string connectionID, string initialPath)
    {
      // An empty connection ID, a cancelled dialog or any exception, such as one for an
      // unregistered ID, all return initialPath unchanged.
      try
      {
        if (!string.IsNullOrEmpty(connectionID))
        {
          using (RepositoryAccess.BriviZo lfConn = this.lfConnManager.GetConnection(connectionID))
          {
            LfFolderBrowserDialog dialog = new LfFolderBrowserDialog();
            dialog.ConfigureDialog(lfConn, initialPath, true, 1);
            if (dialog.ShowDialog() == DialogResult.OK)
            {
              return dialog.SelectedEntryPath;
            }
          }
        }
      }
      catch {}
      return initialPath;
    }
  }
}
