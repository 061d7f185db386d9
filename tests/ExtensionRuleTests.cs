/*
 * Checks the string and list extensions behind stored CSV rules: splitting keeps blank items, null
 * gives empty results, and the list helpers compare case-sensitively.
 */
using System.Collections.Generic;
using MediaProtect.Core.TypeExtensions;
using Xunit;

namespace MediaProtect.Tests
{
    /// <summary>The CSV lists that stored user names and roles are made of.</summary>
    public class ExtensionRuleTests
    {
        [Fact]
        public void CsvListsSplitJoinAndChangeAsStoredRulesNeed()
        {
            // Items are trimmed but not dropped, so the blank between the two commas becomes an
            // empty entry.
            Assert.Equal(new[] { "a", "", "b" }, "a, ,b".ToList());
            Assert.Empty(((string)null).ToList());
            Assert.Equal("Gold,Silver", new List<string> { "Gold", "Silver" }.ToCsv());
            Assert.Equal(string.Empty, ((IEnumerable<string>)null).ToCsv());

            var roles = new List<string> { "Gold" };
            roles.AddUniqueItem("Gold");
            roles.AddUniqueItem("gold");
            Assert.Equal(new[] { "Gold", "gold" }, roles);
            // RemoveItem hands back a new list, which is why roles still holds both entries
            // afterwards.
            var removed = roles.RemoveItem("Gold");
            Assert.Equal(new[] { "gold" }, removed);
            Assert.Equal(2, roles.Count);

            Assert.Equal(0, "abc".ToInt());
            Assert.Null("1".ToBoolean());
            Assert.Null(" x ".AsNullForValue("x"));
        }
    }
}
