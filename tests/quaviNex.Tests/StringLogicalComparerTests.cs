using ns;
using Xunit;

namespace quaviNex.Tests
{
    public class StringLogicalComparerTests
    {
        /// <summary>
        /// null sorts before everything, even "".
        /// </summary>
        [Theory]
        [InlineData("Output 2", "Output 10")]      // numbers by value
        [InlineData("001", "01")]                  // the more leading zeros, the smaller
        [InlineData("_zone", "Alarm")]             // letters and digits after other characters
        [InlineData("a-", "aa")]                   // a letter after another character, inside too
        [InlineData("light", "Lights")]            // letters without case, the shorter first
        [InlineData(null, "")]
        [InlineData("", "a")]
        public void FirstComesBeforeSecond(string first, string second)
        {
            // Both orders are checked, so each pair must compare with opposite signs.
            Assert.True(StringLogicalComparer.Compare(first, second) < 0);
            Assert.True(StringLogicalComparer.Compare(second, first) > 0);
        }

        [Theory]
        [InlineData(null, null)]
        [InlineData("", "")]
        [InlineData("Room 7", "room 7")]
        public void EqualStrings(string first, string second)
        {
            // Case is ignored, and null equals null.
            Assert.Equal(0, StringLogicalComparer.Compare(first, second));
        }
    }
}
