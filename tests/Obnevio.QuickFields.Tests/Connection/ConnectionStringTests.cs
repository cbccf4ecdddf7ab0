/*
 * Checks that ConnectionStringParts round-trips through connection-string text, and that
 * ConnectionInfo is built from parsed parts. The text holds Key=Value pairs and bare flags such as
 * UseSSL, UseLfds and UseCloud, separated by semicolons. Util carries the text to and from a
 * SecureString.
 */
namespace Obnevio.QuickFields.Tests.Connection
{
    using Obnevio.QuickFields.Connection;
    using Xunit;

    /// <summary>
    /// Connection strings (ConnectionStringParts, ConnectionInfo).
    /// </summary>
    public class ConnectionStringTests
    {
        [Fact]
        public void PartsRoundTripThroughSecureStringIntoConnectionInfo()
        {
            // The password contains both '=' and ';', the two characters that separate the parts
            // of the text.
            var parts = new ConnectionStringParts("srv", "repo", "admin", Util.ConvertStringToSecureString("p=w;d"), useSSL: true, useLfds: true);

            var text = Util.ConvertSecureStringToString(parts.ToSecureString());
            var parsed = ConnectionStringParts.Parse(text);
            var info = new ConnectionInfo(parsed);

            Assert.Equal("Server=srv;Database=repo;User=admin;Password=p=w;d;UseSSL;UseLfds;", text);
            // The password is written unescaped in the text above, yet it must parse back whole as
            // "p=w;d".
            Assert.Equal("p=w;d", Util.ConvertSecureStringToString(parsed.Password));
            Assert.Equal(new[] { "srv", "repo", "admin" }, new[] { info.Server, info.Repository, info.User });
            Assert.True(info.UseSSL && parsed.UseLfds);
        }

        /// <summary>
        /// One row leaves out the closing semicolon. The other adds spaces around the text and ends
        /// with the bare UseSSL flag; both must still parse.
        /// </summary>
        [Theory]
        [InlineData("Server=s;Database=d", "d", false)]
        [InlineData(" Server=s;Database=d;UseSSL ", "d", true)]
        public void ParseKeepsTheLastPartWithoutClosingSemicolon(string text, string database, bool useSsl)
        {
            var parts = ConnectionStringParts.Parse(text);

            Assert.Equal("s", parts.Server);
            Assert.Equal(database, parts.Database);
            Assert.Equal(useSsl, parts.UseSSL);
        }

        [Fact]
        public void WithoutUserTheSessionKeyIsWrittenOnlyWithUseCloud()
        {
            var cloud = new ConnectionStringParts("s", "d", null, null, useCloud: true, sessionKey: "k");
            var local = new ConnectionStringParts("s", "d", null, null, sessionKey: "k");

            // With no user, SessionKey appears in the text only when UseCloud is set.
            Assert.Equal("Server=s;Database=d;UseCloud;SessionKey=k;", Util.ConvertSecureStringToString(cloud.ToSecureString()));
            Assert.Equal("Server=s;Database=d;", Util.ConvertSecureStringToString(local.ToSecureString()));
            // A SessionKey at the end of the text, with no closing semicolon, is still read.
            Assert.Equal("k", ConnectionStringParts.Parse("Server=s;Database=d;UseCloud;SessionKey=k").SessionKey);
        }
    }
}
