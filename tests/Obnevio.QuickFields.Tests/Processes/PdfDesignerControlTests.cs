/*
 * Exercises the PDF field designer's WinForms controls on form.pdf from the test data: the page
 * viewer with field outlines, the grid that picks fields, the grid that edits token names and
 * values, and the checked-list cell. Each control is placed on a shown Form and initialized from a
 * PDFFieldCollection, usually through a PDFFieldProxyCollection. It is then checked through its
 * public members and its inner DataGridView.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using Obnevio;
using Obnevio.QuickFields.Processes.PDF;
using Obnevio.QuickFields.Processes.PDF.UI;
using Obnevio.UI;
using Xunit;
using static Obnevio.UI.ControlWithTokens;

namespace Obnevio.QuickFields.Tests.Processes
{
    /// <summary>
    /// The WinForms controls of the PDF field designer (they need a display: Xvfb).
    /// </summary>
    [Collection("Processes")]
    public class PdfDesignerControlTests
    {
        private static PDFFieldCollection Fields()
        {
            // Reads the fields of form.pdf, passing an empty list of field types and null.
            return new PDFFieldCollection(ProcessHost.DataFile("form.pdf"), new List<PDFFieldType>(), null);
        }

        private static DataGridView InnerGrid(Control control)
        {
            // Each grid control wraps exactly one DataGridView; Single fails the test if there is
            // none or more than one.
            return control.Controls.OfType<DataGridView>().Single();
        }

        private class AddFieldGrid : PDFAddFieldDataGridView
        {
            /// <summary>
            /// Exposes the protected ProcessCmdKey so a key can be sent without a keyboard; the
            /// result says whether the grid handled it.
            /// </summary>
            public bool PressKey(Keys key)
            {
                var message = new Message();
                return ProcessCmdKey(ref message, key);
            }
        }

        [Fact]
        public void ViewerShowsThePagesWithFieldOutlines()
        {
            using (PDFFieldCollection fields = Fields())
            using (var form = new Form())
            using (var viewer = new PDFFormImageControl { Dock = DockStyle.Fill })
            {
                var images = new PDFFormImages(ProcessHost.DataFile("form.pdf"), null);
                // The images are generated for the fields before the viewer is initialized with
                // them.
                images.GeneratePDFImageSubjects(fields);
                var pages = new List<int>();
                // Records each page the viewer reports showing.
                viewer.PageChanged += (sender, e) => pages.Add(e.NewValue);
                form.Controls.Add(viewer);
                form.Show();

                var names = new ReadOnlyCollection<string>(fields.Select(f => f.Name).ToList());
                // Starts on page 1 with every field name and asks for two fields to be selected.
                viewer.Initialize(images, 1, names, new ReadOnlyCollection<string>(new[] { "CustomerName", "Notes" }));

                // The page is drawn in the background; the viewer reports the page when it shows it.
                for (int i = 0; i < 400 && pages.Count == 0; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }

                Assert.Equal(new[] { 1 }, pages);
                Assert.Equal(816, viewer.Controls.OfType<ImageControl>().Single().Image.Width);
                // Only the selected fields of the page shown are selected in the viewer.
                Assert.Equal(new[] { "CustomerName" }, viewer.GetSelectedFields());
                // Replaces the selection with two fields; both come back from GetSelectedFields,
                // compared after sorting.
                viewer.UpdateSelectedFields(new ReadOnlyCollection<string>(new[] { "Item_1", "Item_2" }), "Item_1");
                Assert.Equal(new[] { "Item_1", "Item_2" }, viewer.GetSelectedFields().OrderBy(n => n));
            }
        }

        [Fact]
        public void AddFieldsGridMovesFieldsToTheReader()
        {
            using (PDFFieldCollection fields = Fields())
            using (var form = new Form())
            using (var grid = new AddFieldGrid { Dock = DockStyle.Fill })
            {
                var proxies = new PDFFieldProxyCollection(fields);
                form.Controls.Add(grid);
                form.Show();
                grid.Initialize(proxies);
                DataGridView rows = InnerGrid(grid);
                // The fields of page 1, none selected yet.
                Assert.Equal(9, rows.Rows.Count);

                bool changed = false;
                grid.FieldsStatusChanged += (sender, e) => changed = true;
                // Row 1 is made current and selected before Enter, so the key acts on it.
                rows.CurrentCell = rows[0, 1];
                rows.Rows[1].Selected = true;
                // The grid handles Enter, selecting the row's field, 'Subscribe', and raising
                // FieldsStatusChanged.
                Assert.True(grid.PressKey(Keys.Enter));

                Assert.True(changed);
                Assert.Equal(new[] { "Subscribe" }, proxies.Where(p => p.Selected).Select(p => p.Name));
            }
        }

        [Fact]
        public void ReaderGridEditsTokenNamesAndValues()
        {
            using (PDFFieldCollection fields = Fields())
            using (var form = new Form())
            {
                var proxies = new PDFFieldProxyCollection(fields);
                // Only the proxies on page 1 are selected.
                proxies.ForEach(p => p.Selected = p.Page == 1);
                // Gives Subscribe a token name so that two selected fields share one.
                proxies.Single(p => p.Name == "Subscribe").TokenName = "Customer Name";
                var tokens = new List<TokenListMenuItem> { new TokenListMenuItem("Batch", "Batch", false, true) };
                // The factory builds the reader grid with a token menu holding the single Batch
                // item.
                var grid = (PDFFieldReaderDataGridView)PDFFieldDataGridViewFactory.CreateDataGridViewForReadingFields(tokens);
                form.Controls.Add(grid);
                form.Show();
                grid.Initialize(proxies);
                DataGridView rows = InnerGrid(grid);

                // A field whose token name another selected field has is numbered on entering the grid.
                Assert.Equal(new[] { "Customer Name(2)", "Customer Name" }, proxies.Take(2).Select(p => p.TokenName));
                // The indexer takes column then row: column 1 holds the value, and its cell type
                // follows each row's field type.
                Assert.IsType<DataGridViewTextWithTokensMenuCell>(rows[1, 0]);
                Assert.IsType<DataGridViewLfCheckBoxCell>(rows[1, 1]);
                Assert.IsType<DataGridViewComboBoxWithTokensMenuCell>(rows[1, 3]);
                Assert.IsType<DataGridViewComboBoxWithTokensMenuCell>(rows[1, 4]);
                // Row 8's value cell is read-only.
                Assert.True(rows[1, 8].ReadOnly);
                Assert.IsType<DataGridViewLinkCell>(rows[2, 0]);

                // Each field type gets its own value editor.
                rows[0, 0].Value = "Client";
                // A value may hold a token, here %(Batch), from the menu item given to the
                // factory.
                rows[1, 0].Value = "%(Batch)";
                Assert.Equal("Client", proxies[0].TokenName);
                Assert.Equal("%(Batch)", ((PDFTextBoxFieldProxy)proxies[0]).FieldValue);
                // The grid was not created in a using block, so it is disposed here.
                grid.Dispose();
            }
        }

        [Fact]
        public void CheckedListCellTakesAValueBeforeItsOptionsAreRead()
        {
            // Ticks, and a single entry that is no option.
            var ticked = new DataGridViewCheckedListWithTokensMenuCell();
            ticked.Value = new List<string>();
            var text = new DataGridViewCheckedListWithTokensMenuCell();
            text.Value = new List<string> { "Red" };

            // Neither cell is in a grid or has options: the empty list stays empty, and 'Red' is
            // kept although it is no option.
            Assert.Empty((List<string>)ticked.Value);
            Assert.Equal(new[] { "Red" }, (List<string>)text.Value);
        }
    }
}
