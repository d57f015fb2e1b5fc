/*
 * Checks ValidateOnlyAlphNum: "ab c" is kept with "C" as the third argument but loses its "c" with
 * an empty one, "abcd" at length 3 becomes "abc", and "ab1#" becomes "ab1".
 */
using BillApp.Data;
using Xunit;

namespace BillApp.Tests
{
    public class UtilTests
    {
        [Fact]
        public void ValidateOnlyAlphNum_KeepsAllowedTextAndDropsTheLastCharacterOfRefusedText()
        {
            var util = new Util();
            Assert.Equal("ab c", util.ValidateOnlyAlphNum("ab c", 15, "C"));
            Assert.Equal("ab ", util.ValidateOnlyAlphNum("ab c", 15, ""));
            Assert.Equal("abc", util.ValidateOnlyAlphNum("abcd", 3, ""));
            Assert.Equal("ab1", util.ValidateOnlyAlphNum("ab1#", 15, ""));
            Assert.Equal("", util.ValidateOnlyAlphNum("", 15, ""));
        }
    }
}
