/*
 * Checks the conversion between the application's annotation model and the repository's, using a
 * captured document in a test repository. Each test stores a document whose annotation XML mixes
 * readable and unreadable annotations, reopens it over a new connection and reads page 1. Only the
 * readable annotations come back. In the first test, further annotations are then added, saved and
 * converted back in order.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.RepositoryAccess;
using Obnevio.RepositoryAccess;
using Xunit;
using AppAnnotation = Obnevio.QuickFields.Connection.Models.Application.Annotation;
using AppType = Obnevio.QuickFields.Connection.AnnotationType;

namespace Obnevio.QuickFields.Tests.Repository
{
    public class AnnotationTests
    {
        // Application annotations convert to repository annotations and back (a rectangle, a callout, a
        // text-linked highlight and a freehand line), and stored annotation XML skips a bad annotation and an
        // unknown type instead of reading the same element forever.
        [Fact]
        public void AnnotationsConvertBothWaysAndBadXmlIsSkipped()
        {
            var repo = new TestRepository();
            // Three annotations: the first has no Type and the second has Type 99; only the third
            // is expected back.
            repo.Storage.Store(repo.Capture("Doc", @"\In", null, null,
                "<Annotations>" +
                "<Annotation ZOrder=\"1\"><LfData /></Annotation>" +
                "<Annotation Type=\"99\" ZOrder=\"2\"><LfData /></Annotation>" +
                "<Annotation Type=\"10\" ZOrder=\"3\" Thickness=\"2\" LineStyle=\"0\" Opacity=\"50\" LineColor=\"255\" FillColor=\"0\" Text=\"Paid\" TextSize=\"12\" Direction=\"0\" Left=\"1\" Top=\"2\" Right=\"11\" Bottom=\"22\"><LfData Comment=\"ok\" IsProtected=\"1\" /></Annotation>" +
                "</Annotations>", "one two three"));
            // Skipping the two bad annotations leaves the repository's error list empty.
            Assert.Empty(repo.Errors);

            using (var conn = repo.Connect())
            using (DocumentInfo document = Obnevio.RepositoryAccess.Document.GetDocumentInfo(repo.Entry(@"\In\Doc").Id, conn.ISession))
            {
                PageInfo page = document.GetPageInfo(1);
                var textBox = Assert.IsType<TextBoxAnnotation>(Assert.Single(page.GetAnnotations()));
                Assert.Equal("Paid", textBox.Text);
                // Width is Right - Left, 11 - 1 = 10; IsProtected comes from the LfData attribute
                // set to 1.
                Assert.Equal(10, textBox.Coordinates.Width);
                Assert.True(textBox.IsProtected);

                var rectangle = new AppAnnotation { Type = AppType.Rectangle, Rectangle = new Rectangle(5, 6, 7, 8), LineColor = Color.Red, FillColor = Color.Blue, Opacity = 40, Thickness = 3, BoxStyle = BoxStyle.Rectangle };
                var callout = new AppAnnotation { Type = AppType.CalloutText, Rectangle = new Rectangle(1, 1, 50, 20), Text = "See", Rotation = Rotation.Rotate90, Position = new Point(3, 4), TextSize = 9 };
                var highlight = new AppAnnotation { Type = AppType.Highlight, FillColor = Color.Yellow, Rectangles = new List<Rectangle> { new Rectangle(0, 0, 10, 5) }, TextStart = 4, TextEnd = 7, IsLinked = true };
                var freehand = new AppAnnotation { Type = AppType.FreeHand, LineColor = Color.Green, Points = new List<Point> { new Point(1, 1), new Point(2, 3) } };
                foreach (AppAnnotation annotation in new[] { rectangle, callout, highlight, freehand })
                {
                    // Each conversion is given the page that the annotation goes onto.
                    page.AddAnnotation(annotation.ConvertToRAAnnotation(page));
                }
                // Saved before the page is read again, so the second read holds all five
                // annotations.
                page.Save();

                List<AppAnnotation> back = document.GetPageInfo(1).GetAnnotations().Select(a => a.ConvertToAppAnnotation()).ToList();
                // The stored text box comes first, then the four added ones in the order they were
                // added, so back[1] to back[4] are the rectangle, callout, highlight and freehand.
                Assert.Equal("TextBox Rectangle CalloutText Highlight FreeHand", string.Join(" ", back.Select(a => a.Type)));
                Assert.Equal(new Rectangle(5, 6, 7, 8), back[1].Rectangle);
                // Colours are compared by ARGB because Color equality also compares the name, so
                // Color.Red and a colour read back with the same ARGB are not equal.
                Assert.Equal(Color.Red.ToArgb(), back[1].LineColor.ToArgb());
                Assert.Equal(Rotation.Rotate90, back[2].Rotation);
                Assert.True(back[3].IsLinked);
                Assert.Equal(new[] { new Point(1, 1), new Point(2, 3) }, back[4].Points);
                // PointCount matches the two points given.
                Assert.Equal(2, back[4].PointCount);
                Assert.Equal("admin", back[1].CreatorSid);
            }
        }

        /// <summary>
        /// A stamp with StampData Id 0 is dropped without stopping the read, so the text box stored
        /// after it is still the one annotation on the page.
        /// </summary>
        [Fact]
        public void AStockStampWithoutIdIsSkippedAndLaterAnnotationsAreStored()
        {
            var repo = new TestRepository();
            repo.Storage.Store(repo.Capture("Doc", @"\In", null, null,
                "<Annotations>" +
                "<Annotation Type=\"16\" ZOrder=\"1\" Opacity=\"50\" FillColor=\"255\" Rotation=\"BPRotate0\" Left=\"1\" Top=\"2\" Right=\"11\" Bottom=\"22\"><Stamp /><StampData Id=\"0\" /><LfData IsNil=\"true\" /></Annotation>" +
                "<Annotation Type=\"10\" ZOrder=\"2\" Thickness=\"2\" LineStyle=\"0\" Opacity=\"50\" LineColor=\"255\" FillColor=\"0\" Text=\"Paid\" TextSize=\"12\" Direction=\"0\" Left=\"1\" Top=\"2\" Right=\"11\" Bottom=\"22\"><LfData Comment=\"ok\" IsProtected=\"1\" /></Annotation>" +
                "</Annotations>", "one two three"));

            using (var conn = repo.Connect())
            using (DocumentInfo document = Obnevio.RepositoryAccess.Document.GetDocumentInfo(repo.Entry(@"\In\Doc").Id, conn.ISession))
            {
                var textBox = Assert.IsType<TextBoxAnnotation>(Assert.Single(document.GetPageInfo(1).GetAnnotations()));
                Assert.Equal("Paid", textBox.Text);
            }
        }
    }
}
