/*
 * Checks ParseQueryString and ToQueryString, called both as extensions and statically, including a
 * round trip through both.
 */
using System.Collections.Generic;
using ValvaVel.Silverlight.Core;
using Xunit;

namespace Torrotec.Tests.Core
{
    public class HttpExtensionsTests
    {
        [Fact]
        public void ParseQueryString_DecodesPairsAfterAnOptionalQuestionMark()
        {
            // The leading "?" is dropped, "+" decodes to a space and %26 to "&"; "flag" has no "="
            // and maps to an empty string.
            IDictionary<string, string> parameters = "?id=12&title=a+b%26c&flag".ParseQueryString();

            Assert.Equal(3, parameters.Count);
            Assert.Equal("12", parameters["id"]);
            Assert.Equal("a b&c", parameters["title"]);
            Assert.Equal(string.Empty, parameters["flag"]);
        }

        [Fact]
        public void ToQueryString_EncodesSoThatParsingGivesThePairsBack()
        {
            var parameters = new Dictionary<string, string>
            {
                { "presentation id", "a=b&c" }, { "playFrom", "150000" }, { "name", "Zoë ?" }
            };

            string query = parameters.ToQueryString();

            // Spaces in keys and values must be encoded, and parsing the result must give back an
            // equal dictionary.
            Assert.DoesNotContain(" ", query);
            Assert.Equal(parameters, HttpExtensions.ParseQueryString(query));
        }
    }
}
