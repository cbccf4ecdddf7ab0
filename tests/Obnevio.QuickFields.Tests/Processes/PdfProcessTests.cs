/*
 * Checks the PDF form-reading process end to end and its helper types on their own. Template
 * builds designer settings from form.pdf. DesignerProcess wraps those settings in a designer
 * Process element. Run turns that element into a runtime process through ProcessHost, runs it on
 * one document and requires the run to succeed. Most tests then read the document's tokens and
 * messages, or reopen the PDF file afterwards. The others call PDFFieldCollection, PDFUtility, the
 * XML settings and the token declarations directly. Each run works on a fresh TempCopy, so no test
 * changes the shared data files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Interop.BPINTERFACES10Lib;
using iTextSharp.text.pdf;
using Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.QuickFields.Processes.PDF;
using Xunit;

namespace Obnevio.QuickFields.Tests.Processes
{
    /// <summary>
    /// xUnit does not run classes in the same named collection in parallel with one another.
    /// </summary>
    [Collection("Processes")]
    public class PdfProcessTests
    {
        /// <summary>
        /// An empty list leaves no field type out. ListsTypedFieldsAndChecksThePassword passes
        /// Signature instead, and its listing then has no signature field.
        /// </summary>
        private static readonly List<PDFFieldType> NoEscapedTypes = new List<PDFFieldType>();

        /// <summary>
        /// The designer's settings for form.pdf: every field selected, and a group over the
        /// "Item n" fields.
        /// </summary>
        private static PDFProperties Template(string groupRegex = @"Item (\d+)")
        {
            var properties = new PDFProperties();
            // The proxies are made inside the using block but used after the collection is
            // disposed, so the settings must not depend on the open file.
            using (var fields = new PDFFieldCollection(ProcessHost.DataFile("form.pdf"), NoEscapedTypes, null))
            {
                properties.PDFFields = new PDFFieldProxyCollection(fields);
            }

            properties.PDFFields.ForEach(p => p.Selected = true);
            // The default pattern's capture group gives each field's index, and that index orders
            // the group's values. ReadsFormFieldsIntoTokens checks this order.
            properties.PDFGroups.Add(new PDFFieldGroup("Items", string.Empty, groupRegex, -1));
            return properties;
        }

        /// <summary>
        /// The designer names the post-process by text such as DoNothing or Flatten.
        /// FlattensOrLocksThePdf shows that the element ToRuntime returns holds a number there
        /// instead.
        /// </summary>
        private static XElement DesignerProcess(PDFProperties properties, string postProcess)
        {
            var xml = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(xml, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                properties.WriteXml(writer, null);
            }

            // The serialized settings go under MasterPdfForm as a parsed element, not as escaped
            // text.
            return new XElement("Process", new XAttribute("Type", "Retrieve PDF Form Content"), new XAttribute("Name", "Read PDF"), new XAttribute("Enabled", "True"),
                new XElement("PDFPostProcess", postProcess),
                new XElement("MasterPdfForm", XElement.Parse(xml.ToString())));
        }

        private static BPDocument Run(PDFProperties properties, string pdfFile, string postProcess = "DoNothing")
        {
            IBPProcessEx process = ProcessHost.Create(ProcessHost.ToRuntime(DesignerProcess(properties, postProcess)));
            var document = new BPDocument("Order", pdfFile);
            // A process that does not return true fails the test here, before any token is
            // checked.
            Assert.True(process.Process(new BPContext(document, null)));
            return document;
        }

        [Fact]
        public void ReadsFormFieldsIntoTokens()
        {
            BPDocument document = Run(Template(), ProcessHost.TempCopy("form.pdf"));
            // Token names need not equal field names. The field listed as CustomerName is read
            // into the token Customer Name.
            Func<string, object> token = name => document.Tokens.GetToken(name).TokenValueEx;

            // PDFMatch tells whether the template's fields were found in the file;
            // UnmatchedPdfGivesEmptyTokensAndOtherFilesAreNotRead shows the false case.
            Assert.Equal(true, token("PDFMatch"));
            Assert.Equal("Jane Doe", token("Customer Name"));
            Assert.Equal(true, token("Subscribe"));
            Assert.Equal("Ground", token("Shipping"));
            // A drop-down gives the option's key, not its display text: FR rather than France.
            Assert.Equal("FR", token("Country"));
            Assert.Equal("B", token("Colors"));
            Assert.Equal("Second page note", token("Notes"));
            // The group's fields come in index order, not in tab order (Item 2 is first in the form).
            Assert.Equal(new object[] { "Apples", "Pears", "Plums" }, (object[])token("Items"));
            // TokenType is an int, so the flag combination is cast for the comparison.
            Assert.Equal((int)(BPTokenType.bpTokenTypeMultiValueMask | BPTokenType.bpTokenTypeProcess), document.Tokens.GetToken("Items").TokenType);
            // An unsigned signature field gives five tokens, each under its own name.
            Assert.Equal(false, token("SIG_Approval_IsValid"));
            // The tokens are counted by index over all of the document's tokens, so a sixth
            // SIG_Approval_ token would fail this assertion.
            Assert.Equal(5, Enumerable.Range(0, document.Tokens.GetTokenCount()).Count(i => document.Tokens.GetToken(i).Name.StartsWith("SIG_Approval_")));
            // The process logs one message per assigned token, using this exact wording.
            Assert.Contains(document.Messages.Messages, m => m.Value == "Token Customer Name was given the value: Jane Doe");
        }

        [Fact]
        public void GroupsFallBackToTabOrderOrReportABadPattern()
        {
            // Without a capture group no field gets an index. The group keeps tab order and a
            // warning names the group.
            BPDocument noIndex = Run(Template(@"Item \d"), ProcessHost.TempCopy("form.pdf"));
            Assert.Equal(new object[] { "Pears", "Apples", "Plums" }, (object[])noIndex.Tokens.GetToken("Items").TokenValueEx);
            Assert.Contains(noIndex.Messages.Messages, m => m.Key == BPStatusMessageType.bpStatusTypeWarning && m.Value.Contains("Items"));

            // A single caption without a valid index ("Item 3" gives an empty group) also falls back, with a warning.
            BPDocument oneInvalid = Run(Template(@"Item ([12]?)"), ProcessHost.TempCopy("form.pdf"));
            Assert.Equal(new object[] { "Pears", "Apples", "Plums" }, (object[])oneInvalid.Tokens.GetToken("Items").TokenValueEx);
            Assert.Contains(oneInvalid.Messages.Messages, m => m.Key == BPStatusMessageType.bpStatusTypeWarning && m.Value.Contains("Item 3"));

            // The unbalanced parenthesis makes the pattern invalid. The group token is then an
            // empty array rather than an array of one empty string.
            BPDocument badPattern = Run(Template(@"Item (\d"), ProcessHost.TempCopy("form.pdf"));
            Assert.Equal(new object[0], (object[])badPattern.Tokens.GetToken("Items").TokenValueEx);
            Assert.Contains(badPattern.Messages.Messages, m => m.Value.StartsWith("Group Items is using an invalid regular expression"));
        }

        [Fact]
        public void UnmatchedPdfGivesEmptyTokensAndOtherFilesAreNotRead()
        {
            PDFProperties properties = Template();
            // Renaming one template field to a name the PDF lacks is enough to make the whole
            // template fail to match.
            properties.PDFFields[0].Name = "NoSuchField";
            BPDocument unmatched = Run(properties, ProcessHost.TempCopy("form.pdf"));
            Assert.Equal(false, unmatched.Tokens.GetToken("PDFMatch").TokenValueEx);
            Assert.Equal(string.Empty, unmatched.Tokens.GetToken("Shipping").TokenValueEx);
            // On no match, a group yields one empty string, not an empty array as with a bad
            // pattern.
            Assert.Equal(new object[] { string.Empty }, (object[])unmatched.Tokens.GetToken("Items").TokenValueEx);

            // A PNG is not read as a PDF. PDFMatch is false, yet Run still requires Process to
            // return true.
            BPDocument image = Run(Template(), ProcessHost.TempCopy("page.png"));
            Assert.Equal(false, image.Tokens.GetToken("PDFMatch").TokenValueEx);
        }

        [Fact]
        public void FlattensOrLocksThePdf()
        {
            string flattened = ProcessHost.TempCopy("form.pdf");
            Run(Template(), flattened, "Flatten");
            var reader = new PdfReader(flattened);
            // Flatten removes every AcroForm field, so the reopened file lists none.
            Assert.Empty(reader.AcroFields.Fields);
            // The reader is closed so the file is released before the next run.
            reader.Close();

            // 003 writes only 0 and 2; the engine's value 1 locks the fields.
            string locked = ProcessHost.TempCopy("form.pdf");
            XElement runtime = ProcessHost.ToRuntime(DesignerProcess(Template(), "DoNothing"));
            // The runtime element is edited directly, because only a runtime value can set the
            // post-process to 1. The result of this Process call is not asserted.
            runtime.Element("PDFPostProcess").Value = "1";
            ProcessHost.Create(runtime).Process(new BPContext(new BPDocument("Order", locked), null));
            reader = new PdfReader(locked);
            Assert.NotEmpty(reader.AcroFields.Fields);
            foreach (var field in reader.AcroFields.Fields)
            {
                // GetMerged(0) is the first widget's dictionary merged with its field. Ff holds
                // the field flags and is null when none are set.
                var flags = (PdfNumber)field.Value.GetMerged(0).Get(PdfName.Ff);
                // Passing field.Key as the message names the field that is not read-only.
                Assert.True(flags != null && (flags.IntValue & PdfFormField.FF_READ_ONLY) != 0, field.Key);
            }

            reader.Close();
        }

        [Fact]
        public void BadSettingsDisableTheProcess()
        {
            var runtime = new XElement("Process", new XAttribute("Name", "Read PDF"), new XAttribute("ProgID", "QFReadPDFFields10.BPProcessEx.1"),
                new XElement("PDFPostProcess", "not a number"));
            var process = new BPPDFProcessor.ReadPDFProcess();
            // A post-process value that is not a number makes LoadProperties throw a COMException.
            Assert.Throws<COMException>(() => process.LoadProperties(new XmlMarkup(runtime)));
            // After that failed load, Process returns false instead of reading the file.
            Assert.False(process.Process(new BPContext(new BPDocument("Order", ProcessHost.TempCopy("form.pdf")), null)));
        }

        [Fact]
        public void ListsTypedFieldsAndChecksThePassword()
        {
            using (var fields = new PDFFieldCollection(ProcessHost.DataFile("form.pdf"), new List<PDFFieldType> { PDFFieldType.Signature }, null))
            {
                // The fields come in tab order, so Item_2 comes before Item_1. The signature field
                // is left out because its type was passed.
                Assert.Equal(new[] { "CustomerName", "Subscribe", "Shipping", "Country", "Colors", "Item_2", "Item_1", "Item_3", "Notes" }, fields.Select(f => f.Name));
                Assert.Equal(new[] { PDFFieldType.TextBox, PDFFieldType.CheckBox, PDFFieldType.RadioButton, PDFFieldType.DropDownList, PDFFieldType.ListBox }, fields.Take(5).Select(f => f.Type).ToArray());
                var country = (PDFDropDownListFieldProxy)new PDFFieldProxyCollection(fields).Single(p => p.Name == "Country");
                // The values are the option texts and the keys are the export values. The Country
                // token got the key FR.
                Assert.Equal(new[] { "Canada", "France", "Japan" }, country.FieldOptionValues);
                Assert.Equal(new[] { "CA", "FR", "JP" }, country.FieldOptionKeys);
                // The field named Notes is on the form's second page, and Page reports 2 for it.
                Assert.Equal(2, fields.Single(f => f.Name == "Notes").Page);
            }

            // The password is given as bytes. A wrong one throws an exception that IsPasswordError
            // recognizes.
            Exception wrong = Record.Exception(() => new PDFFieldCollection(ProcessHost.DataFile("locked.pdf"), NoEscapedTypes, Encoding.ASCII.GetBytes("wrong")));
            Assert.True(PDFUtility.IsPasswordError(wrong));
            // A null password on the locked file is reported the same way when rendering.
            Assert.True(PDFUtility.IsPasswordError(Record.Exception(() => PDFUtility.GetFirstPageImage(ProcessHost.DataFile("locked.pdf"), null))));
            using (var fields = new PDFFieldCollection(ProcessHost.DataFile("locked.pdf"), NoEscapedTypes, Encoding.ASCII.GetBytes("secret")))
            {
                // With the right password the file opens, and with no escaped types all 10 of its
                // fields are listed.
                Assert.Equal(10, fields.Count);
            }
        }

        [Fact]
        public void SettingsRoundTripThroughXml()
        {
            PDFProperties properties = Template();
            // One renamed token and one deselected field check that both settings survive the
            // round trip.
            properties.PDFFields[0].TokenName = "Customer";
            properties.PDFFields[1].Selected = false;
            var xml = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(xml))
            {
                properties.WriteXml(writer, null);
            }

            var copy = new PDFProperties();
            using (XmlReader reader = XmlReader.Create(new StringReader(xml.ToString()), new XmlReaderSettings { IgnoreWhitespace = true }))
            {
                // MoveToContent puts the reader on the root element before ReadXml;
                // IgnoreWhitespace keeps formatting nodes out of its way.
                reader.MoveToContent();
                copy.ReadXml(reader);
            }

            // The collection's own Equals compares the field proxies; the groups are compared with
            // Assert.Equal.
            Assert.True(properties.PDFFields.Equals(copy.PDFFields));
            Assert.Equal(properties.PDFGroups, copy.PDFGroups);
            // No password was set, so the copy reports none.
            Assert.False(copy.HasPassword);
        }

        [Fact]
        public void DeclaresTheTokensOfSelectedFields()
        {
            PDFProperties properties = Template();
            properties.PDFFields.Single(p => p.Name == "Notes").Selected = false;
            var proxy = new ProcessProxy { Name = "Read PDF" };
            // AddTokens declares tokens only for selected fields, so the deselected Notes field
            // adds none.
            properties.PDFFields.AddTokens(proxy);

            Assert.DoesNotContain(proxy.Tokens, t => t.Name == "Notes");
            // The list box is declared as an array of strings, and the check box as a boolean.
            Assert.Equal(TokenType.Array | TokenType.String, proxy.Tokens.Single(t => t.Name == "Colors").TokenType);
            Assert.Equal(TokenType.Boolean, proxy.Tokens.Single(t => t.Name == "Subscribe").TokenType);
            // The signature's five tokens are declared in this order.
            Assert.Equal(new[] { "SIG_Approval_SignedDate", "SIG_Approval_SignReason", "SIG_Approval_Signer", "SIG_Approval_IsValid", "SIG_Approval_IsModified" },
                proxy.Tokens.Where(t => t.Name.StartsWith("SIG_")).Select(t => t.Name));
        }

        [Fact]
        public void RendersTheFirstPage()
        {
            using (System.Drawing.Bitmap page = PDFUtility.GetFirstPageImage(ProcessHost.DataFile("form.pdf"), null))
            {
                // Letter (8.5 x 11 in) at 96 dpi.
                Assert.Equal(816, page.Width);
                Assert.Equal(1056, page.Height);
            }
        }
    }
}
