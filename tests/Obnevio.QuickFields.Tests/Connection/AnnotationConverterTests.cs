/*
 * Checks three AnnotationConverter conversions: the application Annotation to the REST Annotation
 * and back, repository annotation XML read from an XmlReader into the REST form, and the error
 * raised for a missing REST property. The REST form holds a type name string and a JObject of
 * properties such as fillColor, isSeeThru, isLinked and data. The XML tests read two Annotation
 * elements in a row from one reader. So each Convert must leave the reader where the next
 * ReadToFollowing finds the following element, without taking over its data.
 */
namespace Obnevio.QuickFields.Tests.Connection
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Xml;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Obnevio.QuickFields.Connection;
    using Obnevio.QuickFields.Connection.Models.Application;
    using Xunit;
    using RestAnnotation = Obnevio.QuickFields.Connection.Models.Rest.Annotation;

    /// <summary>
    /// Annotation conversion (app model, REST property bag, repository XML).
    /// </summary>
    public class AnnotationConverterTests
    {
        [Fact]
        public void AppAnnotationSurvivesTheRestRoundTrip()
        {
            var app = new Annotation
            {
                Type = AnnotationType.Highlight,
                Comment = "c",
                ZOrder = 3,
                FillColor = Color.FromArgb(255, 128, 0),
                IsLinked = true,
                TextStart = 2,
                TextEnd = 9,
                Rectangles = new List<Rectangle> { new Rectangle(10, 20, 100, 50) }
            };

            var rest = AnnotationConverter.Convert(app);
            // Sent over the wire as JSON.
            var received = JsonConvert.DeserializeObject<RestAnnotation>(JsonConvert.SerializeObject(rest));
            // The trip through JSON checks that the REST form survives the wire, not only the
            // converter's in-memory objects.
            var back = AnnotationConverter.Convert(received);

            Assert.Equal("Highlight", rest.Type);
            // RGB (255, 128, 0) is written as the hex string "#FF8000".
            Assert.Equal("#FF8000", (string)((JObject)rest.Properties)["fillColor"]);
            Assert.Equal(AnnotationType.Highlight, back.Type);
            Assert.Equal(Color.FromArgb(255, 128, 0).ToArgb(), back.FillColor.ToArgb());
            // The rectangle must come back with the same x, y, width and height.
            Assert.Equal(new[] { new Rectangle(10, 20, 100, 50) }, back.Rectangles);
            Assert.Equal(new[] { 2, 9, 3 }, new[] { back.TextStart, back.TextEnd, back.ZOrder });
            Assert.Equal("c", back.Comment);
        }

        [Fact]
        public void RepositoryXmlIsReadIntoRestAnnotations()
        {
            const string xml = @"<Annotations>
<Annotation Type='2' ZOrder='1'><Linked Color='0' Start='-1' End='0'/>
  <Rectangles><Rectangle Left='10' Top='20' Right='110' Bottom='70'/></Rectangles><LfData Comment='hidden' IsPublic='0' IsProtected='1'/></Annotation>
<Annotation Type='8' ZOrder='2' Color='255' Left='5' Top='6' Text='note' KeepHistory='1'><LfData Comment='' IsPublic='0' IsProtected='0'/></Annotation>
</Annotations>";
            using (var reader = XmlReader.Create(new StringReader(xml)))
            {
                reader.ReadToFollowing("Annotation");
                var redaction = AnnotationConverter.Convert(reader);
                reader.ReadToFollowing("Annotation");
                var note = AnnotationConverter.Convert(reader);

                var redactionProps = (JObject)redaction.Properties;
                Assert.Equal("Redaction", redaction.Type);
                Assert.False((bool)redactionProps["isSeeThru"]);
                Assert.False((bool)redactionProps["isLinked"]);
                Assert.True(redaction.IsProtected && !redaction.IsPrivate);
                var app = AnnotationConverter.Convert(redaction);
                // Left 10, Top 20, Right 110 and Bottom 70 give a width of 100 and a height of 50.
                Assert.Equal(new[] { new Rectangle(10, 20, 100, 50) }, app.Rectangles);

                Assert.Equal("Sticky Note", note.Type);
                Assert.True(note.IsPrivate);
                var appNote = AnnotationConverter.Convert(note);
                Assert.Equal(new Point(5, 6), appNote.Position);
                // Color='255' must read as red.
                Assert.Equal(Color.Red.ToArgb(), appNote.FillColor.ToArgb());
                Assert.Equal("note", appNote.Text);
            }
        }

        [Fact]
        public void ACustomStampKeepsItsOwnCommentAndLeavesTheNextAnnotationItsOwn()
        {
            const string xml = @"<Annotations>
<Annotation Type='16' ZOrder='1' IsCustom='1' FillColor='0' Opacity='50' Left='1' Top='2' Right='11' Bottom='12' Rotation='BPRotate0'><Custom>stamp text</Custom><LfData Comment='stamp' IsPublic='1' IsProtected='0'/></Annotation>
<Annotation Type='8' ZOrder='2' Color='255' Left='5' Top='6' Text='note' KeepHistory='1'><LfData Comment='note' IsPublic='0' IsProtected='0'/></Annotation>
</Annotations>";
            using (var reader = XmlReader.Create(new StringReader(xml)))
            {
                reader.ReadToFollowing("Annotation");
                var stamp = AnnotationConverter.Convert(reader);
                reader.ReadToFollowing("Annotation");
                var note = AnnotationConverter.Convert(reader);

                // The Custom element's text becomes the "data" property. The stamp keeps its own
                // comment, and the note keeps "note".
                Assert.Equal("stamp text", (string)((JObject)stamp.Properties)["data"]);
                Assert.Equal("stamp", stamp.Comment);
                Assert.Equal("Sticky Note", note.Type);
                Assert.Equal("note", note.Comment);
            }
        }

        [Fact]
        public void AMissingRestPropertyNamesTheProperty()
        {
            // The lower-case type "sticky note" is accepted; the failure is only the missing
            // position property.
            var rest = new RestAnnotation { Type = "sticky note", Properties = new JObject { ["fillColor"] = "#000000" } };

            var error = Assert.Throws<System.ArgumentException>(() => AnnotationConverter.Convert(rest));
            // The exception message is just the missing property's name.
            Assert.Equal("position", error.Message);
        }
    }
}
