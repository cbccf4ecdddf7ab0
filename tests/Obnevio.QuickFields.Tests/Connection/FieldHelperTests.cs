/*
 * Calls the static field, validation, thumbnail, privilege and serializer helpers directly with
 * small inputs and checks each result. No test shares state with another, so they can run in any
 * order. Each assertion pins down one rule: how empty and multi-valued values compare, when
 * conversions refuse a value, how constraint patterns are matched, how a thumbnail is scaled, and
 * how JSON keys map to XML.
 */
namespace Obnevio.QuickFields.Tests.Connection
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using Obnevio.QuickFields.Connection;
    using Obnevio.QuickFields.Connection.Utilities;
    using Xunit;

    /// <summary>
    /// Field helpers (FieldValueUtility, FieldValidationUtility, ThumbnailHelper, QFServiceSerializer).
    /// </summary>
    public class FieldHelperTests
    {
        [Fact]
        public void FieldValueDiffersTreatsEmptiesAlikeAndUnwrapsSingleValues()
        {
            // Null and a list holding a single blank string are reported as equal.
            Assert.False(FieldValueUtility.FieldValueDiffers(null, new List<string> { " " }));
            // A one-element list is unwrapped, so it compares equal to the bare string it holds.
            Assert.False(FieldValueUtility.FieldValueDiffers(new List<string> { "a" }, "a"));
            // Lists are compared element by element, and a null element matches a null element.
            Assert.False(FieldValueUtility.FieldValueDiffers(new List<string> { "a", null }, new[] { "a", null }));
            // Unwrapping only happens with one element: two values never equal a single string.
            Assert.True(FieldValueUtility.FieldValueDiffers(new[] { "a", "b" }, "a"));
            Assert.True(FieldValueUtility.FieldValueDiffers(new[] { "a", "b" }, new[] { "a", "c" }));
            // An int 1 and a long 1 count as different, so the comparison does not widen numeric
            // types.
            Assert.True(FieldValueUtility.FieldValueDiffers(1, 1L));
            // An empty string only matches other empties, so "" against "x" differs.
            Assert.True(FieldValueUtility.FieldValueDiffers("", "x"));
        }

        [Fact]
        public void ConversionsTakeOnlySingleValues()
        {
            // The single string "12" is parsed, and its one-element list is unwrapped first.
            Assert.True(FieldValueUtility.TryConvertToUshort(new List<object> { "12" }, out ushort small));
            Assert.Equal(12, small);
            // 70000 is above the ushort maximum of 65535, so the conversion fails instead of
            // wrapping round.
            Assert.False(FieldValueUtility.TryConvertToUshort(70000, out small));
            // Two values are refused even though each would fit in a uint.
            Assert.False(FieldValueUtility.TryConvertToUint(new[] { 1, 2 }, out uint _));
            // A lone non-string element gives null rather than its text.
            Assert.Null(FieldValueUtility.GetSingleStringValue(new object[] { 5 }));
            Assert.True(FieldValueUtility.ConvertToDate(new System.DateTime(2020, 1, 2), out var date));
            // A date passed in with an unspecified kind comes back marked as UTC.
            Assert.Equal(System.DateTimeKind.Utc, date.Kind);
        }

        /// <summary>
        /// The constraint must match the whole value, so "12a" fails even though "12" matches. A
        /// malformed pattern returns false instead of throwing, and a LongInteger field passes
        /// whatever the constraint.
        /// </summary>
        [Theory]
        [InlineData(FieldType.String, "AB12", "[[:upper:]]+[[:digit:]]*", true)]
        [InlineData(FieldType.String, "12a", "[[:digit:]]+", false)]
        [InlineData(FieldType.String, "x", "([", false)]
        [InlineData(FieldType.LongInteger, "anything", "[[:digit:]]+", true)]
        public void ValidateFieldMatchesTheWholeValueAgainstPosixClasses(FieldType type, string value, string constraint, bool valid)
        {
            Assert.Equal(valid, FieldValidationUtility.ValidateField(type, value, constraint));
        }

        [Fact]
        public void ThumbnailKeepsTheAspectRatioWithinBothLimits()
        {
            using (var source = new MemoryStream())
            {
                using (var bitmap = new Bitmap(400, 100))
                {
                    bitmap.Save(source, ImageFormat.Png);
                }

                using (var thumbnail = ThumbnailHelper.GenerateThumbnail(source, 100, 100))
                using (var image = Image.FromStream(thumbnail))
                {
                    // 400x100 must fit in 100x100, so the scale is min(100/400, 100/100) = 0.25,
                    // which gives 100x25.
                    Assert.Equal(new Size(100, 25), image.Size);
                }
            }
        }

        [Fact]
        public void PrivilegeFlagsAreMatchedByTheirExactNames()
        {
            // The granted set combines two flags with a bitwise OR.
            var granted = QuickFieldsPrivileges.CreateSessions | QuickFieldsPrivileges.Administrator;

            Assert.True(QFPrivilegeNames.HasPrivilege(QFPrivilegeNames.Administrator, granted));
            Assert.True(QFPrivilegeNames.HasPrivilege(QFPrivilegeNames.CreateSessions, granted));
            Assert.False(QFPrivilegeNames.HasPrivilege(QFPrivilegeNames.DeleteSessions, granted));
            // None counts as held when the granted set is None as well.
            Assert.True(QFPrivilegeNames.HasPrivilege(QFPrivilegeNames.None, QuickFieldsPrivileges.None));
            // Names are matched exactly, so a lower-case spelling is not recognised.
            Assert.False(QFPrivilegeNames.HasPrivilege("create sessions", granted));
        }

        [Fact]
        public void SerializerConvertsJsonToXmlAndBack()
        {
            // A key starting with "@" becomes an attribute, and a single top-level key becomes the
            // element itself.
            var element = QFServiceSerializer.ConvertJsonToXElement("{\"Engine\":{\"@Name\":\"WIAScan\",\"PropertyBag\":\"x\"}}");
            // Two top-level keys cannot form one element, so they are wrapped in "root".
            var wrapped = QFServiceSerializer.ConvertJsonToXElement("{\"a\":1,\"b\":2}");

            Assert.Equal("WIAScan", (string)element.Attribute("Name"));
            Assert.Equal("root", wrapped.Name.LocalName);
            // Converting back restores the exact JSON text, "@" prefix included.
            Assert.Equal("{\"Engine\":{\"@Name\":\"WIAScan\",\"PropertyBag\":\"x\"}}", QFServiceSerializer.ConvertXElementToJson(element));
        }
    }
}
