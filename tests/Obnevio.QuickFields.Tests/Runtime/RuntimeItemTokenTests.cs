/*
 * Exercises the token store that pages and documents share. Each test writes tokens through
 * SetToken with its optional flags (replace, aggregate, hidden, document class), then reads them
 * back through GetToken, ContainsToken and GetTokens.
 */
using System.Collections.Generic;
using Obnevio.QuickFields.Runtime;
using Xunit;

namespace Obnevio.QuickFields.Tests.Runtime
{
    public class RuntimeItemTokenTests
    {
        [Fact]
        public void SetsReplacesAggregatesAndHidesTokens()
        {
            var page = new RuntimePage();
            page.SetToken("Name", "first");
            // With replaceExistingToken false, the existing "first" is kept and "second" is
            // dropped.
            page.SetToken("Name", "second", replaceExistingToken: false);
            Assert.Equal("first", page.GetToken("Name"));

            // Values are appended only when the existing token is aggregate too.
            page.SetToken("Total", "1");
            // The existing "1" is not aggregate, so "2" replaces it rather than joining it; "3" is
            // then appended to "2", giving ["2","3"].
            page.SetToken("Total", "2", isAggregate: true);
            page.SetToken("Total", "3", isAggregate: true);
            Assert.Equal(new object[] { "2", "3" }, page.GetToken("Total"));

            page.SetToken("Secret", "x", isHidden: true);
            Assert.False(page.ContainsToken("Secret"));
            Assert.Null(page.GetToken("Secret"));
            Assert.False(page.GetTokens().ContainsKey("Secret"));
            Assert.Null(page.GetToken("Missing"));
        }

        [Fact]
        public void GetTokensFiltersByDocumentClass()
        {
            var document = new RuntimeDocument();
            document.SetToken("Plain", 1);
            // The token is bound to the "Invoices" class: a "Letters" filter leaves it out, while
            // an "Invoices" filter or no filter returns both tokens.
            document.SetToken("Invoice", 2, documentClass: "Invoices");

            Assert.Equal(new[] { "Plain" }, document.GetTokens("Letters").Keys);
            Assert.Equal(new Dictionary<string, object> { { "Plain", 1 }, { "Invoice", 2 } }, document.GetTokens("Invoices"));
            Assert.Equal(2, document.GetTokens().Count);
        }
    }
}
