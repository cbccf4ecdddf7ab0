/*
 * Checks the token binding dialog: it builds its tree only from the tokens its filter passes, and
 * edits made in its rich text box by inserting or replacing tokens show up in TokenValue.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Obnevio.QuickFields.ScanningModule.Dialogs.LFCE;
using Xunit;
using static Obnevio.UI.ControlWithTokens;

namespace Obnevio.QuickFields.Tests.ScanningModule
{
    public class TokenBindingDialogTests
    {
        // The token binding dialog offers the tokens its filter lets through (the caller's list
        // stays whole), inserts a token clicked in the tree and hands back the edited text.
        [Fact]
        public void TokenDialogFiltersItsOwnListAndInsertsTokens()
        {
            var tokens = new List<TokenListMenuItem>
            {
                new TokenListMenuItem("Date", "Date", false, true),
                new TokenListMenuItem("Username", "Username", false, true),
                new TokenListMenuItem("Path", "Path", false, true)
            };
            // The same list is passed as both token lists, and the filter drops Path from what the
            // tree shows.
            using (var dialog = new TokenBindingDialog(tokens, tokens, t => t.TokenName != "Path"))
            {
                Assert.Equal(3, tokens.Count);
                // Find searches nested controls by name, and the filtered tree control wraps the
                // TreeView being checked.
                var tree = (TreeView)dialog.Controls.Find("uxTokenTree", true).Cast<Obnevio.UI.FilteredTokenTreeView>().Single().Tree;
                Assert.Equal(new[] { "Date", "Username" }, tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));

                dialog.TokenValue = @"\Invoices\";
                var text = (Obnevio.UI.TokenRichTextBox)dialog.Controls.Find("uxText", true).Single();
                // Putting the caret at the end makes the token append after the existing text.
                text.Select(text.TextLength, 0);
                text.InsertToken(tokens[1]);
                Assert.Equal(@"\Invoices\%(Username)", dialog.TokenValue);

                // "\Invoices\" is 10 characters, so the inserted "%(Username)" spans offsets 10 to
                // 20, and a caret at 12 sits inside it and selects that token.
                text.Select(12, 0);
                Assert.Equal("%(Username)", Assert.Single(text.SelectedTokens).DelimitedName);
                text.UpdateTokenValue(text.SelectedTokens[0], "%(Date)");
                Assert.Equal(@"\Invoices\%(Date)", dialog.TokenValue);
            }
        }
    }
}
