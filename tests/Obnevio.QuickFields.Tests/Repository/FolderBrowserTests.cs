using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Obnevio.QuickFields.BriviZo.UI;
using Xunit;

namespace Obnevio.QuickFields.Tests.Repository
{
    public class FolderBrowserTests
    {
        // The browser lists the repository lazily (folders first, documents only when asked for), opens on
        // the initial path and returns the chosen entry's path with the repository name.
        [Fact]
        public void BrowserListsEntriesAndSelectsTheInitialPath()
        {
            var repo = new TestRepository();
            repo.Storage.Store(repo.Capture("Doc", @"\In\Sub", null, null, null, "t"));
            repo.Storage.Store(repo.Capture("Top", @"\In", null, null, null, "t"));
            using (var conn = repo.Connect())
            using (var dialog = new LfFolderBrowserDialog())
            {
                dialog.ConfigureDialog(conn, @"\In\Sub", false, 1);
                // The dialog joins the last name with Path.Combine, which under Mono writes '/'.
                Assert.Equal(repo.Name + @"\In\Sub", dialog.SelectedEntryPath.Replace('/', '\\'));
                TreeView tree = dialog.Controls.OfType<TreeView>().Single();
                TreeNode root = tree.Nodes[0];
                Assert.Equal(repo.Name, root.Text);
                TreeNode inFolder = root.Nodes[0];
                Assert.Equal(new[] { "Sub", "Top" }, inFolder.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Equal(new[] { "Doc" }, inFolder.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
            }

            using (var conn = repo.Connect())
            using (var dialog = new LfFolderBrowserDialog())
            {
                dialog.ConfigureDialog(conn, null, true, 1);
                TreeNode inFolder = dialog.Controls.OfType<TreeView>().Single().Nodes[0].Nodes[0];
                inFolder.Expand();
                Assert.Equal(new[] { "Sub" }, inFolder.Nodes.Cast<TreeNode>().Select(n => n.Text));
            }
        }
    }
}
